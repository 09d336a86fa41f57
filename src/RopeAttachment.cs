/*
 * Places one decoration at a fixed fraction along a rope, re-reading its position, and optionally
 * its slope, whenever the rope calls OnRopeUpdate. A detachable attachment leaves the rope by
 * spawning its effect and replacement from the pool and then despawning itself. One with neither
 * prefab set never detaches.
 */
using UnityEngine;

public class RopeAttachment : MonoBehaviour
{
	public Transform hangingNode;
	public GameObject detachEffect;
	public GameObject detachReplacementPrefab;
	public bool rotateWithRope = true;
	public float attachmentRadius = 0.5f;

	private Rope m_rope;
	private float m_xPercent;

	public bool CanDetach { get { return detachEffect != null || detachReplacementPrefab != null; } }

	public float AttachmentRadius { get { return attachmentRadius; } }

	public void AttachToRope(Rope rope, float xPercent)
	{
		m_rope = rope;
		m_xPercent = xPercent;
		// Positions immediately, so it is correct before the rope's next update.
		OnRopeUpdate();
	}

	public void DetachFromRope()
	{
		if (CanDetach)
		{
			// Do visual effect.
			if (detachEffect)
			{
				Pool.Spawn(detachEffect, transform.position, transform.rotation);
			}

			// Spawn the replacement prefab.
			if (detachReplacementPrefab)
			{
				Pool.Spawn(detachReplacementPrefab, transform.position, Quaternion.identity);
			}

			Pool.Despawn(gameObject);
		}
	}

	public void OnRopeUpdate()
	{
		if (m_rope)
		{
			transform.position = m_rope.CalculateAttachmentPosition(m_xPercent);
			if (rotateWithRope)
			{
				transform.rotation = m_rope.CalculateAttachmentRotation(m_xPercent, attachmentRadius);
				if (hangingNode)
				{
					// Reset after the parent turns, so the hanging part stays upright in world
					// space.
					hangingNode.rotation = Quaternion.identity;
				}
			}
		}
	}

	private void OnEnable()
	{
	}

	private void OnDisable()
	{
		// Drops the rope so a pooled instance no longer follows it.
		m_rope = null;
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.blue;
		Gizmos.DrawWireSphere(transform.position, 0.05f);
		Gizmos.DrawLine(transform.position, transform.position + new Vector3(0, 3));

		Gizmos.color = Color.magenta;
		Gizmos.DrawWireSphere(transform.position + new Vector3(attachmentRadius, 0), 0.05f);
		Gizmos.DrawWireSphere(transform.position + new Vector3(-attachmentRadius, 0), 0.05f);
		Gizmos.DrawLine(transform.position + new Vector3(-attachmentRadius, 0), transform.position + new Vector3(attachmentRadius, 0));

		Gizmos.color = Color.cyan;
		Gizmos.DrawLine(transform.position + new Vector3(attachmentRadius, 0), transform.position + new Vector3(attachmentRadius, 3));
		Gizmos.DrawLine(transform.position + new Vector3(-attachmentRadius, 0), transform.position + new Vector3(-attachmentRadius, 3));
	}
}
