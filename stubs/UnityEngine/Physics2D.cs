// Stands in for Unity's 2D physics (Physics2D, Rigidbody2D, colliders, hits): casts hit the enabled edge, box and circle colliders,
// nearest first; a step moves bodies by their velocity less drag and keeps them out of the edges and boxes they touch (no rotation,
// no friction, axis-aligned boxes), sending the collision messages.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode2D { Force = 0, Impulse = 1 }

	public static class Physics2D
	{
		// Pairs marked by IgnoreCollision, either way round.
		private static readonly HashSet<(Collider2D, Collider2D)> m_ignored = new HashSet<(Collider2D, Collider2D)>();

		public static Vector2 gravity = new Vector2(0f, -9.81f);

		// Body and collider pairs that touched in the last step
		private static readonly HashSet<(Collider2D, Collider2D)> m_touching = new HashSet<(Collider2D, Collider2D)>();

		public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = -5, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
		{
			return CircleCastNonAlloc(origin, 0f, direction, results, distance, layerMask, minDepth, maxDepth);
		}

		// A circle (a ray when radius is 0) moved along direction: the colliders on the mask's layers, within the depths,
		// that it meets within distance, nearest first; fraction is the share of distance travelled
		public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = -5, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
		{
			Vector2 d = direction.normalized;
			List<KeyValuePair<float, RaycastHit2D>> hits = new List<KeyValuePair<float, RaycastHit2D>>();
			foreach (Collider2D c in Collider2D.s_all.ToArray())
			{
				float z = c ? c.transform.position.z : 0f;
				if (!c || !c.isActiveAndEnabled || (layerMask & (1 << c.gameObject.layer)) == 0 || z < minDepth || z > maxDepth)
					continue;
				float best = float.PositiveInfinity;
				Vector2 normal = Vector2.zero;
				foreach (Vector2[] s in c.Segments())
				{
					// the segment pushed out by radius towards the ray, and circles at its ends
					Vector2 n = Perp(s[1] - s[0]);
					if (Vector2.Dot(n, d) > 0f)
						n = -n;
					Closer(SegmentHit(origin, d, s[0] + n * radius, s[1] + n * radius), n, ref best, ref normal);
					foreach (Vector2 end in s)
						CircleHit(origin, d, end, radius, ref best, ref normal);
				}
				CircleCollider2D circle = c as CircleCollider2D;
				if (circle)
					CircleHit(origin, d, circle.transform.position, circle.bounds.extents.x + radius, ref best, ref normal);
				if (best <= distance)
					hits.Add(new KeyValuePair<float, RaycastHit2D>(best, new RaycastHit2D { point = origin + d * best - normal * radius, normal = normal,
						fraction = float.IsInfinity(distance) ? 0f : best / distance, collider = c, rigidbody = c.GetComponent<Rigidbody2D>() }));
			}
			hits.Sort((a, b) => a.Key.CompareTo(b.Key));
			int count = Mathf.Min(hits.Count, results.Length);
			for (int i = 0; i < count; i++)
				results[i] = hits[i].Value;
			return count;
		}

		static Vector2 Perp(Vector2 v) { return new Vector2(-v.y, v.x).normalized; }
		static float Cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }

		// How far along the ray it crosses segment ab, or infinity
		static float SegmentHit(Vector2 o, Vector2 d, Vector2 a, Vector2 b)
		{
			Vector2 e = b - a;
			float denom = Cross(d, e);
			if (Mathf.Abs(denom) < 1e-9f)
				return float.PositiveInfinity;
			float t = Cross(a - o, e) / denom, s = Cross(a - o, d) / denom;
			return t >= 0f && s >= 0f && s <= 1f ? t : float.PositiveInfinity;
		}

		// The ray's entry into the circle (0 when it starts inside), if nearer than best
		static void CircleHit(Vector2 o, Vector2 d, Vector2 centre, float r, ref float best, ref Vector2 normal)
		{
			Vector2 m = o - centre;
			float b = Vector2.Dot(m, d), c = Vector2.Dot(m, m) - r * r, disc = b * b - c;
			if (r <= 0f || (c > 0f && b > 0f) || disc < 0f)
				return;
			float t = Mathf.Max(0f, -b - (float)System.Math.Sqrt(disc));
			Vector2 n = (o + d * t - centre).normalized;
			Closer(t, n == Vector2.zero ? -d : n, ref best, ref normal);
		}

		static void Closer(float t, Vector2 n, ref float best, ref Vector2 normal)
		{
			if (t < best)
			{
				best = t;
				normal = n;
			}
		}

		// One physics step: bodies move by their velocity, then each body's collider is pushed out of the edges and boxes
		// it sinks into (from the side it came from) and loses its speed into them
		internal static void Step(IEnumerable<GameObject> objects, float dt)
		{
			HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
			foreach (GameObject g in objects)
			{
				Rigidbody2D body = g.activeInHierarchy ? g.GetComponent<Rigidbody2D>() : null;
				if (!body || !body.simulated || body.isKinematic)
					continue;
				body.velocity *= 1f / (1f + dt * body.drag);
				Vector2 from = body.position;
				body.position += body.velocity * dt;
				Collider2D own = g.GetComponent<Collider2D>();
				if (!own || !own.enabled || own.isTrigger || own is EdgeCollider2D)
					continue;
				foreach (Collider2D other in Collider2D.s_all.ToArray())
				{
					if (!other || other == own || !other.isActiveAndEnabled || other.isTrigger || other.GetComponent<Rigidbody2D>() || GetIgnoreCollision(own, other))
						continue;
					foreach (Vector2[] s in other.Segments())
					{
						Vector2 e = s[1] - s[0], c = body.position, n = Perp(e);
						if (Vector2.Dot(from - s[0], n) < 0f)
							n = -n;
						Vector2 extents = own.bounds.extents;
						float reach = own is CircleCollider2D ? extents.x : Mathf.Abs(n.x) * extents.x + Mathf.Abs(n.y) * extents.y;
						float along = Vector2.Dot(c - s[0], e) / e.sqrMagnitude, depth = reach - Vector2.Dot(c - s[0], n);
						if (depth < -0.01f || depth > reach * 2f + (c - from).magnitude || along < 0f || along > 1f)
							continue;
						Collision2D collision = new Collision2D { collider = other, relativeVelocity = body.velocity };
						collision.contacts = new[] { new ContactPoint2D { point = c - n * reach, normal = n, collider = other } };
						body.position += n * Mathf.Max(depth, 0f);
						if (Vector2.Dot(body.velocity, n) < 0f)
							body.velocity -= n * Vector2.Dot(body.velocity, n);
						touching.Add((own, other));
						g.SendMessage(m_touching.Contains((own, other)) ? "OnCollisionStay2D" : "OnCollisionEnter2D", collision, SendMessageOptions.DontRequireReceiver);
						break;
					}
				}
			}
			foreach ((Collider2D own, Collider2D other) in m_touching)
				if (own && other && !touching.Contains((own, other)))
					own.gameObject.SendMessage("OnCollisionExit2D", new Collision2D { collider = other }, SendMessageOptions.DontRequireReceiver);
			m_touching.Clear();
			m_touching.UnionWith(touching);
		}

		public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
		{
			if (ignore)
				m_ignored.Add((collider1, collider2));
			else
			{
				m_ignored.Remove((collider1, collider2));
				m_ignored.Remove((collider2, collider1));
			}
		}

		public static bool GetIgnoreCollision(Collider2D collider1, Collider2D collider2)
		{
			return m_ignored.Contains((collider1, collider2)) || m_ignored.Contains((collider2, collider1));
		}
	}

	public class PhysicsMaterial2D : Object { }

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float drag;
		public float mass = 1f;
		public float gravityScale = 1f;
		public bool simulated = true;
		public bool isKinematic;

		// Position and rotation (degrees about Z) are the transform's.
		public Vector2 position
		{
			get { return transform.position; }
			set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
		}

		public float rotation
		{
			get { return transform.eulerAngles.z; }
			set { transform.rotation = Quaternion.Euler(0f, 0f, value); }
		}

		public void MoveRotation(float angle) { rotation = angle; }

		// An impulse changes velocity at once; a force acts over one fixed step.
		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
		{
			velocity += force / mass * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime);
		}

		// Bodies do not spin, so every point moves with the body.
		public Vector2 GetPointVelocity(Vector2 point) { return velocity; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class Collider2D : Behaviour
	{
		// Every collider made, for the casts and the step
		internal static readonly List<Collider2D> s_all = new List<Collider2D>();

		public bool isTrigger;
		public PhysicsMaterial2D sharedMaterial;

		public Collider2D() { s_all.RemoveAll(c => !c); s_all.Add(this); }

		// The outline in world space, as segments (a box's sides)
		internal virtual IEnumerable<Vector2[]> Segments()
		{
			Bounds b = bounds;
			Vector2[] corners = { b.min, new Vector2(b.max.x, b.min.y), b.max, new Vector2(b.min.x, b.max.y) };
			for (int i = 0; i < 4 && b.size != Vector3.zero; i++)
				yield return new[] { corners[i], corners[(i + 1) % 4] };
		}

		// A point at the transform; shaped colliders grow it.
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal override IEnumerable<Vector2[]> Segments() { yield break; }

		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
				return new Bounds(transform.position, new Vector3(r * 2f, r * 2f, 0f));
			}
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), 0f));
			}
		}
	}

	public class EdgeCollider2D : Collider2D
	{
		public Vector2[] points = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

		internal override IEnumerable<Vector2[]> Segments()
		{
			for (int i = 0; i + 1 < points.Length; i++)
				yield return new Vector2[] { transform.TransformPoint(points[i]), transform.TransformPoint(points[i + 1]) };
		}

		public override Bounds bounds
		{
			get
			{
				Bounds b = new Bounds(transform.TransformPoint(points[0]), Vector3.zero);
				foreach (Vector2 p in points)
					b.Encapsulate(transform.TransformPoint(p));
				return b;
			}
		}
	}

	public struct ContactPoint2D
	{
		public Vector2 point;
		public Vector2 normal;
		public Collider2D collider;
	}

	public class Collision2D
	{
		public Collider2D collider;
		public ContactPoint2D[] contacts = new ContactPoint2D[0];
		public Vector2 relativeVelocity;
	}

	public struct RaycastHit2D
	{
		public Vector2 point;
		public Vector2 normal;
		public float fraction;
		public Collider2D collider;
		public Rigidbody2D rigidbody;
	}
}
