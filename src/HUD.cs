/*
 * Runs the in-level screen as a timed sequence: a fade in from black, the level title held and
 * then eased out, an optional tutorial message, idle play, and finally a fade out that either
 * starts the next level or returns to the main screen. SetState resets the shared timer and runs
 * each state's entry actions, while Update adds unscaled frame time and moves on once each
 * duration has elapsed. OnShow pauses gameplay by setting the time scale to zero, and only
 * entering Idle sets it back to one, so the intro and tutorial play while the level is frozen.
 * Level win and loss events pick the next step, and Update also refreshes the time labels every
 * frame.
 */
using System;
using UnityEngine;

/// <summary>
/// Main in-game menu.
/// </summary>
public class HUD : MenuScreen {

  // fade durations.
  private const float FADE_IN_DURATION = 0.5f;
  private const float FADE_OUT_DURATION = 0.5f;

  // tutorial text fade in durations.
  private const float TUTORIAL_IN_DURATION = 0.5f;
  /// <summary>
  /// Hold time between the tutorial fade in and fade out, so the message is on screen for 0.5 + 6.5
  /// + 0.5 = 7.5 seconds in all.
  /// </summary>
  private const float TUTORIAL_DURATION = 6.5f;
  private const float TUTORIAL_OUT_DURATION = 0.5f;

  // level intro text fade in duration.
  private const float INTRO_DURATION = 1.5f;
  private const float INTRO_OUT_DURATION = 0.5f;
  /// <summary>
  /// Filled with the level's name rather than its index, so a level named "3" shows "LEVEL 3".
  /// </summary>
  private const string INTRO_FORMAT = "LEVEL {0}";

  // level intro label instance.
  private UILabel m_labelIntro;
  private UILabel m_labelTutorial;
  /// <summary>
  /// Authored pose of the intro label, captured in OnInit and restored on entering Intro and
  /// IntroOut.
  /// </summary>
  private Vector3 m_labelIntroScale;
  private Vector3 m_labelIntroPosition;
  private Quaternion m_labelIntroRotation;

  // time counters.
  private UILabel m_labelCurrentTimeSec;
  /// <summary>
  /// Each time is split across two labels, one for whole seconds and one for hundredths.
  /// </summary>
  private UILabel m_labelCurrentTimeMiliSec;
  private UILabel m_labelBestTimeSec;
  private UILabel m_labelBestTimeMiliSec;

  /// <summary>
  /// State enumeration.
  /// </summary>
  private enum State {
    FadingIn,

    Intro,
    IntroOut,

    TutorialIn,
    Tutorial,
    TutorialOut,

    Idle,
    FadingOut,
  }

  /// <summary>
  /// Next action to take once fade out is complete.
  /// </summary>
  private enum NextAction {
    MainMenu,
    NextLevel,
  }

  // current state.
  private State m_state;

  // state timer.
  private float m_timer;

  // next action to take.
  private NextAction m_nextAction;
  /// <summary>
  /// Only read when m_nextAction is NextLevel; a MainMenu action leaves any earlier value in place.
  /// </summary>
  private LevelDefinition m_nextLevel;

  /// <summary>
  /// Bind events.
  /// </summary>
  private void OnEnable() {
    // Subscribing here and unsubscribing in OnDisable means only an enabled HUD reacts to the
    // events.
    Level.OnLevelWon += OnLevelWon;
    Level.OnLevelLost += OnLevelLost;
  }

  /// <summary>
  /// Unbind events.
  /// </summary>
  private void OnDisable() {
    Level.OnLevelWon -= OnLevelWon;
    Level.OnLevelLost -= OnLevelLost;
  }

  /// <summary>
  /// Level won event.
  /// </summary>
  private void OnLevelWon(Level level) {
    // Looks up the level after the current one; finishing index 4 asks for index 5, and a null
    // result means there is none, so the fade out leads to the main menu.
    LevelDefinition nextLevel =
      LevelManager.instance.GetLevelByIndex(Level.instance.currentLevel.levelIndex + 1);
    if (nextLevel != null) {
      m_nextLevel   = nextLevel;
      m_nextAction  = NextAction.NextLevel;
    } else {
      m_nextAction = NextAction.MainMenu;
    }
    // Only starts the fade; the level ends and the screen changes in Update once FADE_OUT_DURATION
    // has passed.
    SetState(State.FadingOut);
  }

