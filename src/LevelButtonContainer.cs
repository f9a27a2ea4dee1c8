using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A container for a level related buttons, encapsulates the sequence of transitions.
/// </summary>
public class LevelButtonContainer : MonoBehaviour {

  private const float APPEAR_INTERVAL = 0.1f;
  private const float HIDE_INTERVAL = 0.1f;

  // list of buttons.
  private List<AlphaTransitionButton> m_buttons;

  /// <summary>
  /// Initialize.
  /// </summary>
	private void Awake () {
    // The buttons are gathered once, so any added after Awake are not sequenced.
    m_buttons = new List<AlphaTransitionButton>(GetComponentsInChildren<AlphaTransitionButton>());
	}

  /// <summary>
  /// Immediately hide all buttons.
  /// </summary>
  public void HideImmediate() {
    foreach(AlphaTransitionButton b in m_buttons) {
      b.HideImmediate();
    }
  }

  /// <summary>
  /// Hide all buttons in a sequence.
  /// </summary>
  public void Hide() {
    int i = 0;
    foreach(AlphaTransitionButton b in m_buttons) {
      // Buttons hide one after another, 0.1 seconds apart, in child order: the third button starts
      // after 0.2 seconds.
      b.HideDelayed(i++ * HIDE_INTERVAL);
    }
  }

  /// <summary>
  /// Show all buttons in a sequence.
  /// </summary>
  public void Show() {
    int i = 0;
    foreach(AlphaTransitionButton b in m_buttons) {
      b.ShowDelayed(i++ * APPEAR_INTERVAL);
    }
  }
}
