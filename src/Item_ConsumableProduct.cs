/*
 * A product that always counts as unlocked and can always be bought again.
 */
using UnityEngine;

public abstract class Item_ConsumableProduct : Item_Product
{
	public override bool Unlocked
	{
		get
		{
			return true;
		}
	}

	public override bool Purchasable
	{
		get
		{
			return true;
		}
	}
}
