/*
 * Animates a block leaving the board in timed phases run from Update: wait the given delay,
 * stretch and slide forward, hold, then fly far forward while shrinking to zero scale. Play
 * captures every start and end pose up front from the current transform. SetState zeroes the
 * shared timer, so each phase measures only its own elapsed time. Reset returns the transform to
 * the local origin at unit scale and stops the sequence, whereas Done leaves the block shrunk
 * where it ended.
 */
using UnityEngine;

public class BlockExitEffect : MonoBehaviour
{
	private const float STRETCH_DURATION = 1.0f;
	private const float WAIT_DURATION = 0.5f;
	private const float EXIT_DURATION = 1.0f;
	private const float STRETCH_AMOUNT = 4.0f;
	private const float EXIT_MOVE_AMOUNT = 200.0f;

	private float m_waitDelay;
	private State m_state;
	private float m_timer;
	private Vector3 m_stretchPosFrom;
	private Vector3 m_stretchPosTo;
	private Vector3 m_stretchScaleFrom;
	private Vector3 m_stretchScaleTo;
	private Vector3 m_exitPosFrom;
	private Vector3 m_exitPosTo;
	private Vector3 m_exitScaleFrom;
	private Vector3 m_exitScaleTo;

	public void Reset()
	{
		SetState(State.Idle);
	}

	public void Play(float delay)
	{
		m_waitDelay = delay;
		m_stretchPosFrom = transform.localPosition;
		// Position moves 2 units along the world-space forward, but scale grows on the local z
		// axis; e.g. scale (1,1,1) becomes (1,1,5).
		m_stretchPosTo = m_stretchPosFrom + transform.forward * 2.0f;
		m_stretchScaleFrom = transform.localScale;
		m_stretchScaleTo = m_stretchScaleFrom + Vector3.forward * STRETCH_AMOUNT;
		// The exit phase starts from the stretched pose, so the two phases join without a jump.
		m_exitPosFrom = m_stretchPosTo;
		m_exitPosTo = m_exitPosFrom + transform.forward * EXIT_MOVE_AMOUNT;
		m_exitScaleFrom = m_stretchScaleTo;
		m_exitScaleTo = Vector3.zero;
		SetState(State.Waiting);
	}

	private void Update()
	{
		// The timer also runs in Idle and Done, but no branch acts on it there.
		m_timer += Time.deltaTime;

		switch(m_state)
		{
		case State.Waiting:
			if (m_timer >= m_waitDelay)
			{
				SetState(State.Stretch);
			}
			break;
		case State.Stretch:
			transform.localPosition = Easing.Apply(m_stretchPosFrom, m_stretchPosTo, m_timer, STRETCH_DURATION, EasingType.OUT_QUADRATIC);
			transform.localScale = Easing.Apply(m_stretchScaleFrom, m_stretchScaleTo, m_timer, STRETCH_DURATION, EasingType.OUT_QUADRATIC);
			if (m_timer >= STRETCH_DURATION)
			{
				SetState(State.WaitExit);
			}
			break;
		case State.WaitExit:
			transform.localPosition = m_stretchPosTo;
			if (m_timer >= WAIT_DURATION)
			{
				SetState(State.Exit);
			}
			break;
		case State.Exit:
			transform.localPosition = Easing.Apply(m_exitPosFrom, m_exitPosTo, m_timer, EXIT_DURATION, EasingType.OUT_QUADRATIC);
			transform.localScale = Easing.Apply(m_exitScaleFrom, m_exitScaleTo, m_timer, EXIT_DURATION, EasingType.OUT_QUADRATIC);
			if (m_timer >= EXIT_DURATION)
			{
				SetState(State.Done);
			}
			break;
		}
	}

	private void SetState(State state)
	{
		m_state = state;
		m_timer = 0.0f;

		switch(m_state)
		{
		case State.Idle:
			// Idle is also the default state before any call, but this pose is only applied when
			// Reset is called.
			transform.localPosition = Vector3.zero;
			transform.localScale = Vector3.one;
			break;
		}
	}

	private enum State
	{
		Idle,
		Waiting,
		Stretch,
		WaitExit,
		Exit,
		Done,
	}
}
