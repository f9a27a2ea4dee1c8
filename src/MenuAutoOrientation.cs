using UnityEngine;

public class MenuAutoOrientation : MonoBehaviour {
	// Use this for initialization
	void OnEnable() {
		// Register listeners
		EventManager.OnMenuScreenShown += OnMenuScreenShown;
	}

	void OnDisable() {
		// Unregister listeners
		EventManager.OnMenuScreenShown -= OnMenuScreenShown;
	}


	/// <summary>
	/// Snaps this object to the main camera's position every time any menu screen is shown.
	/// </summary>
	void OnMenuScreenShown(MenuScreen screen) {
		transform.position = Camera.main.transform.position;
	}
}
