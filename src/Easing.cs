/*
 * Maps a time within an animation to a value between start and end along one of a set of easing
 * curves. The float Apply holds every curve, and the other overloads reduce to it. Vector3 is
 * eased per component with the same curve. Quaternion, Color and angle values first ease 0 to 1
 * into a factor, then interpolate with it. Times at or before zero and at or past the end return
 * early, so the curves only see times strictly inside the animation.
 */
using UnityEngine;

/// <summary>
/// Applies different kinds of animations.
/// </summary>
public class Easing
{
	/// <summary>
	/// param is read only by the elastic, back and bounce curves: it scales the elastic period, the
	/// back overshoot and the bounce curvature.
	/// </summary>
	public static float Apply(float start, float end, float currentTime, float totalTime, EasingType easingType = EasingType.LINEAR, float param = 1f)
	{
		// Yes, an animation with 0 total time is an insta-jump to it's end. 
		if (totalTime == 0) 
		{
			return end;
		}
		
		// If the animation hasn't started yet, just return the start.
		if (currentTime < 0 || currentTime == 0) 
		{
			return start;
		}
		// If we're past the end of the animation, just return.
		if (currentTime >= totalTime) 
		{
			return end;
		}

		float distance = end - start;

		switch (easingType)
		{
		/**
		 * Quadratic
		 */
		case EasingType.IN_QUADRATIC:
			// currentTime /= totalTime normalizes the time to 0..1 in place, and the updated value
			// is reused as the second factor; start 0, end 10, time 1 of 2 gives 0.5 * 0.5 * 10 =
			// 2.5.
			return distance * (currentTime /= totalTime) * currentTime + start;
		case EasingType.OUT_QUADRATIC:
			return -distance * (currentTime /= totalTime) * (currentTime - 2) + start;
		case EasingType.IN_OUT_QUADRATIC:
			// Dividing by half the total gives a time of 0..2; below 1 is the ease-in half. At the
			// midpoint the time is 1, it is decremented to 0, and the result is -d/2 * (0 - 1) =
			// d/2.
			if ((currentTime /= totalTime / 2) < 1) return distance / 2 * currentTime * currentTime + start;
			return -distance / 2 * ((--currentTime) * (currentTime - 2) - 1) + start;
		/**
		 * Cubic
		 */
		case EasingType.IN_CUBIC:
			return distance * (currentTime /= totalTime) * currentTime * currentTime + start;
		case EasingType.OUT_CUBIC:
			// The time is shifted to -1..0, so t^3 + 1 rises from 0 to 1.
			return distance * ((currentTime = currentTime / totalTime - 1) * currentTime * currentTime + 1) + start;
		case EasingType.IN_OUT_CUBIC:
			if ((currentTime /= totalTime / 2) < 1) return distance / 2 * currentTime * currentTime * currentTime + start;
			// The second half subtracts 2 to move the time to -1..0, mirroring the first half
			// around the midpoint.
			return distance / 2 * ((currentTime -= 2) * currentTime * currentTime + 2) + start;
		/**
		 * Sine
		 */
		case EasingType.IN_SINE:
			return distance * (1 - Mathf.Cos(currentTime / totalTime * Mathf.PI / 2)) + start;
		case EasingType.OUT_SINE:
			return distance * Mathf.Sin(currentTime / totalTime * Mathf.PI / 2) + start;
		case EasingType.IN_OUT_SINE:
			return distance / 2 * (1 - Mathf.Cos(Mathf.PI * currentTime / totalTime)) + start;
		/**
		 * Exponential
		 */
		case EasingType.IN_EXPONENTIAL:
			// Just after time 0 this gives about 2^-10, roughly 1/1024 of the distance above
			// start, rather than exactly start.
			return distance * Mathf.Pow(2, 10 * (currentTime / totalTime - 1)) + start;
		case EasingType.OUT_EXPONENTIAL:
			return distance * (-Mathf.Pow(2, -10 * currentTime / totalTime) + 1) + start;
		case EasingType.IN_OUT_EXPONENTIAL:
			if ((currentTime /= totalTime / 2) < 1) return distance / 2 * Mathf.Pow(2, 10 * (currentTime - 1)) + start;
			return distance / 2 * (-Mathf.Pow(2, -10 * --currentTime) + 2) + start;
		/**
		 * Circular
		 */
		case EasingType.IN_CIRCULAR:
			return distance * (1 - Mathf.Sqrt(1 - (currentTime /= totalTime) * currentTime)) + start;
		case EasingType.OUT_CIRCULAR:
			return distance * Mathf.Sqrt(1 - (currentTime = currentTime / totalTime - 1) * currentTime) + start;
		case EasingType.IN_OUT_CIRCULAR:
			if ((currentTime /= totalTime / 2) < 1) return distance / 2 * (1 - Mathf.Sqrt(1 - currentTime * currentTime)) + start;
			return distance / 2 * (Mathf.Sqrt(1 - (currentTime -= 2) * currentTime) + 1) + start;
		/**
		 * Elastic
		 */
		case EasingType.IN_ELASTIC:
		{
			// s is the oscillation period in time units, 0.3 of the total scaled by param, and a =
			// s/4 is a quarter period. At the end, the normalized time shifted by -1 is 0, the
			// sine is sin(-pi/2) = -1, and the negation yields exactly start + distance.
			float s = totalTime * 0.3f * param;
			float c = distance;
			float a = s / 4;
			return -(c * Mathf.Pow(2, 10 * (currentTime = currentTime / totalTime - 1)) * Mathf.Sin((currentTime * totalTime - a) * (2 * Mathf.PI) / s)) + start;
		}
		case EasingType.OUT_ELASTIC:
		{
			float s = totalTime * 0.3f * param;
			float c = distance;
			float a = s / 4;
			// Near time 0 the sine is sin(-pi/2) = -1, so -distance + distance leaves the value at
			// start.
			return c * Mathf.Pow(2, -10 * (currentTime /= totalTime)) * Mathf.Sin((currentTime * totalTime - a) * (2 * Mathf.PI) / s) + distance + start;
		}
		case EasingType.IN_OUT_ELASTIC:
		{
			// The in-out variant uses a period 1.5 times longer than the single-sided elastic
			// curves.
			float s = totalTime * 0.3f * 1.5f * param;
			float c = distance;
			float a = s / 4;
			if ((currentTime /= totalTime / 2) < 1) return -0.5f * (c * Mathf.Pow(2, 10 * (currentTime -= 1)) * Mathf.Sin((currentTime * totalTime - a) * (2 * Mathf.PI) / s)) + start;
			return c * Mathf.Pow(2, -10 * (currentTime -= 1)) * Mathf.Sin((currentTime * totalTime - a) * (2 * Mathf.PI) / s) * 0.5f + distance + start;
		}
		/**
		 * Back
		 */
		case EasingType.IN_BACK:
		{
			// s sets how far the curve overshoots. With the default, normalized time 0.2 gives
			// 0.04 * (0.5403 - 1.70158) ≈ -0.046, a dip below start before it rises.
			float s = 1.70158f * param;
			float c = distance;
			return c * (currentTime /= totalTime) * currentTime * ((s + 1) * currentTime - s) + start;
		}
		case EasingType.OUT_BACK:
		{
			float s = 1.70158f * param;
			float c = distance;
			return c * ((currentTime = currentTime / totalTime - 1) * currentTime * ((s + 1) * currentTime + s) + 1) + start;
		}
		case EasingType.IN_OUT_BACK:
		{
			float s = 1.70158f * param;
			// s is scaled by 1.525 inside the expression; each branch returns, so the scaling
			// happens once per call.
			if ((currentTime /= totalTime / 2) < 1) return distance / 2 * (currentTime * currentTime * (((s *= (1.525f)) + 1) * currentTime - s)) + start;
			return distance / 2 * ((currentTime -= 2) * currentTime * (((s *= (1.525f)) + 1) * currentTime + s) + 2) + start;
		}
		/**
		 * Bounce
		 */
		case EasingType.IN_BOUNCE:
			// Runs the out-bounce on reversed time and subtracts the result from the distance,
			// mirroring it in time and value.
			return distance - Apply(0, distance, totalTime - currentTime, totalTime, EasingType.OUT_BOUNCE, param) + start;
		case EasingType.OUT_BOUNCE:
			// Four parabolic pieces split at 1/2.75, 2/2.75 and 2.5/2.75. Because 2.75^2 = 7.5625,
			// with param 1 the first piece reaches exactly the full distance at 1/2.75. The later
			// pieces rise back to it from 0.75, 0.9375 and 0.984375 of the distance.
			if ((currentTime /= totalTime) < (1 / 2.75f))
			{
				return distance * (param * (7.5625f) * currentTime * currentTime) + start;
			}
			else if (currentTime < (2 / 2.75f))
			{
				return distance * (param * (7.5625f) * (currentTime -= (1.5f / 2.75f)) * currentTime + .75f) + start;
			}
			else if (currentTime < (2.5f / 2.75f))
			{
				return distance * (param * (7.5625f) * (currentTime -= (2.25f / 2.75f)) * currentTime + .9375f) + start;
			}
			else
			{
				return distance * (param * (7.5625f) * (currentTime -= (2.625f / 2.75f)) * currentTime + .984375f) + start;
			}
		case EasingType.IN_OUT_BOUNCE:
			// Each half doubles the time so a full-length bounce curve plays in half the duration
			// and is halved in size. The second half is lifted by half the distance.
			if (currentTime < totalTime / 2) return Apply(0, distance, currentTime * 2, totalTime, EasingType.IN_BOUNCE, param) * 0.5f + start;
			else return Apply(0, distance, currentTime * 2 - totalTime, totalTime, EasingType.OUT_BOUNCE, param) * 0.5f + distance * .5f + start;
		/**
		 * Linear
		 */
		case EasingType.LINEAR:
			// Start 2, end 6, time 3 of 4 gives 4 * 0.75 + 2 = 5.
			return distance * (currentTime / totalTime) + start;
		default:
			return 0;
		}
	}

