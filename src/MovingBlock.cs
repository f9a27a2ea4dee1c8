using UnityEngine;

public class MovingBlock : Block 
{
	private float m_timer;
	private float m_duration;
	private Vector3 m_startPosition;
	private Vector3 m_endPosition;

	/// <summary>
	/// Once the timer reaches the duration the target is written once, so the block ends exactly
	/// on it.
	/// </summary>
	protected void Update()
	{
		m_timer += Time.deltaTime;
		if (m_timer < m_duration)
		{
			transform.localPosition = Easing.Apply(m_startPosition, m_endPosition, m_timer, m_duration, EasingType.IN_OUT_CUBIC);
		}
		else if (m_duration > 0.0f)
		{
			transform.localPosition = m_endPosition;
			m_duration = 0.0f;
		}
	}

	public override void Reset()
	{
		base.Reset();
		m_timer = 0.0f;
		m_duration = 0.0f;
	}

	/// <summary>
	/// The target is a local position; each call restarts the move from wherever the block is now.
	/// </summary>
	public void Move(float duration, Vector3 targetPosition)
	{
		m_timer = 0.0f;
		m_duration = duration;
		m_startPosition = transform.localPosition;
		m_endPosition = targetPosition;
	}
}
