/*
 * Bends a flat layout into a circle around the world origin: m_mappedRange units of x make one
 * full turn, and z adds to the radius. ProjectionAngle gives the matching Y rotation in degrees,
 * Projection gives the bent point with y unchanged, and InverseProjection maps degrees back to x.
 * Init publishes the instance that other components read.
 */
using UnityEngine;

public class BendProjection : ManagerBase
{
	public float radius { get { return m_radius; } set { m_radius = value; } }
	public float range { get { return m_mappedRange; } set { m_mappedRange = value; } }
	public float degrees { get { return m_arcDegrees; } set { m_arcDegrees = value; } }

	public static BendProjection instance { get; private set; }

	const float MIN_PROJ = -180.0f;
	const float MAX_PROJ = 180.0f;

	[SerializeField]
	private float m_radius;
	[SerializeField]
	private float m_mappedRange;
	[SerializeField]
	private float m_arcDegrees;

	public override void Init()
	{
		instance = this;
	}

	public float ProjectionAngle(float input)
	{
		// remap to original, X axis, situation
		return input / m_mappedRange * 360.0f - MAX_PROJ;
	}
	
	public Vector3 Projection(Vector3 input)
	{
		const float pi = Mathf.PI;
		
		// remap to original, X axis, situation
		float projectionAngle = input.x / m_mappedRange * pi * 2.0f;
		
		Vector3 result;
		result.x = (m_radius + input.z) * -Mathf.Sin(projectionAngle);
		result.y = input.y;
		result.z = (m_radius + input.z) * -Mathf.Cos(projectionAngle);

		return result;
	}

	public float InverseProjection(float degrees)
	{
		// for now assume fit to -180 to +180 for inverse
		float clampDegrees = Mathf.Clamp(degrees, MIN_PROJ, MAX_PROJ);
		// With m_mappedRange 100, -180 gives x 0, 0 gives 50 and 180 gives 100, which inverts
		// ProjectionAngle.
		float norm = (clampDegrees - MIN_PROJ) / 360.0f;
		return norm * m_mappedRange;
	}
}
