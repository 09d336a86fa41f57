using UnityEngine;

/// <summary>
/// An area of size (in local units, centred on the transform) that reacts to the player: entering
/// it calls OnPlayerTrigger once, and the player must leave before it can fire again.
/// </summary>
public abstract class PlayerTrigger : MonoBehaviour
{
	public Vector2 size = Vector2.one;

	private bool m_isPlayerInside;

	protected abstract void OnPlayerTrigger(Player player);

	protected bool IsInside(Vector3 position)
	{
		Vector3 local = transform.InverseTransformPoint(position);
		return Mathf.Abs(local.x) <= size.x * 0.5f && Mathf.Abs(local.y) <= size.y * 0.5f;
	}

	protected virtual void OnEnable()
	{
		m_isPlayerInside = false;
	}

	protected virtual void FixedUpdate()
	{
		// A player replaced while inside (say, on mounting) counts as still inside.
		Player player = Player.Instance;
		bool isInside = player && IsInside(player.transform.position);
		if (isInside && !m_isPlayerInside)
			OnPlayerTrigger(player);
		m_isPlayerInside = isInside;
	}
}
