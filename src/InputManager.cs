/*
 * Casts the headset's gaze ray each frame against the NGUI layer and turns the hits into NGUI
 * hover and click notifications. It also converts head yaw into a target angle through the bend
 * projection. Init only subscribes to the Cardboard initialization event, and the handler then
 * caches the head pivot and head. Until that happens Update does nothing, because the head
 * reference is still null.
 */
using UnityEngine;

public class InputManager : ManagerBase
{
	public static InputManager instance { get; private set; }
	public GameObject current { get { return m_selection; } }

	private const string NGUI_LAYER = "NGUI";
	private GameObject	m_selection;

	private CardboardHead m_head;
	private Transform m_headPivot;

	public override void Init()
	{
		CardboardInitializationDispatcher.OnCardboardObjectInitialized += CardboardInitializationDispatcher_OnCardboardObjectInitialized;
		instance = this;
	}

	private void CardboardInitializationDispatcher_OnCardboardObjectInitialized()
	{
		// Unsubscribes first, so the lookup runs only once even if the event fires again.
		CardboardInitializationDispatcher.OnCardboardObjectInitialized -= CardboardInitializationDispatcher_OnCardboardObjectInitialized;

		Cardboard sdk = GameObject.FindObjectOfType<Cardboard>();
		Binding.BindComponent<Transform>(sdk, ref m_headPivot, "Pivot");
		m_head = GameObject.FindObjectOfType<CardboardHead>();
	}

	public void SetInitialLookTarget(float angle, float height)
	{
		m_headPivot.position = new Vector3( 0, height, 0);
	}

	public float GetLookTarget()
	{
		float result = m_head.transform.rotation.eulerAngles.y;
		// Euler yaw arrives in 0..360. Folding values above 180 centres it on zero, so 270 becomes
		// -90 before the inverse projection.
		if( result > 180)
		{
			result -= 360;
		}

		float bendAngle				= BendProjection.instance.InverseProjection(result);

		return bendAngle;
	}

	private void Update()
	{
		if(m_head != null)
		{			
			Ray ray = m_head.Gaze;
			Debug.DrawRay( ray.origin, ray.direction * 100, Color.red);
			RaycastHit hitInfo;
			if(Physics.Raycast(ray, out hitInfo, Mathf.Infinity, 1 << LayerMask.NameToLayer(NGUI_LAYER)))
			{
				// Hover changes only when the hit object differs. The old selection gets OnHover
				// false before the new one gets OnHover true, and a miss clears the selection.
				if(m_selection != hitInfo.collider.gameObject)
				{
					if(m_selection != null)
					{
						UICamera.Notify(m_selection, "OnHover", false);
					}
					m_selection = hitInfo.collider.gameObject;
					UICamera.Notify(m_selection, "OnHover", true);
				}
			}
			else if(m_selection != null)
			{
				UICamera.Notify(m_selection, "OnHover", false);
				m_selection = null;
			}

			if(Cardboard.SDK.CardboardTriggered && m_selection)
			{
				UICamera.Notify(m_selection, "OnClick", null);
			}
		}
	}
}
