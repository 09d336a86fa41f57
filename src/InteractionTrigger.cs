using UnityEngine;

/// <summary>
/// A mount waiting on the course, of the given category. A player riding into it becomes
/// mountPrefab and the waiting mount goes; a player that gets past it without touching it has
/// bypassed it.
/// </summary>
public class InteractionTrigger : PlayerTrigger
{
	public string category;
	public Player mountPrefab;

	private bool m_isResolved;

	protected override void OnPlayerTrigger(Player player)
	{
		m_isResolved = true;
		player.Mount(mountPrefab, transform.position, transform.rotation, false, Vector3.zero, GetComponent<Actor>(), true);
		Pool.Despawn(gameObject);
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		m_isResolved = false;
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();

		Player player = Player.Instance;
		if (!m_isResolved && player && player.transform.position.x > transform.position.x + size.x * 0.5f)
		{
			m_isResolved = true;
			if (Player.BypassedMount != null)
				Player.BypassedMount(player, this);
		}
	}
}
