/*
 * Purchase adds tokenCount tokens, coinsCount coins and one unit of every listed reward item, then
 * saves once. The translated description receives only the token count.
 */
using UnityEngine;

public class Item_Product_Nobility_gift : Item_NonConsumableProduct
{
	public string[] rewardItems;
	public int tokenCount = 1000;
	public int coinsCount = 10000;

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
