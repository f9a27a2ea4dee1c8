using UnityEngine;

public class TitleScreen : MenuScreen {

  // fade durations.
  private const float FADE_IN_DURATION = 0.5f;
  private const float FADE_OUT_DURATION = 0.5f;
  private const float TITLE_DURATION = 5f;

  /// <summary>
  /// State enumeration.
  /// </summary>
  private enum State {
    FadingIn,
    Idle,
    FadingOut
  }

  // current state.
  private State m_state;
  private float m_timer;

  // Use this for initialization
  protected override void OnInit () {
  }

  /// <summary>
  /// The title screen shows for 0.5 seconds of fade in plus 5 seconds idle, then fades its panel
  /// out over 0.5 seconds and opens MainScreen with an empty param.
  /// </summary>
  protected override void OnShow (string param)
  {
    // trigger music change.
    MusicManager.Instance.CrossFade("menu", 1.5f);

    // trigger background change.
    BackgroundManager.instance.SetBackground("Menu");

    // start by fading in.
    SetState(State.FadingIn);
  }

  protected override void OnHide () {

  }

  /// <summary>
  /// Set state.
  /// </summary>
  private void SetState(State state) {
    m_state = state;
    m_timer = 0f;

    // state enter.
    switch (m_state) {
      // On entering FadingOut nothing changes; the panel alpha is eased down in Update instead.
      case State.FadingOut:
      break;
    case State.FadingIn:
      ScreenFade.Instance.FadeIn(Color.black, FADE_IN_DURATION);
      break;
    }
  }
	
	// Update is called once per frame
	void Update () {
    // handle quiting the application via the hardware back button on android.
    if (Input.GetKeyDown(KeyCode.Escape)) {
      Debug.Log("Exiting application...");
      Application.Quit();
    }

    // timer update.
    m_timer += Time.unscaledDeltaTime;

    // state updates.
    switch (m_state) {
      // fading out, once duration has elapsed, fade in the new screen.
      case State.FadingOut:
        m_panel.alpha = Easing.Apply(1f, 0f, m_timer, FADE_OUT_DURATION,
                                     EasingType.OUT_QUADRATIC, 1f);
        if (m_timer >= FADE_OUT_DURATION) {
          // The empty param makes MainScreen use its alpha fade rather than a fade from black.
          MenuManager.Instance.SetScreen("MainScreen", string.Empty, true);
        }
      break;

      // fading in, once complete then idle.
      case State.FadingIn:
        if (m_timer >= FADE_IN_DURATION) {
          SetState(State.Idle);
        }
      break;

      // idle, switch to fade out once we're idle long enough.
      case State.Idle:
        if (m_timer >= TITLE_DURATION) {
          SetState(State.FadingOut);
        }
      break;
    }
	}  // Update()

  /// <summary>
  /// Triggered by buttons.
  /// </summary>
  protected override void OnButtonClicked(string name) {}
}  // TitleScreen
