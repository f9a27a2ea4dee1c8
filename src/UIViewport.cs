using UnityEngine;

/// <summary>
/// Attaching Viewport script to a camera allows it to be used for displaying sub-portions of the screen.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;

	/// <summary>
	/// Target anchors define two corners of the viewport.
	/// </summary>

	public Transform topLeft;
	public Transform bottomRight;

	/// <summary>
	/// Full screen size in world space coordinates.
	/// </summary>

	public float fullSize = 1.0f;

	// Used for caching
	Camera mCam;

	void Start ()
	{
		mCam = GetComponent<Camera>();

		if (sourceCamera == null)
			sourceCamera = Camera.main;
	}

	/// <summary>
	/// Update the anchor points.
	/// </summary>

	void LateUpdate ()
	{
		// With either anchor unset, the camera keeps its last rect and size.
		if (topLeft != null && bottomRight != null)
		{
			Vector3 v0 = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 v1 = sourceCamera.WorldToScreenPoint(bottomRight.position);
			
			// Normalized viewport rect: x from the top-left anchor, y from the bottom-right
			// because screen y grows upward. On a 1000x500 screen, v0=(100,400) and v1=(600,100)
			// give (0.1, 0.2, 0.5, 0.6).
			Rect rect = new Rect(v0.x / Screen.width, v1.y / Screen.height, (v1.x - v0.x) / Screen.width, (v0.y - v1.y) / Screen.height);
			// Orthographic size shrinks with the rect height so scale matches full screen:
			// fullSize 1, height 0.6 gives 0.6.
			float size = fullSize * rect.height;

			// Update the camera's viewport rectangle
			if (rect != mCam.rect)
			{
				mCam.rect = rect;
			}

			// Update the camera's orthographic settings
			if (mCam.orthographicSize != size)
			{
				mCam.orthographicSize = size;
			}
		}
	}
}
