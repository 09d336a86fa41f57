using System;
using UnityEngine;

/// <summary>
/// A pickup, collected when the player comes within radius. In a chain it is hidden until the
/// chain is spawned again; on its own it is despawned.
/// </summary>
public class Collectable : MonoBehaviour
{
	public static Action<Player, Collectable> OnPlayerCollect;

	public string category;
	public float radius = 1;

	public CollectableChain Chain { get; set; }

	public virtual void Collect(Player player)
	{
		if (OnPlayerCollect != null)
			OnPlayerCollect(player, this);

		if (Chain)
		{
			gameObject.SetActive(false);
			Chain.OnCollected(player, this);
		}
		else
		{
			Pool.Despawn(gameObject);
		}
	}

	void FixedUpdate()
	{
		Player player = Player.Instance;
		if (player && (player.transform.position - transform.position).sqrMagnitude <= radius * radius)
			Collect(player);
	}
}
