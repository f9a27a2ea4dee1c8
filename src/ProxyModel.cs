/*
 * Places this object where BendProjection maps its parent's position, turned about Y by the
 * matching angle. This happens once after each enable, or every frame if m_setInUpdate is set.
 */
using UnityEngine;

public class ProxyModel : MonoBehaviour
{
	[SerializeField]
	private bool m_setInUpdate;

	private Transform m_parent;
	private BendProjection m_projection;
	private bool m_resetPosition;

	private void OnEnable()
	{
		m_parent = transform.parent;
		m_projection = BendProjection.instance;
		m_resetPosition = true;
	}

	private void Update()
	{
		if(m_setInUpdate || m_resetPosition)
		{
			transform.rotation = Quaternion.Euler(0.0f, m_projection.ProjectionAngle(m_parent.position.x), 0.0f);
			transform.position = m_projection.Projection(m_parent.position);
			m_resetPosition = false;
		}
	}
}
