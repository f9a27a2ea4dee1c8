using UnityEngine;

// Adjusts the UIRoot for different aspect ratios...
[RequireComponent (typeof (UIRoot))]
public class UIRootAdjustment : MonoBehaviour
{
    /// <summary>
    /// Runs once in Awake, so a resolution or orientation change afterwards is not picked up.
    /// </summary>
    void Awake ()
    {
        // Get references 
        UIRoot root = GetComponent<UIRoot>();

        // Design values
        int designHeight = root.manualHeight;
        // Aspect ratio of the layout the root's manual height was designed for.
        float designRatio = 1.77777778f; // 16:9

        // Current...
        float currentRatio = ((float)Screen.width / Screen.height);

        // Portrait
        if (Screen.width < Screen.height)
        {
            // The ratio is inverted in portrait, so it is always at least 1.
            currentRatio = 1.0f / currentRatio;
        }

        // Update height based on ratio...
        root.manualHeight = Mathf.RoundToInt(designHeight * (designRatio / currentRatio));
    }
}
