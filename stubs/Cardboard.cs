// Stand-in for the headset SDK: a plain stand-in of the device. The host sets the head rotation
// and pulls the trigger.
using UnityEngine;

public class Cardboard : MonoBehaviour
{
	private static Cardboard s_sdk;
	private static int s_triggerFrame = -1;
	/// <summary>The head rotation, as the host turns the device.</summary>
	public static Quaternion headRotation = Quaternion.identity;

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

	/// <summary>The head faces forward again.</summary>
	public void Recenter() { headRotation = Quaternion.identity; }
}

public class CardboardHead : MonoBehaviour
{
	public Ray Gaze { get { return new Ray(transform.position, transform.forward); } }

	private void Update()
	{
		transform.localRotation = Cardboard.headRotation;
	}
}
