/*
 * Level-select tile that adds level data to the alpha show and hide behaviour of its base class.
 * Awake runs the base setup first, then binds the name and time labels and the normal and locked
 * foreground objects. Initialize must be called before UpdateState, because UpdateState reads the
 * level definition it stores. UpdateState shows the saved best time or a placeholder, then
 * switches between the unlocked and locked presentation.
 */
using UnityEngine;

/// <summary>
/// Level selection button.
/// </summary>
public class LevelSelectButton : AlphaTransitionButton {

  // level.
  private LevelDefinition m_levelDefinition;

  // labels.
  private UILabel m_label;
  private UILabel m_labelTimeSeconds;
  private UILabel m_labelTimeMiliseconds;

  // buttons objects.
  private Collider m_collider;
  private GameObject m_buttonObject;
  private GameObject m_lockedObject;

  /// <summary>
  /// Initialize.
  /// </summary>
  protected override void Awake () {
    base.Awake();
    // Found the same way the base class finds its own collider, so both refer to the same
    // component.
    m_collider = GetComponentInChildren<Collider>();
    Binding.BindComponent<UILabel>(this, ref m_label, "Label");
    Binding.BindComponent<UILabel>(this, ref m_labelTimeSeconds, "LabelTimeSeconds");
    Binding.BindComponent<UILabel>(this, ref m_labelTimeMiliseconds, "LabelTimeMiliseconds");
    Binding.BindGameObject(this, ref m_buttonObject, "LevelSelectButton");
    Binding.BindGameObject(this, ref m_lockedObject, "LockedForeground");
  }

  /// <summary>
  /// Initialize button with level data.
  /// </summary>
  public void Initialize(LevelDefinition level, Transform container) {
    m_label.text = level.name;
    UIButton button = GetComponentInChildren<UIButton>();
    // Gives the button a name like "_level-<id>", which MainScreen strips of its prefix on click
    // to look up the level.
    button.gameObject.name = string.Format("_level-{0}", level.id);
    // Parents the button to the container with a unit local transform; the caller then positions
    // it.
    transform.parent = container;
    transform.localScale = Vector3.one;
    transform.localPosition = Vector3.zero;
    m_levelDefinition = level;
  }

  /// <summary>
  /// Update button state.
  /// </summary>
  public void UpdateState() {
    // load stats.
    ProfileLevels.Stats stats = Profile.Instance.levels.GetStats(m_levelDefinition.worldId,
                                                                 m_levelDefinition.id);
    // With no saved stats, 999.99 is used as a placeholder, which shows as "999" and "99".
    float currentTime = stats != null ? stats.score : 999.99f;
    int timeSeconds   = Mathf.FloorToInt(currentTime);
    int timeMili      = Mathf.RoundToInt((currentTime - timeSeconds) * 100);
    // Rounding can reach 100 hundredths, e.g. 0.996 gives 99.6, which rounds to 100, so the value
    // is capped at 99.
    if (timeMili >= 100) {timeMili = 99; }
    m_labelTimeSeconds.text     = string.Format("{0:000.}", timeSeconds);
    m_labelTimeMiliseconds.text = string.Format("{0:00.}", timeMili);

    bool unlocked = m_levelDefinition.unlocked;
    // A locked level hides its time labels, disables the click collider and shows the locked
    // foreground in place of the button.
    if (unlocked) {
      m_labelTimeSeconds.gameObject.SetActive(true);
      m_labelTimeMiliseconds.gameObject.SetActive(true);
      m_collider.enabled          = true;
      m_buttonObject.SetActive(true);
      m_lockedObject.SetActive(false);
    } else {
      m_labelTimeSeconds.gameObject.SetActive(false);
      m_labelTimeMiliseconds.gameObject.SetActive(false);
      m_collider.enabled        = false;
      m_buttonObject.SetActive(false);
      m_lockedObject.SetActive(true);
    }
  }  // UpdateState()
}  // class LevelSelectButton
