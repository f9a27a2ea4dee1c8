/*
 * Plays a one-shot sprite animation: the sprite stays hidden for m_delay seconds, then alpha,
 * scale and rotation are eased with the in parameters, then with the out parameters, and the
 * sprite is hidden for good. Awake is the only place that starts the sequence, so it runs once per
 * component lifetime. Time is unscaled, so a zero time scale does not stop it.
 */
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class SparkleEffect : MonoBehaviour {
	private UISprite m_sprite;
	private float m_timer = 0.0f;
	
	private enum State {
		Hidden,
		Delay,
		PlayingIn,
		PlayingOut,
		Done
	}
	private State m_state;

	[SerializeField]
	private float m_delay = 0.0f;
	[SerializeField]
	private EffectParams m_inParams;
	[SerializeField]
	private EffectParams m_outParams;
	
	/// <summary>
	/// Serializable so each phase can be tuned in the inspector; all three properties share one
	/// duration per phase.
	/// </summary>
	[System.Serializable]
	public class EffectParams {
		public float duration;
		public float alphaFrom;
		public float alphaTo;
		public EasingType alphaEasing;
		public Vector3 scaleFrom;
		public Vector3 scaleTo;
		public EasingType scaleEasing;
		public Vector3 rotationFrom;
		public Vector3 rotationTo;
		public EasingType rotationEasing;
	}

	private void Awake() {
		m_sprite = GetComponent<UISprite>();
		
		SetState(State.Delay);
	}
	
	private void Update() {
		switch (m_state) {
		case State.Delay:
			m_timer += Time.unscaledDeltaTime;
			
			// A delay of zero starts playing on the first Update.
			if (m_timer >= m_delay) {
				SetState(State.PlayingIn);
			}
			break;
		case State.PlayingIn:
			m_timer += Time.unscaledDeltaTime;
			
			var paramsIn = m_inParams;
			
			m_sprite.alpha = Easing.Apply(paramsIn.alphaFrom, paramsIn.alphaTo, 
                m_timer, paramsIn.duration, paramsIn.alphaEasing);
			
			transform.localScale = Easing.Apply(paramsIn.scaleFrom, paramsIn.scaleTo, 
                m_timer, paramsIn.duration, paramsIn.scaleEasing);

            // Rotation is eased as a vector of Euler degrees and only then turned into a
            // quaternion.
            transform.localRotation = Quaternion.Euler(Easing.Apply(
                paramsIn.rotationFrom, paramsIn.rotationTo, m_timer, 
                paramsIn.duration, paramsIn.rotationEasing));

			// The frame that crosses the duration has already applied values past its end; the
			// next phase starts its timer from zero.
			if (m_timer >= paramsIn.duration) {
				SetState(State.PlayingOut);
			}
			break;
		case State.PlayingOut:
			m_timer += Time.unscaledDeltaTime;
			
			var paramsOut = m_outParams;
			
			m_sprite.alpha = Easing.Apply(paramsOut.alphaFrom, paramsOut.alphaTo, m_timer, 
				paramsOut.duration, paramsOut.alphaEasing);
			
			transform.localScale = Easing.Apply(paramsOut.scaleFrom, paramsOut.scaleTo, 
                m_timer, paramsOut.duration, paramsOut.scaleEasing);

            transform.localRotation = Quaternion.Euler(Easing.Apply(
                paramsOut.rotationFrom, paramsOut.rotationTo, m_timer, 
                paramsOut.duration, paramsOut.rotationEasing));
			
			if (m_timer >= m_outParams.duration) {
				SetState(State.Done);
			}
			break;
		}
	}
	
	private void SetState(State state) {
		this.m_state = state;
		m_timer = 0;
		
		switch (m_state) {
		case State.Hidden:
			m_sprite.enabled = false;
			break;
		case State.Delay:
			m_sprite.enabled = false;
			break;
		case State.PlayingIn:
			m_sprite.enabled = true;
			break;
		case State.PlayingOut:
			m_sprite.enabled = true;
			break;
		case State.Done:
			m_sprite.enabled = false;
			break;
		}
	}
}
