using UnityEngine;

/// <summary>
/// Drives a child light's intensity. While idle it pulses between min and max over the cycle. A hit
/// blends from the current intensity toward the hit intensity over the hit duration, then idle
/// resumes. Update does nothing until OnReset has found the light.
/// </summary>
public class BrushLightEffect : BlockEffectListener
{
	[SerializeField]
	private float m_pulseIntensityMin;

	[SerializeField]
	private float m_pulseIntensityMax;

	[SerializeField]
	private float m_pulseCycleDuration;

	[SerializeField]
	private PulseType m_pulseType;

	[SerializeField]
	private PulseMode m_pulseMode;

	[SerializeField]
	private float m_hitEffectIntensity;

	[SerializeField]
	private float m_hitEffectDuration;

	[SerializeField]
	private PulseType m_hitEffectType;

	private Light m_light;
	private State m_state;
	private float m_timer;
	private float m_lastIdleTime;
	private float m_hitEffectFrom;

	public override void OnHit()
	{
		if (m_state == State.Idle)
		{
			// Saved only when leaving Idle, so a second hit during a hit keeps the earlier idle
			// time.
			m_lastIdleTime = m_timer;
		}
		SetState(State.Hit);
	}

	public override void OnBreak()
	{

	}

	public override void OnReset()
	{
		m_light = GetComponentInChildren<Light>();
		// A reset restarts the idle pulse from time zero; a hit resumes it where it left off.
		m_lastIdleTime = 0.0f;
		SetState(State.Idle);
	}

	private void Update()
	{
		if (m_light == null)
		{
			return;
		}

		m_timer += Time.deltaTime;
		switch(m_state)
		{
		case State.Idle:
			m_light.intensity = Pulse.Apply(m_pulseIntensityMin, m_pulseIntensityMax, m_timer, m_pulseCycleDuration, m_pulseType, m_pulseMode);
			break;

		case State.Hit:
			m_light.intensity = Pulse.Apply(m_hitEffectFrom, m_hitEffectIntensity, m_timer, m_hitEffectDuration, m_hitEffectType, PulseMode.CLAMP); ;
			if (m_timer >= m_hitEffectDuration)
			{
				SetState(State.Idle);
			}
			break;
		}
	}

	private void SetState(State state)
	{
		m_timer = 0.0f;
		m_state = state;
		switch(m_state)
		{
		case State.Idle:
			// Idle resumes from the saved time, e.g. a hit 1.3 s into the pulse resumes it at 1.3
			// s.
			m_timer = m_lastIdleTime;
			break;

		case State.Hit:
			if (m_light != null)
			{
				// Starting from the live intensity avoids a jump. Without a light, the previous
				// start value is kept.
				m_hitEffectFrom = m_light.intensity;
			}
			break;
		}
	}

	private enum State
	{
		Idle,
		Hit,
	}
}
