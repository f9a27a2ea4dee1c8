/*
 * Spins about its up axis using unscaled time, so pausing does not stop it.
 */
using UnityEngine;

public class RotatingSkybox : MonoBehaviour
{
	[SerializeField]
	private float m_rotateRate;

	void Update()
	{
		this.transform.Rotate( Vector3.up, m_rotateRate * Time.unscaledDeltaTime);
	}
}
