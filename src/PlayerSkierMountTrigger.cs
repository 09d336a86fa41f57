using UnityEngine;

/// <summary>
/// Puts a player that rides into it on mountPrefab, a mount of mountCategory; a player already on
/// that kind of mount rides on.
/// </summary>
public class PlayerSkierMountTrigger : PlayerTrigger
{
	public string mountCategory;
	public Player mountPrefab;

	protected override void OnPlayerTrigger(Player player)
	{
		if (player.Category != mountCategory)
			player.Mount(mountPrefab, player.transform.position, player.transform.rotation, false, Vector3.zero, null, true);
	}
}
