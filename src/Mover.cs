/*
 * Moves a 2D rigidbody with a circle collider by its velocity each time Move is called. Velocity
 * is damped by drag, and the step is swept with a circle cast on the bounce layers. The first
 * valid hit places the body at the contact point and reflects its velocity at the same speed. A
 * second cast on the pierce layers, along the path actually taken, reports hits through the pierce
 * callback without affecting motion. Nothing happens until rigidbody and collider are set.
 */
using UnityEngine;

public class Mover
{
	public Mover()
	{
	}

	public delegate void BounceHandler(RaycastHit2D hitInfo, Vector3 previousVelocity);
	public delegate void PierceHandler(RaycastHit2D hitInfo);

	private float m_timeScale = 1.0f;

	public void Move()
	{
		if(rigidbody == null || collider == null)
		{
			return;
		}

		// Dividing keeps the factor between 0 and 1: drag 2, time scale 1 and a 0.5 s frame halve
		// the velocity.
		m_velocity *= 1.0f / (1.0f + m_drag * m_timeScale * Time.deltaTime);
		Vector3 movement = m_velocity * m_timeScale * Time.deltaTime;
		if(Mathf.Approximately(movement.sqrMagnitude, 0.0f))
		{
			return;
		}

		Vector3 startPosition = rigidbody.position;
		Vector3 endPosition = startPosition + movement;
		Vector3 previousVelocity = m_velocity;

		bool bounced = false;

		int numHits = Physics2D.CircleCastNonAlloc(startPosition, collider.radius, new Vector2(m_velocity.normalized.x, m_velocity.normalized.y), m_raycastHit, movement.magnitude, m_bounceLayerMask);
		if(numHits > 0)
		{
			for(int i = 0; i < numHits; ++i)
			{
				// Skips the mover's own collider and hits at fraction 0, where the circle already
				// touches at the start; only the first remaining entry bounces.
				if(m_raycastHit[i].collider != collider && m_raycastHit[i].fraction > 0.0f)
				{
					bounced = true;

					endPosition = m_raycastHit[i].centroid;
					// The position is set directly, and the rest of the step is dropped for this
					// frame.
					rigidbody.position = endPosition;
					Vector3 newDirection = Vector3.Reflect(m_velocity.normalized, m_raycastHit[i].normal).normalized;
					m_velocity = newDirection * m_velocity.magnitude;

					if(m_onBounceCallback != null)
					{
						m_onBounceCallback(m_raycastHit[i], previousVelocity);
					}

					break;
				}
			}
		}

		// don't move the character otherwise we might detect two colliders one also when we moved the character
		//  making the bounce more complicated
		if (!bounced)
		{
			rigidbody.MovePosition(endPosition);
		}

		// The pierce cast follows the path actually travelled, up to the bounce point after a
		// bounce.
		numHits = Physics2D.CircleCastNonAlloc(startPosition, collider.radius, new Vector2((endPosition - startPosition).normalized.x, (endPosition - startPosition).normalized.y), m_raycastHit, (endPosition - startPosition).magnitude, m_pierceLayerMask);
		if(numHits > 0)
		{
			for(int i = 0; i < numHits; ++i)
			{
				if(m_raycastHit[i].collider != collider && m_raycastHit[i].fraction > 0.0f)
				{
					if(m_onPierceCallback != null)
					{
						m_onPierceCallback(m_raycastHit[i]);
					}
				}
			}
		}
	}

	private Rigidbody2D m_rigidbody;
	public Rigidbody2D rigidbody
	{
		get { return m_rigidbody; }
		set { m_rigidbody = value; }
	}

	private CircleCollider2D m_collider;
	public CircleCollider2D collider
	{
		get { return m_collider; }
		set { m_collider = value; }
	}

	private Vector3 m_velocity;
	public Vector3 velocity
	{
		get { return m_velocity; }
		set { m_velocity = value; }
	}

	private float m_drag;
	public float drag
	{
		get { return m_drag; }
		set { m_drag = value; }
	}

	public float timeScale
	{
		get { return m_timeScale; }
		set { m_timeScale = Mathf.Max(0.0f, value); }
	}

	/// <summary>
	/// 65535 sets layers 0 to 15; the pierce mask starts at 0, so no pierce hits come back until it
	/// is set.
	/// </summary>
	private int m_bounceLayerMask = 65535;
	public int bounceLayerMask
	{
		get { return m_bounceLayerMask; }
		set { m_bounceLayerMask = value; }
	}

	private int m_pierceLayerMask;
	public int pierceLayerMask
	{
		get { return m_pierceLayerMask; }
		set { m_pierceLayerMask = value; }
	}

	private BounceHandler m_onBounceCallback;
	public BounceHandler onBounceCallback
	{
		get { return m_onBounceCallback; }
		set { m_onBounceCallback = value; }
	}

	private PierceHandler m_onPierceCallback;
	public PierceHandler onPierceCallback
	{
		get { return m_onPierceCallback; }
		set { m_onPierceCallback = value; }
	}

	/// <summary>
	/// Shared by both casts, each of which sees at most 32 hits.
	/// </summary>
	private RaycastHit2D[] m_raycastHit = new RaycastHit2D[32];
}
