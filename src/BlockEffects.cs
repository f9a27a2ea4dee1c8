/*
 * Plays optional effects named by serialized strings when a block is hit or broken, skipping any
 * whose name is null or empty. Hit effects and both sounds play at the ball's current position,
 * while the break visual plays at the block's own position.
 */
using UnityEngine;

public class BlockEffects : BlockEffectListener
{
	[SerializeField]
	private string m_hitVFX;

	[SerializeField]
	private bool m_attachHitToBall;

	[SerializeField]
	private string m_breakVFX;

	[SerializeField]
	private string m_hitSFX;

	[SerializeField]
	private string m_breakSFX;

	public override void OnHit()
	{
		if (!string.IsNullOrEmpty(m_hitVFX))
		{
			Transform parent = null;
			// With the flag set, the hit effect is parented to the ball's transform; otherwise it
			// gets no parent.
			if (m_attachHitToBall)
			{
				parent = Level.instance.ball.transform;
			}
			VisualEffectManager.Instance.Play(m_hitVFX, Level.instance.ball.transform.position, Quaternion.identity, parent, true);
		}

		if (!string.IsNullOrEmpty(m_hitSFX))
		{
			SoundEffectManager.Instance.Play(m_hitSFX, Level.instance.ball.transform.position);
		}
	}

	public override void OnBreak()
	{
		if (!string.IsNullOrEmpty(m_breakVFX))
		{
			VisualEffectManager.Instance.Play(m_breakVFX, transform.position);
		}

		if (!string.IsNullOrEmpty(m_breakSFX))
		{
			SoundEffectManager.Instance.Play(m_breakSFX, Level.instance.ball.transform.position);
		}
	}

	/// <summary>
	/// This class keeps no state between events, so a reset has nothing to restore.
	/// </summary>
	public override void OnReset()
	{

	}
}
