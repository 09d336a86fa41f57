/*
 * Counts mount changes reported by both the Mounted and Dismounted events. With playerCategory
 * set, only a change away from that category to a different one counts. With none set, every mount
 * or dismount counts.
 */
using System;

public class Challenge_Dismount : Challenge_Count
{
	[Serializable]
	public class DismountRequirements
	{
		public string playerCategory;
	}

	public DismountRequirements dismountRequirements;

	private void OnMounted(Player previousPlayer, Player mountedPlayer, Actor sourceActor, bool wasDamageDone)
	{
		CheckMountChange(previousPlayer, mountedPlayer);
	}

	private void OnDismount(Player previousPlayer, Player player)
	{
		CheckMountChange(previousPlayer, player);
	}

	private void CheckMountChange(Player previousPlayer, Player player)
	{
		// Example: with "skier", a change from skier to another category counts, but a change to
		// skier, or from skier to skier, does not.
		if (string.IsNullOrEmpty(dismountRequirements.playerCategory) || (previousPlayer.Category == dismountRequirements.playerCategory && player.Category != dismountRequirements.playerCategory))
		{
			IncrementCount(1);
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		Player.Mounted += OnMounted;
		Player.Dismounted += OnDismount;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		Player.Mounted -= OnMounted;
		Player.Dismounted -= OnDismount;
	}
}
