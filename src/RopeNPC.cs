using UnityEngine;

/// <summary>
/// A character riding a rope at a fixed share of its span. When the player hits the rope it is
/// knocked off: its body falls with knockOffVelocity and it is despawned despawnDelay later.
/// </summary>
public class RopeNPC : MonoBehaviour
{
	public float radius = 0.5f;
	public Vector2 knockOffVelocity = new Vector2(5f, 10f);
	public float despawnDelay = 3f;

	private Rope m_rope;
	private float m_xPercent;
	private Rigidbody2D m_body;

	public bool IsAttachedToRope
	{
		get { return m_rope; }
	}

	public void AssignRope(Rope rope, float xPercent)
	{
		m_rope = rope;
		m_xPercent = xPercent;
		m_rope.PlayerHitRope += OnPlayerHitRope;
		if (m_body)
		{
			m_body.isKinematic = true;
		}
		OnRopeUpdate();
	}

	public void OnRopeUpdate()
	{
		if (m_rope)
		{
			transform.position = m_rope.CalculateAttachmentPosition(m_xPercent);
			transform.rotation = m_rope.CalculateAttachmentRotation(m_xPercent, radius);
		}
	}

	private void Detach()
	{
		if (m_rope)
		{
			m_rope.PlayerHitRope -= OnPlayerHitRope;
			m_rope = null;
		}
	}

	private void OnPlayerHitRope()
	{
		Detach();
		if (m_body)
		{
			m_body.isKinematic = false;
			m_body.velocity = knockOffVelocity;
		}
		Invoke("Despawn", despawnDelay);
	}

	private void Despawn()
	{
		Pool.Despawn(gameObject);
	}

	private void Awake()
	{
		m_body = GetComponent<Rigidbody2D>();
	}

	private void OnDisable()
	{
		Detach();
		CancelInvoke();
	}
}