  /// <summary>
  /// Level lost event.
  /// </summary>
  private void OnLevelLost(Level level) {
    // instead of taking the player back to the menu, take her instantly back to the level.
    LevelDefinition currentLevel = Level.instance.currentLevel;
    // Restarts the same level in place, with no fade and no HUD state change, so the intro does
    // not replay.
    Level.instance.End();
    Level.instance.Begin(currentLevel);
  }

  /// <summary>
  /// Initialize the menu.
  /// </summary>
  protected override void OnInit() {
    // bind level intro label.
    Binding.BindComponent<UILabel>(this, ref m_labelTutorial, "LabelIntroTutorial");
    // Must be bound before its transform is read on the next lines.
    Binding.BindComponent<UILabel>(this, ref m_labelIntro, "LabelIntroOSF");
    m_labelIntroPosition  = m_labelIntro.transform.localPosition;
    m_labelIntroRotation  = m_labelIntro.transform.localRotation;
    m_labelIntroScale     = m_labelIntro.transform.localScale;

    // bind time counters.
    Binding.BindComponent<UILabel>(this, ref m_labelCurrentTimeSec, "LabelCurrentTimeSeconds");
    Binding.BindComponent<UILabel>(this, ref m_labelCurrentTimeMiliSec, "LabelCurrentTimeMilis");
    Binding.BindComponent<UILabel>(this, ref m_labelBestTimeSec, "LabelBestScoreSeconds");
    Binding.BindComponent<UILabel>(this, ref m_labelBestTimeMiliSec, "LabelBestScoreMilis");
  }

  /// <summary>
  /// Refresh the HUD.
  /// </summary>
  protected override void OnShow(string param) {
    // Pauses gameplay; the HUD's own states still advance because Update uses unscaled time.
    Time.timeScale            = 0f;
    m_labelIntro.text         = string.Format(INTRO_FORMAT, Level.instance.currentLevel.name);
    m_labelIntro.alpha        = 1f;
    // Kept hidden until TutorialIn fades it up.
    m_labelTutorial.alpha     = 0f;

    // trigger music change.
    MusicManager.Instance.CrossFade("level", INTRO_DURATION);

    // trigger background change.
    BackgroundManager.instance.SetBackground(Level.instance.currentLevel.world.background);

    // fade in.
    SetState(State.FadingIn);
  }

  protected override void OnHide() {}

  /// <summary>
  /// Set state.
  /// </summary>
  private void SetState(State state) {
    m_state = state;
    // Resetting on every entry means each duration is measured from when its state began.
    m_timer = 0f;
    // state enter.
    switch (m_state) {
      case State.FadingOut:
        ScreenFade.Instance.FadeOut(Color.black, FADE_OUT_DURATION);
        break;
      case State.FadingIn:
        ScreenFade.Instance.FadeIn(Color.black, FADE_IN_DURATION);
        break;
      case State.Intro:
        if (m_labelIntro != null) {
          m_labelIntro.alpha = 1f;
          m_labelIntro.transform.localPosition = m_labelIntroPosition;
          m_labelIntro.transform.localRotation = m_labelIntroRotation;
          m_labelIntro.transform.localScale = m_labelIntroScale;
        }
        break;
      case State.IntroOut:
        if (m_labelIntro != null) {
          m_labelIntro.alpha = 1f;
          m_labelIntro.transform.localPosition = m_labelIntroPosition;
          m_labelIntro.transform.localRotation = m_labelIntroRotation;
          m_labelIntro.transform.localScale = m_labelIntroScale;
        }
        break;
      case State.Idle:
        // Gameplay resumes only here, once the intro and any tutorial are done.
        Time.timeScale = 1f;
        if (m_labelIntro != null) {
          m_labelIntro.alpha = 0f;
        }
        break;
      case State.TutorialIn:
        // Each "{n}" becomes a line break, so "Tap{n}to jump" shows on two lines.
        m_labelTutorial.text =
          Level.instance.currentLevel.tutorialMessage.Replace("{n}", Environment.NewLine);
        break;
    }
  }

