using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Main screen, level selection.
/// </summary>
public class MainScreen : MenuScreen {

  /// <summary>
  /// Prefixes for identifying buttons.
  /// </summary>
  private const string WORLD_PREFIX = "_world-";
  private const string LEVEL_PREFIX = "_level-";

  // level arc/offset.
  private const float LEVEL_ARC       = 180f;
  private const float LEVEL_RADIUS    = 850f;
  private const float LEVEL_Y_OFFSET  = -200f;

  // world arc/offset.
  private const float WORLD_ARC = 60f;
  private const float WORLD_RADIUS = 850f;

  // fade duration.
  private const float FADE_IN_DURATION = 0.5f;
  private const float FADE_OUT_DURATION = 0.5f;

  // world and level containers.
  private WorldButtonContainer m_worldContainer;
  private Dictionary<string, LevelButtonContainer> m_levelContainer;
  private List<LevelSelectButton> m_levelButtons;
  private List<WorldSelectButton> m_worldButtons;

  // Prefabs.
  private GameObject m_levelButtonPrefab;
  private GameObject m_worldButtonPrefab;
  private GameObject m_backButtonPrefab;

  // tutorial text.
  private GameObject m_tutorialText;
  private GameObject m_tutorialWorldHighlight;
  private GameObject m_tutorialLevelHighlight;

  // complete label.
  private GameObject m_completeLabel;

  /// <summary>
  /// Screen context.
  /// </summary>
  private enum Context {
    World,
    Level,
  }

  /// <summary>
  /// State enumeration.
  /// </summary>
  private enum State {
    FadingIn,
    FadingInAlpha,

    Idle,

    FadingOut,
    FadingOutAlpha,
  }

  // current context.
  private Context m_screenContext;

  // current level context.
  private string m_levelContextWorldId;

  // level to start.
  private LevelDefinition m_nextLevel;

  // current state.
  private State m_state;
  private float m_timer;

  // flag for visibility of tutorial.
  private bool m_showTutorial;
  private bool m_showComplete;

  /// <summary>
  /// Initialize.
  /// </summary>
  protected override void OnInit() {
    Binding.BindGameObject(this, ref m_tutorialText, "TutorialLabel");
    Binding.BindGameObject(this, ref m_tutorialWorldHighlight, "TutorialHighlightWorld");
    Binding.BindGameObject(this, ref m_tutorialLevelHighlight, "TutorialHighlightLevel");
    Binding.BindGameObject(this, ref m_completeLabel, "CompleteLabel");

    m_levelButtonPrefab = Resources.Load("Prefabs/UI/LevelSelectMotionButton") as GameObject;
    m_worldButtonPrefab = Resources.Load("Prefabs/UI/WorldSelectMotionButton") as GameObject;
    m_backButtonPrefab = Resources.Load("Prefabs/UI/BackMotionButton") as GameObject;

    // create container for world buttons.
    GameObject worldContainer = new GameObject("WorldContainer");
    worldContainer.transform.parent = transform;
    worldContainer.transform.localPosition = Vector3.zero;
    worldContainer.transform.localScale = Vector3.one;

    // create world buttons.
    int worldIndex = 0;
    m_worldButtons = new List<WorldSelectButton>();
    foreach (WorldDefinition world in LevelManager.instance.worlds) {
      GameObject worldButtonObject =  GameObject.Instantiate(m_worldButtonPrefab) as GameObject;
      WorldSelectButton worldButton = worldButtonObject.AddComponent<WorldSelectButton>();
      worldButton.Initialize(world, worldContainer.transform);
      RegisterButton(worldButton.GetComponentInChildren<UIButton>());  // register button with base.
      // Worlds are spread evenly over a 60 degree arc, with index i at 60 * i / count degrees.
      PlaceButtonOnCylinder(worldButton.transform, worldIndex++, LevelManager.instance.worlds.Length,
                            WORLD_ARC, WORLD_RADIUS);
      m_worldButtons.Add(worldButton);
    }

    // initialize container.
    m_worldContainer = worldContainer.AddComponent<WorldButtonContainer>();

    // level buttons and containers.
    m_levelButtons = new List<LevelSelectButton>();
    m_levelContainer = new Dictionary<string, LevelButtonContainer>();
    worldIndex = 0;
    foreach (WorldDefinition world in LevelManager.instance.worlds) {
      string worldId = world.id;

      // create parent for level and back buttons.
      GameObject c = new GameObject(string.Format("LevelContainer-{0}", worldId));
      c.transform.parent = transform;
      c.transform.localPosition = new Vector3(0, LEVEL_Y_OFFSET, 0);
      c.transform.localScale = Vector3.one;

      // create container for level buttons.
      int levelIndex = -1;
      LevelDefinition[] levelDefinitions = LevelManager.instance.GetLevelByWorldId(worldId);

      // back button.
      GameObject backButton = GameObject.Instantiate(m_backButtonPrefab) as GameObject;
      backButton.transform.parent = c.transform;
      backButton.transform.localPosition = Vector3.zero;
      backButton.transform.localScale = Vector3.one;
      RegisterButton(backButton.GetComponentInChildren<UIButton>());  // register button with base
      // The back button takes index -1, so it sits one step before the first level on the arc.
      // With 4 levels the total is 5 and the step is 180 / 5 = 36 degrees, so the back button is
      // at -36 degrees and the levels are at 0, 36, 72 and 108.
      PlaceButtonOnCylinder(backButton.transform, levelIndex++, levelDefinitions.Length + 1,
                            LEVEL_ARC, LEVEL_RADIUS);

      // level buttons.
      foreach (LevelDefinition levelDefinition in levelDefinitions) {
        GameObject levelButtonObject =  GameObject.Instantiate(m_levelButtonPrefab) as GameObject;
        LevelSelectButton levelButton = levelButtonObject.AddComponent<LevelSelectButton>();
        levelButton.Initialize(levelDefinition, c.transform);
        RegisterButton(levelButton.GetComponentInChildren<UIButton>());  // register button with base
        PlaceButtonOnCylinder(levelButton.transform, levelIndex++, levelDefinitions.Length + 1,
                              LEVEL_ARC, LEVEL_RADIUS);
        m_levelButtons.Add(levelButton);
      }  // level buttons loop.

      // AddComponent runs only after all buttons are parented, because the container's Awake
      // collects its child buttons at that moment. Buttons added later would not be included.
      m_levelContainer[worldId] = c.AddComponent<LevelButtonContainer>();
      m_levelContainer[worldId].HideImmediate();

      // finally rotate the entire container.
      c.transform.rotation =
        Quaternion.Euler(0f, GetOffsetAngle(worldIndex, LevelManager.instance.worlds.Length,
                                            WORLD_ARC, WORLD_RADIUS), 0);

      worldIndex++;
    }  // worlds loop.
  }  // OnInit()

