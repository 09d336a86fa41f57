/*
 * Adds tokenCount tokens on each purchase and saves. The count is shown in the translated
 * description.
 */
using UnityEngine;

public class Item_TokenPack : Item_ConsumableProduct
{
	public int tokenCount = 10;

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
		SaveGameManager.Save();
	}
}
