/*
 * Slides the block to a target with cubic ease-out over PUSH_DURATION, using a state machine run
 * from Update. isPushed is true from Push until the after-push state ends. Both delays are zero,
 * so each delay state ends on the first frame that reaches it. The slide therefore starts one
 * frame after Push, and isPushed stays true for one frame after the motion ends.
 */
using UnityEngine;

public class PushableBlock : Block
{
	private const float DELAY_BEFORE_PUSH_DURATION = 0.0f;
	private const float DELAY_AFTER_PUSH_DURATION = 0.0f;
	private const float PUSH_DURATION = 0.5f;

	private enum PushState
	{
		IDLE,
		DELAY_BEFORE_PUSH,
		PUSH,
		DELAY_AFTER_PUSH
	}

	private PushState m_pushState;
	private float m_pushTimer;
	private Vector3 m_pushStartPosition;
	private Vector3 m_pushEndPosition;

	public bool isPushed
	{
		get { return m_pushState != PushState.IDLE; }
	}

	protected void Update()
	{
		// The timer runs in every state, including IDLE, but each state change through
		// SetPushState zeroes it.
		m_pushTimer += Time.deltaTime;

		switch(m_pushState)
		{
		case PushState.IDLE:
			break;
		case PushState.DELAY_BEFORE_PUSH:
			if (m_pushTimer >= DELAY_BEFORE_PUSH_DURATION)
			{
				SetPushState(PushState.PUSH);
			}
			break;
		case PushState.PUSH:
			transform.localPosition = Easing.Apply(m_pushStartPosition, m_pushEndPosition, m_pushTimer, PUSH_DURATION, EasingType.OUT_CUBIC);
			if (m_pushTimer >= PUSH_DURATION)
			{
				SetPushState(PushState.DELAY_AFTER_PUSH);
			}
			break;
		case PushState.DELAY_AFTER_PUSH:
			if (m_pushTimer >= DELAY_AFTER_PUSH_DURATION)
			{
				SetPushState(PushState.IDLE);
			}
			break;

		}
	}

	private void SetPushState(PushState pushState)
	{
		m_pushState = pushState;
		m_pushTimer = 0.0f;
		switch(m_pushState)
		{
			case PushState.IDLE:
			break;
		case PushState.DELAY_BEFORE_PUSH:
			break;
		case PushState.PUSH:
			break;
		case PushState.DELAY_AFTER_PUSH:
			break;
		}
	}

	public override void Reset()
	{
		base.Reset();
		// Stops any push in progress without moving the block here.
		m_pushState = PushState.IDLE;
		m_pushTimer = 0.0f;
	}

	public void Push(Vector3 targetPosition)
	{
		m_pushEndPosition = targetPosition;
		// Starting from the current position means a push during a push continues from wherever
		// the block has reached.
		m_pushStartPosition = transform.localPosition;
		SetPushState(PushState.DELAY_BEFORE_PUSH);
	}
}
