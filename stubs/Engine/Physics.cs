// Stand-in for the game engine (UnityEngine): colliders, raycasts and bodies. Raycasts and circle
// casts are real geometry; bodies move by their velocity, with no gravity and no collision solving:
// contacts come from the host.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Ray casts test the live, enabled colliders in the layer mask that Player.FindAll returns,
	/// using slab and quadratic tests, and keep the nearest hit or sort hits by distance;
	/// Rigidbody2D keeps its own force and drag and moves once per fixed step when Player calls
	/// Simulate.
	/// </summary>
	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;

		public abstract Bounds bounds { get; }

		/// <summary>The nearest hit from outside; a ray that starts inside does not hit.</summary>
		public abstract bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance);
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
					b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(corner, size)));
				}
				return b;
			}
		}

		public override bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			Vector3 origin = transform.InverseTransformPoint(ray.origin) - center;
			Vector3 scale = transform.lossyScale;
			Vector3 d = transform.InverseTransformDirection(ray.direction);
			Vector3 dir = new Vector3(Inv(d.x, scale.x), Inv(d.y, scale.y), Inv(d.z, scale.z));
			Vector3 half = size * 0.5f;
			float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
			int axis = -1;
			float[] o = { origin.x, origin.y, origin.z }, v = { dir.x, dir.y, dir.z }, h = { half.x, half.y, half.z };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(v[i]) < 1e-9f)
				{
					if (o[i] < -h[i] || o[i] > h[i]) return false;
					continue;
				}
				float t1 = (-h[i] - o[i]) / v[i], t2 = (h[i] - o[i]) / v[i];
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				if (t1 > enter) { enter = t1; axis = i; }
				exit = Math.Min(exit, t2);
			}
			if (axis < 0 || enter > exit || enter < 0 || enter > maxDistance) return false;
			Vector3 n = Vector3.zero;
			float sign = v[axis] > 0 ? -1f : 1f;
			if (axis == 0) n.x = sign; else if (axis == 1) n.y = sign; else n.z = sign;
			hitInfo.distance = enter;
			hitInfo.point = ray.GetPoint(enter);
			hitInfo.normal = transform.TransformDirection(n).normalized;
			hitInfo.collider = this;
			return true;
		}

		private static float Inv(float d, float s) { return s == 0 ? 0 : d / s; }
	}

	public class Rigidbody : Component
	{
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default(RaycastHit);
			bool found = false;
			foreach (Collider c in Player.FindAll(typeof(Collider)))
			{
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				if (c.Raycast(ray, out RaycastHit hit, maxDistance) && (!found || hit.distance < hitInfo.distance))
				{
					hitInfo = hit;
					found = true;
				}
			}
			return found;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
		}
	}

	public enum ForceMode2D { Force, Impulse }

	public struct RaycastHit2D
	{
		public Vector2 point;
		public Vector2 normal;
		public Vector2 centroid;
		public float distance;
		public float fraction;
		public Collider2D collider;
	}

	public struct ContactPoint2D
	{
		public Vector2 point;
		public Vector2 normal;
		public Collider2D collider;
		public Collider2D otherCollider;
	}

	public class Collision2D
	{
		public Collider2D collider;
		public Collider2D otherCollider;
		public ContactPoint2D[] contacts;
	}

	public abstract class Collider2D : Behaviour
	{
		public Vector2 offset;

		internal Vector2 worldCenter { get { return transform.TransformPoint(offset); } }

		public abstract Bounds bounds { get; }

		/// <summary>A circle swept from origin along dir meets this collider at distance t.</summary>
		internal abstract bool CircleCast(Vector2 origin, float radius, Vector2 dir, float maxDistance, out float t, out Vector2 normal);

		/// <summary>
		/// The test uses the axis-aligned bounds, so a CircleCollider2D answers for its whole
		/// square box, unlike the engine, which tests the circle itself.
		/// </summary>
		public bool OverlapPoint(Vector2 point) { return bounds.Contains(new Vector3(point.x, point.y, bounds.center.z)); }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);

		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				// The transform's rotation is not applied here, unlike the engine, whose
				// Collider2D.bounds encloses the rotated shape.
				return new Bounds(worldCenter, new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0));
			}
		}

		internal override bool CircleCast(Vector2 origin, float radius, Vector2 dir, float maxDistance, out float t, out Vector2 normal)
		{
			Bounds b = bounds;
			// Growing the box by the radius on each side gives square corners, so a circle passing
			// a corner can hit where the engine, which keeps those corners round, would miss.
			Vector2 lo = new Vector2(b.min.x - radius, b.min.y - radius), hi = new Vector2(b.max.x + radius, b.max.y + radius);
			float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
			normal = Vector2.zero;
			float[] o = { origin.x, origin.y }, v = { dir.x, dir.y }, l = { lo.x, lo.y }, h = { hi.x, hi.y };
			int axis = -1;
			for (int i = 0; i < 2; i++)
			{
				if (Math.Abs(v[i]) < 1e-9f)
				{
					if (o[i] < l[i] || o[i] > h[i]) { t = 0; return false; }
					continue;
				}
				float t1 = (l[i] - o[i]) / v[i], t2 = (h[i] - o[i]) / v[i];
				if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
				if (t1 > enter) { enter = t1; axis = i; }
				exit = Math.Min(exit, t2);
			}
			t = Math.Max(0f, enter);
			if (axis < 0 || enter > exit || exit < 0 || enter > maxDistance) return false;
			if (axis == 0) normal = new Vector2(v[0] > 0 ? -1 : 1, 0);
			else normal = new Vector2(0, v[1] > 0 ? -1 : 1);
			return true;
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
				return new Bounds(worldCenter, new Vector3(2 * r, 2 * r, 0));
			}
		}

		internal override bool CircleCast(Vector2 origin, float castRadius, Vector2 dir, float maxDistance, out float t, out Vector2 normal)
		{
			Vector2 center = worldCenter;
			float r = bounds.extents.x + castRadius;
			Vector2 m = origin - center;
			float b = Vector2.Dot(m, dir), c = Vector2.Dot(m, m) - r * r;
			normal = Vector2.zero;
			t = 0;
			float disc = b * b - c;
			if (disc < 0) return false;
			t = Math.Max(0f, -b - (float)Math.Sqrt(disc));
			if (t > maxDistance || (c > 0 && b > 0)) return false;
			normal = (origin + dir * t - center).normalized;
			return true;
		}
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float drag;
		public float mass = 1f;
		public bool isKinematic;
		private Vector2 m_force;

		public Vector2 position
		{
			get { return transform.position; }
			set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
		}

		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
		{
			if (mode == ForceMode2D.Impulse) velocity += force / mass;
			else m_force += force;
		}

		/// <summary>
		/// The body moves at once, unlike the engine, which applies MovePosition during the next
		/// physics update.
		/// </summary>
		public void MovePosition(Vector2 p) { position = p; }

		/// <summary>One fixed step: forces, drag, then the move by the velocity.</summary>
		internal void Simulate(float dt)
		{
			if (isKinematic)
			{
				m_force = Vector2.zero;
				return;
			}
			velocity += m_force / mass * dt;
			m_force = Vector2.zero;
			velocity *= 1f / (1f + drag * dt);
			position = position + velocity * dt;
		}
	}

	public static class Physics2D
	{
		/// <summary>Hits along the path, nearest first, in the layer mask; as many as fit in results.</summary>
		public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask)
		{
			Vector2 dir = direction.normalized;
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			foreach (Collider2D c in Player.FindAll(typeof(Collider2D)))
			{
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				if (c.CircleCast(origin, radius, dir, distance, out float t, out Vector2 normal))
				{
					Vector2 centroid = origin + dir * t;
					hits.Add(new RaycastHit2D
					{
						collider = c,
						distance = t,
						fraction = distance > 0 ? t / distance : 0,
						centroid = centroid,
						normal = normal,
						point = centroid - normal * radius
					});
				}
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			int n = Math.Min(hits.Count, results.Length);
			for (int i = 0; i < n; i++) results[i] = hits[i];
			return n;
		}

		public static Collider2D OverlapPoint(Vector2 point)
		{
			foreach (Collider2D c in Player.FindAll(typeof(Collider2D)))
			{
				if (c.enabled && c.OverlapPoint(point)) return c;
			}
			return null;
		}
	}
}
