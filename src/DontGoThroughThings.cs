/*
 * Keeps a rigidbody from passing through colliders between physics steps. Each FixedUpdate
 * measures how far the body moved since the last step. If that is more than the smallest half-size
 * of its collider bounds, it raycasts along the move against m_layerMask and pulls the body back
 * to just before any hit. OnEnable must run before FixedUpdate so the rigidbody and extents are
 * cached.
 */
using UnityEngine;

public class DontGoThroughThings : MonoBehaviour 
{
	public LayerMask m_layerMask; //make sure we aren't in this layer 
	public float m_skinWidth = 0.1f; //probably doesn't need to be changed 
	
	private float m_minimumExtent; 
	private float m_partialExtent; 
	private float m_sqrMinimumExtent; 
	private Vector3 m_previousPosition; 
	private Rigidbody m_myRigidbody;


	// Properties

	public LayerMask layerMask
	{
		get 
		{
			return m_layerMask;
		}	
		set
		{
			m_layerMask = value;
		}
	}


	public Vector3 previousPosition
	{
		get 
		{
			return m_previousPosition;
		}	
		set
		{
			m_previousPosition = value;
		}
	}
	
	
	// MonoBehaviour calllbacks

	public void OnEnable ()
	{
		//get the Rigidbody this script is attached to 
		m_myRigidbody = GetComponent<Rigidbody>(); 	
		m_previousPosition = m_myRigidbody.position; 
		// Bounds extents are half-sizes, so this is the thinnest half-thickness; extents (0.5,
		// 0.2, 1) give 0.2.
		m_minimumExtent = Mathf.Min(Mathf.Min(GetComponent<Collider>().bounds.extents.x, GetComponent<Collider>().bounds.extents.y), GetComponent<Collider>().bounds.extents.z); 
		// With the default skin of 0.1 and an extent of 0.2 this is 0.18, so the corrected centre
		// sits slightly closer to the hit surface than the collider's half-thickness.
		m_partialExtent = m_minimumExtent * (1 - m_skinWidth); 
		m_sqrMinimumExtent = m_minimumExtent * m_minimumExtent;
	}

	public void FixedUpdate ()
	{ 
		Vector3 movementThisStep = m_myRigidbody.position - m_previousPosition; 
		float movementSqrMagnitude = movementThisStep.sqrMagnitude;
		if (movementSqrMagnitude > m_sqrMinimumExtent && movementSqrMagnitude > 0)
		{ 
			float movementMagnitude = Mathf.Sqrt(movementSqrMagnitude); 
			RaycastHit hitInfo;
			if(Physics.Raycast(m_previousPosition, movementThisStep, out hitInfo, movementMagnitude, m_layerMask.value)) 
			{ 
				// Dividing by the magnitude normalizes the move, so the body is placed
				// m_partialExtent back from the hit point along the travel direction.
				m_myRigidbody.position = hitInfo.point - (movementThisStep / movementMagnitude) * m_partialExtent; 
			} 
		} 
	
		// Recorded after any correction, so the next step is measured from the corrected position.
		m_previousPosition = m_myRigidbody.position; 
	} 
} 
