/*
 * Checks the easing functions against hand-worked numbers. Rules that should hold for every curve
 * loop over each value of EasingType, and known shapes are tested on single types. Each case calls
 * Easing.Apply with a start, an end, an elapsed time and a duration.
 */
using System;
using UnityEngine;
using Xunit;

public class EasingTests
{
	private static readonly EasingType[] TYPES = (EasingType[])Enum.GetValues(typeof(EasingType));

	[Fact]
	public void EveryTypeRunsFromStartToEndWithItsRulesOutsideTheDuration()
	{
		foreach (EasingType type in TYPES)
		{
			// Times at or before zero give the start, and times at or past the duration give the
			// end. A zero duration gives the end at once, so a tween of no length jumps to its
			// target.
			Assert.Equal(2f, Easing.Apply(2f, 7f, 0f, 1f, type));
			Assert.Equal(2f, Easing.Apply(2f, 7f, -1f, 1f, type));
			Assert.Equal(7f, Easing.Apply(2f, 7f, 1f, 1f, type));
			Assert.Equal(7f, Easing.Apply(2f, 7f, 3f, 1f, type));
			Assert.Equal(7f, Easing.Apply(2f, 7f, 0.5f, 0f, type));
		}
	}

	[Fact]
	public void EveryCurveKeepsItsShapeWhateverTheDuration()
	{
		foreach (EasingType type in TYPES)
		{
			// Time and duration scale together, so 0.45 of 1 and 1.8 of 4 must agree within 0.001.
			// The loop samples ten points from 0.05 to 0.95.
			for (float t = 0.05f; t < 1f; t += 0.1f)
			{
				Assert.True(Math.Abs(Easing.Apply(0f, 1f, t, 1f, type) - Easing.Apply(0f, 1f, t * 4f, 4f, type)) < 1e-3f, type + " at " + t);
			}
		}
	}

	[Fact]
	public void FamiliesFollowTheirCurves()
	{
		// At the halfway point, quadratic-in gives 0.5² = 0.25 and its out mirror gives 1 − 0.25 =
		// 0.75.
		Assert.Equal(0.25f, Easing.Apply(0f, 1f, 0.5f, 1f, EasingType.IN_QUADRATIC), 4);
		Assert.Equal(0.75f, Easing.Apply(0f, 1f, 0.5f, 1f, EasingType.OUT_QUADRATIC), 4);
		Assert.Equal(0.5f, Easing.Apply(0f, 1f, 0.5f, 1f, EasingType.IN_OUT_CUBIC), 4);
		Assert.Equal(0.5f, Easing.Apply(0f, 1f, 0.5f, 1f, EasingType.LINEAR), 4);
		// Back curves overshoot: in-back dips below the start early on, and out-back passes the
		// end late.
		Assert.True(Easing.Apply(0f, 1f, 0.2f, 1f, EasingType.IN_BACK) < 0f);
		Assert.True(Easing.Apply(0f, 1f, 0.8f, 1f, EasingType.OUT_BACK) > 1f);
		Assert.True(Easing.Apply(0f, 1f, 0.3f, 1f, EasingType.OUT_BOUNCE) > Easing.Apply(0f, 1f, 0.3f, 1f, EasingType.IN_BOUNCE));
	}

	[Fact]
	public void VectorsRotationsColoursAndAnglesEaseAlike()
	{
		Assert.Equal(new Vector3(1f, 2f, 3f), Easing.Apply(Vector3.zero, new Vector3(2f, 4f, 6f), 1f, 2f));
		Color c = Easing.Apply(Color.black, Color.white, 0.5f, 1f);
		Assert.Equal(0.5f, c.r, 3);
		Assert.Equal(45f, Easing.Apply(Quaternion.identity, Quaternion.Euler(0, 90, 0), 0.5f, 1f).eulerAngles.y, 2);
		// The short way round from 350 to 10 is 20 degrees, so halfway is 360, not the 180 a plain
		// lerp would give.
		Assert.Equal(360f, Easing.ApplyAngle(350f, 10f, 0.5f, 1f), 3);
	}
}
