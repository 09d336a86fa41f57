/*
 * Counts each bypassed mount where both the player category and the interaction category match. An
 * empty requirement matches any value.
 */
using System;

public class Challenge_BypassMount : Challenge_Count
{
	[Serializable]
	public class BypassMountRequirements
	{
		public string playerCategory;

		public string mountCategory;
	}

	public BypassMountRequirements bypassMountRequirements;

	private void OnPlayerBypassedMount(Player player, InteractionTrigger interaction)
	{
		if (Challenge.CheckPlayerCategory(player, bypassMountRequirements.playerCategory) && (string.IsNullOrEmpty(bypassMountRequirements.mountCategory) || bypassMountRequirements.mountCategory == interaction.category))
		{
			IncrementCount(1);
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		Player.BypassedMount += OnPlayerBypassedMount;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		Player.BypassedMount -= OnPlayerBypassedMount;
	}
}
