/*
 * On purchase, credits tokenCount tokens and coinsCount coins and adds one of each listed reward
 * item before a single save. Only the token count appears in the description.
 */
using UnityEngine;

public class Item_Product_Fresh_gift : Item_NonConsumableProduct
{
	public string[] rewardItems;
	public int tokenCount = 30;
	public int coinsCount = 1000;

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
