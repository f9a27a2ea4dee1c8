/*
 * Turns a sustained match between InputManager.instance.current and the button's GameObject into a
 * click, stepping IDLE, DETECTED, HOVER and DELAY while the button grows and a sprite fills. CLICK
 * sends OnClick through UICamera.Notify, and DONE waits for the match to end, so one continuous
 * hover clicks once. Timing uses its own real-time clock.
 */
using UnityEngine;

public class MotionButton : MonoBehaviour {
	public const float NORMAL_SCALE = 0.85f;
	public const float HIGHLIGHT_SCALE = 1.0f;

	private enum State {
		INACTIVE,
		IDLE,
		DETECTED,
		HOVER,
		DELAY,
		CLICK,
		RELEASE,
		DONE
	};
	private State m_state = State.INACTIVE;
	
	private const float HOVER_DURATION = 2.0f;
	private const float SCALE_UP_DURATION = 0.4f;
	private const float SCALE_DOWN_DURATION = 0.4f;
	private const float DETECT_DURATION = 0.05f;
	private const float DELAY_DURATION = 0.15f;
	
	private float m_timer = 0.0f;
	private float m_lastUpdate = 0.0f;
	private float m_deltaTime = 0.0f;
	
	private UIButton m_button;
	private UISprite m_fillForeground;
	
	private float m_hoverEndScale = 1;
	
	public UIButton button {
		get {
			return m_button;
		}
	}
	
	// methods
	
	public void Awake() {
		m_button = GetComponentInChildren<UIButton>();
		m_fillForeground = Utils.FindTransform(transform, "FillForeground", false).GetComponent<UISprite>();
		m_button.dragHighlight = true;
	}
	
	public void Start() {
		m_lastUpdate = Time.realtimeSinceStartup;
		SetState(State.IDLE);
	}
	
	public void OnEnable() {
		// Resets the clock so time spent disabled is not counted as one huge delta on the next
		// Update.
		m_lastUpdate = Time.realtimeSinceStartup;
		SetState(State.IDLE);
	}
	
	public void OnDisable() {
		SetState(State.IDLE);
	}
	
	public void Update() {
		// Delta is measured from realtimeSinceStartup rather than Time.deltaTime, so a zero time
		// scale does not stop the countdown.
		m_deltaTime = Time.realtimeSinceStartup - m_lastUpdate;
		m_lastUpdate = Time.realtimeSinceStartup;
		
		m_timer += m_deltaTime;
		
		if (InputManager.instance == null) {
			return;
		}
		
		switch (m_state) {
		case State.IDLE:
			if (InputManager.instance.current == m_button.gameObject) {
				SetState(State.DETECTED);
			}
			break;
		case State.DETECTED:
			if (InputManager.instance.current != m_button.gameObject) {
				// Losing the match before DETECT_DURATION goes straight to IDLE with no
				// scale-down, since nothing has grown yet.
				SetState(State.IDLE);
			} else if (m_timer >= DETECT_DURATION) {
				// From first contact to OnClick takes about 0.05 + 2.0 + 0.15 = 2.2 seconds of
				// continuous hovering.
				SetState(State.HOVER);
			}
			break;
		case State.HOVER:
			// scale up
			transform.localScale = Vector3.one * Easing.Apply(NORMAL_SCALE, 
				HIGHLIGHT_SCALE, m_timer, SCALE_UP_DURATION, EasingType.OUT_BACK);
			
			m_hoverEndScale = transform.localScale.x;
			
			// animate fill
			m_fillForeground.fillAmount = Easing.Apply(0, 1, m_timer, HOVER_DURATION, EasingType.LINEAR);
			
			if (InputManager.instance.current != m_button.gameObject) {
				SetState(State.RELEASE);
			} else if (m_timer >= HOVER_DURATION) {
				SetState(State.DELAY);
			}
			break;
		case State.DELAY:
			if (m_timer >= DELAY_DURATION) {
				SetState(State.CLICK);
			}
			break;
		case State.CLICK:
			SetState(State.DONE);
			break;
		case State.DONE:
			if (InputManager.instance.current != m_button.gameObject) {
				SetState(State.RELEASE);
			}
			break;
		case State.RELEASE:
			// scale down
			transform.localScale = Vector3.one * Easing.Apply(m_hoverEndScale, NORMAL_SCALE, 
				m_timer, (SCALE_DOWN_DURATION * m_hoverEndScale) / HIGHLIGHT_SCALE, EasingType.OUT_CUBIC);
			
			// Shrink time scales with the reached size: leaving at scale 0.95 gives 0.4 × 0.95 =
			// 0.38 seconds from 0.95 down to 0.85.
			if (m_timer >= ((SCALE_DOWN_DURATION * m_hoverEndScale) / HIGHLIGHT_SCALE)) {
				SetState(State.IDLE);
			}
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Every transition restarts m_timer, so each state times itself from zero, and the side
	/// effects below run once on entry.
	/// </summary>
	private void SetState(State state) {
		this.m_state = state;
		m_timer = 0.0f;
		
		switch (m_state) {
		case State.IDLE:
			transform.localScale = Vector3.one * NORMAL_SCALE;
			// Paired with the OnDragOver sent on entering DELAY.
			UICamera.Notify(m_button.gameObject, "OnDragOut", null);
			m_fillForeground.fillAmount = 0;
			GetComponent<AudioSource>().Stop();
			break;
		case State.DETECTED:
			break;
		case State.HOVER:
			m_fillForeground.fillAmount = 0;
			GetComponent<AudioSource>().volume = Profile.Instance.settings.effectsVolume;
			GetComponent<AudioSource>().Play();
			break;
		case State.DELAY:
			m_fillForeground.fillAmount = 1;
			UICamera.Notify(m_button.gameObject, "OnDragOver", null);
			break;
		case State.CLICK:
			m_fillForeground.fillAmount = 0;
			UICamera.Notify(m_button.gameObject, "OnClick", null);
			GetComponent<AudioSource>().Stop();
			break;
		case State.DONE:
			break;
		case State.RELEASE:
			m_fillForeground.fillAmount = 0;
			GetComponent<AudioSource>().Stop();
			break;
		default:
			break;
		}
	}
	
	public void Activate() {
		m_button.isEnabled = true;
	}
	
	public void Deactivate() {
		m_button.isEnabled = false;
	}
}
