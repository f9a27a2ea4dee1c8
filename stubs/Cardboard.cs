// Stand-in for the headset SDK: a plain stand-in of the device. The host sets the head rotation
// and pulls the trigger.
using UnityEngine;

public class Cardboard : MonoBehaviour
{
	private static Cardboard s_sdk;
	private static int s_triggerFrame = -1;
	private Quaternion m_center = Quaternion.identity;

	/// <summary>The rotation of the device, as the host turns it.</summary>
	public static Quaternion deviceRotation = Quaternion.identity;

	public static Cardboard SDK
	{
		get
		{
			if (s_sdk == null) s_sdk = FindObjectOfType<Cardboard>();
			return s_sdk;
		}
	}

	/// <summary>The trigger is pulled for the next frame.</summary>
	public static void PullTrigger() { s_triggerFrame = Time.frameCount + 1; }

	public bool CardboardTriggered { get { return s_triggerFrame == Time.frameCount; } }

	/// <summary>The head rotation relative to the recentred forward.</summary>
	public Quaternion HeadRotation { get { return Quaternion.Inverse(m_center) * deviceRotation; } }

	/// <summary>The direction the device faces now becomes forward.</summary>
	public void Recenter() { m_center = Quaternion.Euler(0, deviceRotation.eulerAngles.y, 0); }
}

public class CardboardHead : MonoBehaviour
{
	public Ray Gaze { get { return new Ray(transform.position, transform.forward); } }

	private void Update()
	{
		if (Cardboard.SDK != null) transform.localRotation = Cardboard.SDK.HeadRotation;
	}
}
