/*
 * Purchasable only while not owned. A purchase records one unit in the save data and saves.
 */
using UnityEngine;

public abstract class Item_NonConsumableProduct : Item_Product
{
	public override bool Unlocked
	{
		get
		{
			return base.Unlocked;
		}
	}

	public override bool Purchasable
	{
		get
		{
			return !Unlocked;
		}
	}

	public override void OnPurchase()
	{
		SaveGameManager.BuyItem(0, name, 1, string.Empty);
		SaveGameManager.Save();
	}
}
