using UnityEngine;

/// <summary>
/// Something that hurts the player: a player actor colliding with it takes damage, reported with
/// this hazard's category.
/// </summary>
public class Hazard : CollisionHandler
{
	public override void CollisionEnter(Actor actor, Actor.ContactInfo contactInfo)
	{
		base.CollisionEnter(actor, contactInfo);

		Player player = actor.GetComponent<Player>();
		if (player)
			HitPlayer(player);
	}

	protected virtual void HitPlayer(Player player)
	{
		player.TakeDamage(this);
	}
}
