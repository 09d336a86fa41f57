/*
 * A gift product whose purchase adds tokens and coins, grants one of each named reward item, and
 * then saves once. The description shows only the token count.
 */
using UnityEngine;

public class Item_Product_Daily_gift : Item_NonConsumableProduct
{
	public string[] rewardItems;
	public int tokenCount = 10;
	public int coinsCount = 500;

	public override string Description
	{
		get
		{
			return GUIUtils.GetTermTranslation(description, tokenCount.ToString("N0"));
		}
	}

	public override void OnPurchase()
	{
		SaveGameManager.AddTokens(tokenCount, string.Empty);
		SaveGameManager.AddCoins(coinsCount, string.Empty);

		foreach (string itemName in this.rewardItems)
		{
			SaveGameManager.AddRewardItem(itemName, 1, string.Empty);
		}

		SaveGameManager.Save();
	}
}
