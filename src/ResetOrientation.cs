/*
 * Hooks every child UIButton, inactive ones included, and recentres the Cardboard view when the
 * one named ResetOrientationButton is clicked.
 */
using UnityEngine;

public class ResetOrientation : MonoBehaviour
{
	void Start()
	{
		UIButton[] buttons = GetComponentsInChildren<UIButton>(true);
		foreach(UIButton button in buttons)
		{
			button.onClick.Add(new EventDelegate(OnClick));
		}
	}

	void OnClick()
	{
		switch( UIButton.current.name)
		{
			case "ResetOrientationButton":
			{
				Cardboard.SDK.Recenter();
			}
			break;
		}
	}
}
