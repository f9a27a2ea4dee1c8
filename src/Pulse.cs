/*
 * Turns a running time into a repeating value between min and max. The mode first maps time to a
 * cycle fraction of 0..1 by clamping, wrapping or bouncing. The type then shapes that fraction so
 * the value rises from min to max and falls back to min across the cycle. The overloads for other
 * types interpolate with a 0..1 pulse factor.
 */
using UnityEngine;

public enum PulseType
{
	LINEAR,
	QUADRATIC,
	CUBIC,
	SINE,
	BLIP_EARLY,
	BLIP_LATE
}

public enum PulseMode
{
	CLAMP,
	LOOP,
	PING_PONG
}

/// <summary>
/// Applies pulsed values to time, creating periodic values between min and max.
/// </summary>
public class Pulse
{
	public static float Apply(float min, float max, float currentTime, float cycleTime, PulseType type = PulseType.SINE, PulseMode mode = PulseMode.CLAMP) 
	{
		// A pulse with 0 cycle time stays at its minimum.
		if (cycleTime == 0) 
		{
			return min;
		}

		float timePercent = 0f;
		switch (mode) 
		{
		case PulseMode.CLAMP:
			timePercent = Mathf.Clamp01(currentTime / cycleTime);
			break;
		case PulseMode.LOOP:
			// C# % keeps the sign of the dividend, so negative times give negative fractions here.
			timePercent = (currentTime / cycleTime) % 1;
			break;
		case PulseMode.PING_PONG:
			// Time 3 over a cycle of 2 gives 1.5, which folds back to 0.5.
			timePercent = (currentTime / cycleTime) % 2;
			if (timePercent > 1f) 
			{
				timePercent = 1 - (timePercent - 1);
			}
			break;
		}
		
		switch(type)
		{
		/**
		 * Linear pulse
		 */
		case PulseType.LINEAR:
		{
			// A triangle wave: a fraction of 0.25 is halfway up, 0.5 is max and 0.75 is halfway
			// down.
			if (timePercent < 0.5f) 
			{
				return Mathf.Lerp(min, max, timePercent * 2f);
			} 
			else 
			{
				return Mathf.Lerp(max, min, (timePercent - 0.5f) * 2f);
			}
		}
		/**
		 * Quadratic pulse
		 */
		case PulseType.QUADRATIC:
		{
			if (timePercent < 0.5f) 
			{
				// A total time of 1 lets the half-cycle fraction, doubled to 0..1, serve directly
				// as the easing time.
				return Easing.Apply(min, max, timePercent * 2, 1f, EasingType.IN_OUT_QUADRATIC, 1f);
			} 
			else 
			{
				return Easing.Apply(max, min, (timePercent - 0.5f) * 2f, 1f, EasingType.IN_OUT_QUADRATIC, 1f);
			}
		}
		/**
		 * Cubic pulse
		 */
		case PulseType.CUBIC:
		{
			if (timePercent < 0.5f) 
			{
				return Easing.Apply(min, max, timePercent * 2, 1f, EasingType.IN_OUT_CUBIC, 1f);
			} 
			else 
			{
				return Easing.Apply(max, min, (timePercent - 0.5f) * 2f, 1f, EasingType.IN_OUT_CUBIC, 1f);
			}
		}
		/**
		 * Sine pulse
		 */
		case PulseType.SINE:
		{
			// cos(2*pi*p - pi) runs from -1 through 1 back to -1, so p = 0 gives min, p = 0.5
			// gives max and p = 1 gives min again.
			return min + (0.5f + Mathf.Cos((timePercent * 2 * Mathf.PI) - Mathf.PI) / 2) * (max - min);
		}
		/**
		 * Blip early
		 */
		case PulseType.BLIP_EARLY:
		{
			// The fraction is warped before the sine wave; 2p - p^2 reaches 0.5 near p = 0.293, so
			// the peak comes early.
			float wave = Easing.Apply(0, 1, timePercent, 1f, EasingType.OUT_QUADRATIC);
			return min + (0.5f + Mathf.Cos((wave * 2f * Mathf.PI) - Mathf.PI) / 2f) * (max - min);
		}
		
		/**
		 * Blip late pulse
		 */
		case PulseType.BLIP_LATE:
		{
			// Here the warp is p^2, which reaches 0.5 near p = 0.707, so the peak comes late.
			float wave = Easing.Apply(0, 1f, timePercent, 1f, EasingType.IN_QUADRATIC);
			return min + (0.5f + Mathf.Cos((wave * 2f * Mathf.PI) - Mathf.PI) / 2f) * (max - min);
		}
		}
		return 0;
	}

	public static Vector3 Apply(Vector3 min, Vector3 max, float currentTime, float cycleTime, PulseType type = PulseType.LINEAR, PulseMode mode = PulseMode.CLAMP)
	{
		return new Vector3(
			Apply(min.x, max.x, currentTime, cycleTime, type, mode),
			Apply(min.y, max.y, currentTime, cycleTime, type, mode),
			Apply(min.z, max.z, currentTime, cycleTime, type, mode)
		);
	}

	public static Quaternion Apply(Quaternion min, Quaternion max, float currentTime, float cycleTime, PulseType type = PulseType.LINEAR, PulseMode mode = PulseMode.CLAMP)
	{
		// These overloads default to LINEAR, while the float version defaults to SINE.
		float t = Apply(0, 1, currentTime, cycleTime, type, mode);
		return Quaternion.Slerp(min, max, t);
	}

	public static Color Apply(Color min, Color max, float currentTime, float cycleTime, PulseType type = PulseType.LINEAR, PulseMode mode = PulseMode.CLAMP)
	{
		float t = Apply(0f, 1f, currentTime, cycleTime, type, mode);
		return Color.Lerp(min, max, t);
	}

	public static float ApplyAngle(float min, float max, float currentTime, float cycleTime, PulseType type = PulseType.LINEAR, PulseMode mode = PulseMode.CLAMP)
	{
		float t = Apply(0, 1, currentTime, cycleTime, type, mode);
		return Mathf.LerpAngle(min, max, t);
	}
}