  /// <summary>
  /// Update view with the latest stats.
  /// </summary>
  protected override void OnShow(string param) {
    // show complete label if all levels are complete.
    m_showComplete      = LevelManager.instance.GetLastLevel().complete;
    // The menu tutorial is suppressed once the last level is complete, and it is cleared from the
    // profile after the first level start.
    m_showTutorial      = Profile.Instance.meta.menuTutorial && !m_showComplete;
    m_completeLabel.SetActive(m_showComplete);

    // trigger music change.
    MusicManager.Instance.CrossFade("menu", 1.5f);

    // trigger background change.
    BackgroundManager.instance.SetBackground("Menu");

    // update worlds and level states.
    foreach (LevelSelectButton levelButton in m_levelButtons) {
      levelButton.UpdateState();
    }
    foreach (WorldSelectButton worldButton in m_worldButtons) {
      worldButton.UpdateState();
    }

    // hide all level containers.
    foreach (LevelButtonContainer levelContainer in m_levelContainer.Values) {
      levelContainer.HideImmediate();
    }

    // initial state of level context.
    m_levelContextWorldId = null;
    SetContext(Context.World);

    // just started the app, fade in from black.
    if (!string.IsNullOrEmpty(param)) {
      SetState(State.FadingIn);
    } else {
      SetState(State.FadingInAlpha);
    }
  }

  protected override void OnHide() {}

	private void Update () {
    // handle quiting the application via the hardware back button on android.
    if (Input.GetKeyDown(KeyCode.Escape)) {
      Debug.Log("Exiting application...");
      Application.Quit();
    }

    // update timers.
    m_timer += Time.unscaledDeltaTime;

    // state updates.
    switch (m_state) {
      case State.FadingOut:
        // when out transition is done take appropriate action.
        if (m_timer >= FADE_OUT_DURATION) {
          if (m_showTutorial) {
            m_showTutorial = false;
            Profile.Instance.meta.menuTutorial = false;
            Profile.Instance.Save();
          }

          // The level begins before the HUD screen is set, because HUD.OnShow reads
          // Level.instance.currentLevel.
          Level.instance.Begin(m_nextLevel);
          MenuManager.Instance.SetScreen("HUD", true);
          SetState(State.Idle);
        }
        break;

      case State.FadingIn:
        // when in transision is done return to idle state.
        if (m_timer >= FADE_IN_DURATION) {
          SetState(State.Idle);
        }
        break;

      case State.FadingOutAlpha:
        m_panel.alpha = Easing.Apply(1f, 0f, m_timer, FADE_OUT_DURATION,
                                     EasingType.OUT_QUADRATIC, 1f);
        if (m_timer >= FADE_OUT_DURATION) {
          // This state is not left here; the switch to AboutScreen is expected to replace this
          // screen.
          MenuManager.Instance.SetScreen("AboutScreen", true);
        }
        break;  // State.FadingOutAlpha

      case State.FadingInAlpha:
        m_panel.alpha = Easing.Apply(0f, 1f, m_timer, FADE_IN_DURATION,
                                     EasingType.IN_QUADRATIC, 1f);
        if (m_timer >= FADE_IN_DURATION) {
          SetState(State.Idle);
        }
      break;
    }
  }  // Update()

