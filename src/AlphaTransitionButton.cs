using UnityEngine;

/// <summary>
/// For alpha showing/hiding NGUI widgets.
/// </summary>
public class AlphaTransitionButton : MonoBehaviour {

  // alpha constants.
  private const float HIDDEN_ALPHA  = 0f;
  private const float VISIBLE_ALPHA = 1f;

  // show/hide durations.
  private const float SHOW_DURATION = 0.25f;
  private const float HIDE_DURATION = 0.25f;

  // show/hide easing.
  private const EasingType HIDE_EASING = EasingType.OUT_QUADRATIC;
  private const EasingType SHOW_EASING = EasingType.OUT_QUADRATIC;

  /// <summary>
  /// Possible states.
  /// </summary>
  private enum State {
    Visible,
    Showing,
    WaitingShow,

    Hidden,
    Hiding,
    WaitingHide,
  }

  // NGUI widget.
  private UIWidget m_widget;

  // NGUI collider.
  private Collider m_collider;

  // delay of the current transition.
  private float m_delay;

  // current state and timer.
  private State m_state;
  private float m_timer;

  // Use this for initialization.
  protected virtual void Awake () {
    // These lookups expect a UIWidget on this object and a Collider below it; SetState uses both
    // straight away.
    m_widget = GetComponent<UIWidget>();
    m_collider = GetComponentInChildren<Collider>();
    SetState(State.Visible);
  }

  /// <summary>
  /// Show the item.
  /// </summary>
  public void Show() {
    SetState(State.Showing);
  }

  /// <summary>
  /// Show the item after a delay.
  /// </summary>
  public void ShowDelayed(float delay) {
    m_delay = delay;
    SetState(State.WaitingShow);
  }

  /// <summary>
  /// Hide the item.
  /// </summary>
  public void Hide() {
    SetState(State.Hiding);
  }

  /// <summary>
  /// Hide the item after a delay.
  /// </summary>
  public void HideDelayed(float delay) {
    m_delay = delay;
    SetState(State.WaitingHide);
  }

  /// <summary>
  /// Hide the item immediately.
  /// </summary>
  public void HideImmediate() {
    SetState(State.Hidden);
  }

  /// <summary>
  /// Update state.
  /// </summary>
  private void Update() {
    m_timer += Time.unscaledDeltaTime;

    switch (m_state) {
      // transition to show operation.
      case State.Showing:
        m_widget.alpha = Easing.Apply(HIDDEN_ALPHA,
                                      VISIBLE_ALPHA,
                                      m_timer,
                                      SHOW_DURATION,
                                      SHOW_EASING,
                                      1f);
        if (m_timer >= SHOW_DURATION) {
          SetState(State.Visible);
        }
      break;

      // transition to hide operation.
      case State.Hiding:
        m_widget.alpha = Easing.Apply(VISIBLE_ALPHA,
                                      HIDDEN_ALPHA,
                                      m_timer,
                                      HIDE_DURATION,
                                      HIDE_EASING,
                                      1f);
        if (m_timer >= HIDE_DURATION) {
          SetState(State.Hidden);
        }
      break;

      // waiting for show delay to elapse.
      case State.WaitingShow:
        // A delay of zero still waits one frame, since the check runs in Update after the timer
        // has been incremented.
        if (m_timer >= m_delay) {
          SetState(State.Showing);
        }
      break;

      // waiting for hide delay to elapse.
      case State.WaitingHide:
        if (m_timer >= m_delay) {
          SetState(State.Hiding);
        }
      break;
    }  // switch state.
  }  // Update()

  /// <summary>
  /// Configure state.
  /// </summary>
  private void SetState(State state) {
    // The timer is reset on every transition, so calling Show or Hide in the middle of a
    // transition restarts it from its full starting alpha.
    m_timer = 0f;
    m_state = state;
    // state enter logic.
    switch (m_state) {
      // The collider is enabled only in Visible, so a button cannot be clicked while hidden,
      // waiting, or fading in either direction.
      case State.Hidden:
        m_widget.alpha = HIDDEN_ALPHA;
        m_collider.enabled = false;
        break;
      case State.Hiding:
        m_widget.alpha = VISIBLE_ALPHA;
        m_collider.enabled = false;
        break;
      case State.Visible:
        m_widget.alpha = VISIBLE_ALPHA;
        m_collider.enabled = true;
        break;
      case State.Showing:
        m_widget.alpha = HIDDEN_ALPHA;
        m_collider.enabled = false;
        break;
      case State.WaitingHide:
        m_widget.alpha = VISIBLE_ALPHA;
        m_collider.enabled = false;
        break;
      case State.WaitingShow:
        m_widget.alpha = HIDDEN_ALPHA;
        m_collider.enabled = false;
        break;
    }
  }  // SetState()
}