  // Update is called once per frame
  private void Update () {
    m_timer += Time.unscaledDeltaTime;
    // Escape leads to the main menu; pressing it again during the fade out restarts the fade and
    // its timer.
    if (Input.GetKeyDown(KeyCode.Escape)) {
      m_nextAction = NextAction.MainMenu;
      SetState(State.FadingOut);
    }

    // time counters.
    if (m_initialized && Level.instance != null) {
      // Clamping keeps the value within the three-digit seconds format, so at most 999.99 is
      // shown.
      float time = Mathf.Clamp(Level.instance.time, 0f, 999.99f);
      float best = Mathf.Clamp(Level.instance.bestTime, 0f, 999.99f);

      int timeSeconds = Mathf.FloorToInt(time);
      // Hundredths are rounded, so 12.996 gives 99.6, which rounds to 100 and is capped to 99,
      // showing 012 and 99 instead of 012 and 100.
      int timeMili    = Mathf.RoundToInt((time - timeSeconds) * 100);
      if (timeMili >= 100) { timeMili = 99; }

      // Pads to three digits, so 7 seconds shows as "007".
      m_labelCurrentTimeSec.text    = string.Format("{0:000.}", timeSeconds);
      m_labelCurrentTimeMiliSec.text = string.Format("{0:00.}", timeMili);

      int bestSeconds   = Mathf.FloorToInt(best);
      // Same split as the current time, held in a float but formatted the same way.
      float bestMili    = Mathf.RoundToInt((best - bestSeconds) * 100);
      if (bestMili >= 100f) { bestMili = 99f; }

      m_labelBestTimeSec.text       = string.Format("{0:000.}", bestSeconds);
      m_labelBestTimeMiliSec.text    = string.Format("{0:00.}", bestMili);
    }

    // state-specific updates.
    switch (m_state) {
      // fading out, once duration has elapsed, take appropriate action.
      case State.FadingOut:
        if (m_timer >= FADE_OUT_DURATION) {
          Level.instance.End();
          switch (m_nextAction) {
            case NextAction.MainMenu:
              // MainScreen fades in from black when given a non-empty parameter such as "game",
              // and fades its panel alpha otherwise.
              MenuManager.Instance.SetScreen("MainScreen", "game", true); // second param is screen context
              break;
            case NextAction.NextLevel:
              // The next level begins before the HUD screen is set again, so its OnShow can read
              // the new current level.
              Level.instance.Begin(m_nextLevel);
              MenuManager.Instance.SetScreen("HUD", true);
              break;
          }
        }
      break;

      case State.FadingIn:
        if (m_timer >= FADE_IN_DURATION) {
          SetState(State.Intro);
        }
      break;

      case State.Intro:
        if (m_timer >= INTRO_DURATION) {
          SetState(State.IntroOut);
        }
      break;

      case State.IntroOut:
        if (m_labelIntro != null) {
          // Eases the title alpha from 1 to 0 over INTRO_OUT_DURATION.
          m_labelIntro.alpha = Easing.Apply(1f, 0f, m_timer, INTRO_OUT_DURATION,
                                            EasingType.OUT_QUADRATIC, 1f);
        }

        if (m_timer >= INTRO_OUT_DURATION) {
          // The tutorial appears only when the level has a message and is not yet complete, so
          // replaying a finished level skips straight to Idle.
          if (!string.IsNullOrEmpty(Level.instance.currentLevel.tutorialMessage) &&
              !Level.instance.currentLevel.complete) {
            SetState(State.TutorialIn);
          } else {
            SetState(State.Idle);
          }
        }
      break;

      case State.TutorialIn:
        // Eases the tutorial alpha from 0 to 1 over TUTORIAL_IN_DURATION.
        m_labelTutorial.alpha = Easing.Apply(0f, 1f,
                                             m_timer, TUTORIAL_IN_DURATION,
                                             EasingType.OUT_QUADRATIC, 1f);
        if (m_timer >= TUTORIAL_IN_DURATION) {
          SetState(State.Tutorial);
        }
      break;

      case State.Tutorial:
        if (m_timer >= TUTORIAL_DURATION) {
          SetState(State.TutorialOut);
        }
      break;

      case State.TutorialOut:
        m_labelTutorial.alpha = Easing.Apply(1f, 0f,
                                             m_timer, TUTORIAL_OUT_DURATION,
                                             EasingType.OUT_QUADRATIC, 1f);
        if (m_timer >= TUTORIAL_OUT_DURATION) {
          SetState(State.Idle);
        }
      break;
    }  // switch
  }  // Update()

  /// <summary>
  /// Handle button events.
  /// </summary>
  protected override void OnButtonClicked(string name) {
    switch (name) {
      // Acts the same as Escape: return to the main menu after the fade.
      case "BackButton":
        m_nextAction = NextAction.MainMenu;
        SetState(State.FadingOut);
      break;
    }
  }
}  // class HUD
