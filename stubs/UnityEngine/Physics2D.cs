// Stands in for Unity's 2D physics (Physics2D, Rigidbody2D, colliders, hits): bodies keep their state; no shape is ever hit.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode2D { Force = 0, Impulse = 1 }

	public static class Physics2D
	{
		// Pairs marked by IgnoreCollision, either way round.
		private static readonly HashSet<(Collider2D, Collider2D)> m_ignored = new HashSet<(Collider2D, Collider2D)>();

		public static Vector2 gravity = new Vector2(0f, -9.81f);

		// There are no shapes to hit: no results are written.
		public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = -5, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) { return 0; }
		public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = -5, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity) { return 0; }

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
		public bool isTrigger;
		public PhysicsMaterial2D sharedMaterial;

		// A point at the transform; shaped colliders grow it.
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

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
