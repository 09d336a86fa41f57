/*
 * Adds coinCount coins on each purchase and saves. The description fills the translated term with
 * the count, using group separators.
 */
using UnityEngine;

public class Item_CoinPack : Item_ConsumableProduct
{
	public int coinCount = 8000;

	public override string Description
	{
		get
		{
			return GUIUtils.GetTermTranslation(description, coinCount.ToString("N0"));
		}
	}

	public override void OnPurchase()
	{
		SaveGameManager.AddCoins(coinCount, string.Empty);
		SaveGameManager.Save();
	}
}
