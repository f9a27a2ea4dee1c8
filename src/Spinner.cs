/*
 * Resets the object's local rotation to m_initialRotation on each enable, then rotates it every
 * frame by m_speed degrees per second, using unscaled time when m_ignroeTimescale is set.
 */
using UnityEngine;

/// <summary>
/// Spins the object.
/// </summary>
public class Spinner : MonoBehaviour
{
	public bool m_ignroeTimescale = false;
	
	public Vector3 m_initialRotation = Vector3.zero;
	public Vector3 m_speed = new Vector3(0,0,360/1);	// Full circle over 1 second.

	public void Awake()
	{
	}
	
	public void Start()
	{
	}
	
	public void OnEnable()
	{
		transform.localRotation = Quaternion.Euler(m_initialRotation);
	}
	
	public void OnDisable()
	{
	}
			
	public void Update()
	{		
		float dt = m_ignroeTimescale ? Time.unscaledDeltaTime : Time.deltaTime;
		
		// A 0.02 s frame at the default speed turns 7.2 degrees about z.
		transform.Rotate(dt * m_speed); 
	}

}
