/*
 * Counts completed collectable chains that match the collectable category, the chain category and
 * the player category. Each requirement left empty matches anything, so a fully empty requirement
 * set counts every chain collected.
 */
using System;

public class Challenge_CollectChain : Challenge_Count
{
	[Serializable]
	public class CollectChainRequirements
	{
		public string collectableCategory;

		public string chainCategory;

		public string playerCategory;
	}

	public CollectChainRequirements collectChainRequirements;

	private void OnChainCollected(Player player, string collectableCategory, string chainCategory)
	{
		if ((string.IsNullOrEmpty(collectChainRequirements.collectableCategory) || collectableCategory == collectChainRequirements.collectableCategory) && (string.IsNullOrEmpty(collectChainRequirements.chainCategory) || chainCategory == collectChainRequirements.chainCategory) && Challenge.CheckPlayerCategory(player, collectChainRequirements.playerCategory))
		{
			IncrementCount(1);
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		CollectableChain.ChainCollected += OnChainCollected;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		CollectableChain.ChainCollected -= OnChainCollected;
	}
}