	/// <summary>
	/// Each axis is eased on its own with the same curve, time and param.
	/// </summary>
	public static Vector3 Apply(Vector3 start, Vector3 end, float currentTime, float totalTime, EasingType easingType = EasingType.LINEAR, float param = 1f)
	{
		return new Vector3(
			Apply(start.x, end.x, currentTime, totalTime, easingType, param),
			Apply(start.y, end.y, currentTime, totalTime, easingType, param),
			Apply(start.z, end.z, currentTime, totalTime, easingType, param)
		);
	}

	public static Quaternion Apply(Quaternion start, Quaternion end, float currentTime, float totalTime, EasingType easingType = EasingType.LINEAR, float param = 1f)
	{
		// Quaternion.Slerp clamps its factor to 0..1, so overshooting curves such as back or
		// elastic are cut off at the ends.
		float t = Apply(0, 1, currentTime, totalTime, easingType, param);
		return Quaternion.Slerp(start, end, t);
	}

	public static Color Apply(Color start, Color end, float currentTime, float totalTime, EasingType easingType = EasingType.LINEAR, float param = 1f)
	{
		// Color.Lerp also clamps the factor, so overshoot is lost here too.
		float t = Apply(0f, 1f, currentTime, totalTime, easingType, param);
		return Color.Lerp(start, end, t);
	}

	public static float ApplyAngle(float start, float end, float currentTime, float totalTime, EasingType easingType = EasingType.LINEAR, float param = 1f)
	{
		// LerpAngle takes the shortest way around 360 degrees and clamps the factor.
		float t = Apply(0, 1, currentTime, totalTime, easingType, param);
		return Mathf.LerpAngle(start, end, t);
	}

}
