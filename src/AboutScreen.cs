/*
 * A menu screen that fades its panel in when shown, then waits, and fades out on Escape or a
 * BackButton click before switching to MainScreen. Update advances one shared timer and drives the
 * panel alpha for the current state. SetState resets that timer and the starting alpha, so each
 * fade begins from zero or full opacity.
 */
using UnityEngine;

public class AboutScreen : MenuScreen {

    private enum State {
        FadingIn,
        Idle,
        FadingOut
    };

    private const float FADE_IN_DURATION = 0.5f;
    private const float FADE_OUT_DURATION = 0.5f;

	#region members
	private State m_state;
	private float m_timer;

    private UILabel m_versionLabel;
	#endregion

	#region public
	protected override void OnInit () {
        Binding.BindComponent(this, ref m_versionLabel, "Version");
        m_versionLabel.text = "0.0.06";
	}

    protected override void OnShow(string param) {
        SetState(State.FadingIn);
    }

    protected override void OnHide() {

    }

	/// <summary>
	/// Time.unscaledDeltaTime keeps the fades running even when Time.timeScale is 0.
	/// </summary>
	private void Update() {
		// Update timer
		m_timer += Time.unscaledDeltaTime;

		if(Input.GetKeyDown(KeyCode.Escape)) {
			// Escape is ignored once fading out, so a repeated press cannot restart the timer;
			// pressing it 0.2 s into the fade-in snaps alpha to 1 and fades out over the full 0.5
			// s.
			if(m_state == State.FadingIn || m_state == State.Idle) {
				SetState(State.FadingOut);
			}
		}

		// Do actions depending on current state
		switch (m_state) {
			case State.FadingOut:	// In fade-out state.
				m_panel.alpha = Easing.Apply(1, 0, m_timer, FADE_OUT_DURATION, EasingType.OUT_QUADRATIC);
				if(m_timer >= FADE_OUT_DURATION) {
					// Resolves to the SetScreen(string, bool) overload, so MainScreen gets an
					// empty param and the navigation stack keeps only MainScreen.
					MenuManager.Instance.SetScreen("MainScreen", true);
				}
				break;

			case State.FadingIn:    // In fade-in state.
                m_panel.alpha = Easing.Apply(0, 1, m_timer, FADE_IN_DURATION, EasingType.IN_QUADRATIC);
				if(m_timer >= FADE_IN_DURATION) {
                    SetState(State.Idle);
				}
				break;
		}
	}

	private void SetState(State state) {
		Debug.Log(string.Format("{0}->{1}", m_state, state));

		m_state = state;
		m_timer = 0;

		switch (m_state) {
			case State.FadingOut:	// In fade-out state.
				m_panel.alpha = 1;
				break;

			case State.FadingIn:    // In fade-in state.
				m_panel.alpha = 0;
				break;
		}
	}


    protected override void OnButtonClicked(string name)
    {
        // Clicks during either fade are ignored.
        if (m_state != State.Idle)
            return;

        switch (name)
        {
            case "BackButton":
                SetState(State.FadingOut);
				break;
        }
    }
	#endregion

	#region internal
	#endregion
}
