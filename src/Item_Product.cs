/*
 * Base class for store items tied to a productId. It counts as unlocked once the save data holds
 * at least one of the item.
 */
using UnityEngine;

public abstract class Item_Product : Item
{
    public override bool Unlocked
    {
        get
        {
            return SaveGameManager.GetItem(name).Count > 0;
        }
    }

	public string productId;

	public abstract bool Purchasable { get; }
	public abstract void OnPurchase();
}