  /// <summary>
  /// Set state.
  /// </summary>
  private void SetState(State state) {
    m_state = state;
    m_timer = 0f;

    // state enter.
    switch (m_state) {
      case State.FadingOut:
        ScreenFade.Instance.FadeOut(Color.black, FADE_OUT_DURATION);
        break;
      case State.FadingIn:
        ScreenFade.Instance.FadeIn(Color.black, FADE_IN_DURATION);
        break;
      case State.FadingOutAlpha:
        m_panel.alpha = 1f;
        break;
      case State.FadingInAlpha:
        m_panel.alpha = 0f;
        break;
    }
  }

  /// <summary>
  /// Set context, updates rotations containers.
  /// </summary>
  private void SetContext(Context context) {
    // show tutorial.
    if (!m_showTutorial) {
      m_tutorialText.SetActive(false);
      m_tutorialLevelHighlight.SetActive(false);
      m_tutorialWorldHighlight.SetActive(false);
    } else {
      m_tutorialText.SetActive(true);
      if (context == Context.World) {
        m_tutorialWorldHighlight.SetActive(true);
        m_tutorialLevelHighlight.SetActive(false);
      } else {
        m_tutorialWorldHighlight.SetActive(false);
        m_tutorialLevelHighlight.SetActive(true);
      }
    }

    // context-specific update.
    switch (context) {
      case Context.World:
        if (!string.IsNullOrEmpty(m_levelContextWorldId)) {
          m_levelContainer[m_levelContextWorldId].Hide();
        }
        m_worldContainer.ShowAll();
        m_screenContext = context;
        break;

      case Context.Level:
        // ContainsKey is checked so an unknown world id from a button name only logs a warning and
        // leaves the context unchanged.
        if (m_levelContainer.ContainsKey(m_levelContextWorldId)) {
          m_levelContainer[m_levelContextWorldId].Show();
          m_worldContainer.SelectWorld(m_levelContextWorldId);
          m_screenContext = context;
        } else {
          Debug.LogWarning(string.Format("Trying to display levels for undefined world - `{0}`",
                                         m_levelContextWorldId));
        }
      break;
    }
  }

  /// <summary>
  /// Handle button click.
  /// </summary>
  protected override void OnButtonClicked(string name) {
    // Clicks are ignored during any fade so a level or the About screen cannot be triggered twice.
    if (m_state == State.Idle) {
      // world button?
      if (name.StartsWith(WORLD_PREFIX)) {
        // ok, extract world id.
        string worldId = name.Remove(0, WORLD_PREFIX.Length);

        // update context.
        m_levelContextWorldId = worldId;
        SetContext(Context.Level);

      // level button?
      } else if (name.StartsWith(LEVEL_PREFIX)) {
        // ok lets extract the level id.
        string levelId = name.Remove(0, LEVEL_PREFIX.Length);
        LevelDefinition levelDefinition = LevelManager.instance.GetLevelById(levelId);
        if (levelDefinition != null) {
          m_nextLevel = levelDefinition;
          SetState(State.FadingOut);
        } else {
          Debug.LogError(string.Format("Null level definition for id - `{0}`", levelId));
        }
      } else if (name == "BackButton") {
        if (m_screenContext == Context.Level) {
          SetContext(Context.World);
        }
      } else if (name == "AboutButton") {
        SetState(State.FadingOutAlpha);
      }
    }
  }  // OnButtonClicked()

  /// <summary>
  /// Returns the offset angle of the specified index.
  /// </summary>
  private float GetOffsetAngle(int index, int total, float arc, float radius) {
    // Returns the fraction index / total of the arc in degrees. The radius is not used.
    float p   = (float)index / total;
    return arc * p;
  }

  /// <summary>
  /// Arrange buttons on a cylinder around the Y axis.
  /// </summary>
  private void PlaceButtonOnCylinder(Transform button, int index, int total, float arc, float radius) {
    // calculate angle.
    float ang = GetOffsetAngle(index, total, arc, radius);
    Vector3 pos;
    // Sin drives x and cos drives z, so angle 0 lies on +z at the full radius, and each button is
    // then turned to face outward by the same angle.
    pos.x = Mathf.Sin(ang * Mathf.Deg2Rad) * radius;
    pos.y = 0f;
    pos.z = Mathf.Cos(ang * Mathf.Deg2Rad) * radius;

    // update position.
    button.localPosition = pos;
    button.localRotation = Quaternion.Euler(0, ang, 0);
  }
}  // MainScreen
