/*
 * Checks Pulse.Apply, which swings a value from a minimum up to a maximum and back over one cycle.
 * It is tested for every PulseType and for the CLAMP, LOOP and PING_PONG modes.
 */
using System;
using UnityEngine;
using Xunit;

public class PulseTests
{
	[Fact]
	public void EveryTypeRisesToMaxAndFallsBackToMinOverACycle()
	{
		foreach (PulseType type in (PulseType[])Enum.GetValues(typeof(PulseType)))
		{
			Assert.Equal(1f, Pulse.Apply(1f, 3f, 0f, 2f, type), 3);
			Assert.Equal(1f, Pulse.Apply(1f, 3f, 2f, 2f, type), 3);
			float peak = 0f;
			// Sampling every 0.01 over the 2-second cycle must find a peak within 0.01 of the
			// maximum, 3.
			for (float t = 0f; t <= 2f; t += 0.01f) peak = Math.Max(peak, Pulse.Apply(1f, 3f, t, 2f, type));
			Assert.True(Math.Abs(peak - 3f) < 0.01f, type.ToString());
		}
		Assert.Equal(3f, Pulse.Apply(1f, 3f, 1f, 2f, PulseType.LINEAR), 3);
		// A zero cycle length gives the minimum.
		Assert.Equal(5f, Pulse.Apply(5f, 9f, 1f, 0f, PulseType.SINE));
	}

	[Fact]
	public void BlipsPeakEarlyOrLate()
	{
		Assert.True(Pulse.Apply(0f, 1f, 0.3f, 1f, PulseType.BLIP_EARLY) > 0.99f);
		Assert.True(Pulse.Apply(0f, 1f, 0.7f, 1f, PulseType.BLIP_LATE) > 0.99f);
	}

	[Fact]
	public void ModesDecideWhatComesAfterACycle()
	{
		// At 1.25 cycles, CLAMP stays at the minimum. LOOP restarts, and linear a quarter into a
		// cycle is halfway up, giving 0.5.
		Assert.Equal(0f, Pulse.Apply(0f, 1f, 1.25f, 1f, PulseType.LINEAR, PulseMode.CLAMP), 3);
		Assert.Equal(0.5f, Pulse.Apply(0f, 1f, 1.25f, 1f, PulseType.LINEAR, PulseMode.LOOP), 3);
		// PING_PONG runs the second cycle backwards, so 1.3 matches 0.7 played forward.
		Assert.Equal(Pulse.Apply(0f, 1f, 0.7f, 1f, PulseType.BLIP_EARLY), Pulse.Apply(0f, 1f, 1.3f, 1f, PulseType.BLIP_EARLY, PulseMode.PING_PONG), 3);
		Assert.Equal(new Vector3(1f, 2f, 3f), Pulse.Apply(Vector3.zero, new Vector3(1f, 2f, 3f), 0.5f, 1f));
		Assert.Equal(0f, Pulse.ApplyAngle(350f, 10f, 0.25f, 1f) % 360f, 3);
	}
}
