using UnityEngine;

/// <summary>
/// A hazard area of size (in local units, centred on the transform) with no collider: entering it
/// hits the player once, and the player must leave before it hits again.
/// </summary>
public class Hazard_Rect : Hazard
{
	public Vector2 size = Vector2.one;

	private bool m_isPlayerInside;

	void OnEnable()
	{
		m_isPlayerInside = false;
	}

	void FixedUpdate()
	{
		// A player replaced by the hit is still inside, so one entry hits once.
		Player player = Player.Instance;
		bool isInside = false;
		if (player)
		{
			Vector3 local = transform.InverseTransformPoint(player.transform.position);
			isInside = Mathf.Abs(local.x) <= size.x * 0.5f && Mathf.Abs(local.y) <= size.y * 0.5f;
		}
		if (isInside && !m_isPlayerInside)
			HitPlayer(player);
		m_isPlayerInside = isInside;
	}
}
