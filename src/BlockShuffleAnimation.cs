using UnityEngine;

/// <summary>
/// On reset, randomizes the normalized time of each child animation state, so identical blocks
/// animate out of step.
/// </summary>
public class BlockShuffleAnimation : BlockEffectListener
{
	public override void OnHit()
	{

	}

	public override void OnBreak()
	{

	}

	public override void OnReset()
	{
		Animation anim = GetComponentInChildren<Animation>();
		foreach(AnimationState a in anim)
		{
			a.normalizedTime = Random.value;
		}
	}
}
