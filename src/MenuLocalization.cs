using UnityEngine;

/// <summary>
/// Simple MonoBehaviour to localize components.
/// Should be used for labels only (no input label, HUD, etc.).
/// </summary>
[RequireComponent(typeof(UILabel))]
public class MenuLocalization : MonoBehaviour {
	public bool m_refreshOnUpdate = false;
	string m_stringID;

	UILabel m_label;

	// Use this for initialization
	public void Start() {
		// Store reference to UILabel
		m_label = GetComponent<UILabel>();

		// Store the label text as the ID string if not empty
		if (m_label != null) m_stringID = m_label.text;

		// Refresh (might happen that Enable() is call before the string manager is
		// initializated so we make sure it's translated at the beginning of the game).
		Refresh();
	}

	public void OnEnable() {
		Refresh();
	}

	public void Refresh() {
		// Do we have an UILabel and valid ID?
		if (m_label != null && !string.IsNullOrEmpty(m_stringID)) {
			string localizedString = StringManager.Instance.GetString(m_stringID);
			// A null lookup leaves the current text untouched, so the label keeps showing its ID.
			if (localizedString != null) {
				m_label.text = localizedString;
			}
		}
	}

	public void Update() {
		// Re-translates every frame while set, which picks up a language change at the cost of a
		// lookup per frame.
		if(m_refreshOnUpdate) {
			Refresh();
		}
	}
}
