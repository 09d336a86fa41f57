using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns the item sets, set in the scene or found among this object's children, and restores the
/// equipped items from the save game.
/// </summary>
public class ItemManager : Singleton<ItemManager>
{
	public static Action<Item> ItemEquipped;

	public List<ItemSet> itemSets = new List<ItemSet>();

	public bool IsLoaded { get; private set; }

	/// <summary>
	/// Items are initialised on the first load, and again when reinitItems is true, e.g. after the
	/// save game was replaced. Sets that equip items take the saved choice, else their default.
	/// </summary>
	public void Load(bool reinitItems)
	{
		if (itemSets.Count == 0)
		{
			itemSets.AddRange(GetComponentsInChildren<ItemSet>(true));
		}

		foreach (ItemSet set in itemSets)
		{
			if (!IsLoaded || reinitItems)
			{
				set.items.ForEach(i => i.Init());
			}

			if (set.canEquipItems)
			{
				Item item = set.items.Find(i => i.name == SaveGameManager.GetString(set.EquippedKey) && i.Unlocked);
				set.EquipItem(item ? item.name : set.DefaultItem.name, false);
			}
		}

		IsLoaded = true;
	}

	/// <summary>
	/// Gives the products' ids to the store so it can fetch their prices.
	/// </summary>
	public void LoadProductList()
	{
		List<string> productIds = new List<string>();
		foreach (ItemSet set in itemSets)
		{
			foreach (Item item in set.items)
			{
				Item_Product product = item as Item_Product;
				if (product && !productIds.Contains(product.productId))
				{
					productIds.Add(product.productId);
				}
			}
		}
		Singleton<StoreManager>.Instance.LoadProductList(productIds.ToArray());
	}

	/// <summary>
	/// A set made for the given platform wins over one shared by all platforms.
	/// </summary>
	public ItemSet GetItemSet(string setName, string platform)
	{
		ItemSet shared = null;
		foreach (ItemSet set in itemSets)
		{
			if (set.name != setName)
				continue;
			if (set.platform == platform)
				return set;
			if (string.IsNullOrEmpty(set.platform))
				shared = set;
		}
		return shared;
	}

	// The set holding the item, or null
	public ItemSet GetItemSet(Item item)
	{
		return itemSets.Find(s => s.items.Contains(item));
	}

	public Item GetItem(string setName, string itemName)
	{
		foreach (ItemSet set in itemSets)
		{
			if (set.name != setName)
				continue;
			Item item = set.items.Find(i => i.name == itemName);
			if (item)
				return item;
		}
		return null;
	}

	public Item_Product FindProduct(string productId)
	{
		foreach (ItemSet set in itemSets)
		{
			foreach (Item item in set.items)
			{
				Item_Product product = item as Item_Product;
				if (product && product.productId == productId)
					return product;
			}
		}
		return null;
	}

	public bool IsItemEquipped(Item item)
	{
		ItemSet set = GetItemSet(item);
		return set && set.EquippedItem == item;
	}

	/// <summary>
	/// Equips and saves the item in its set. With equipSets, the unlocked items of other sets that
	/// require this item are equipped too.
	/// </summary>
	public void EquipItem(Item item, bool equipSets)
	{
		GetItemSet(item).EquipItem(item.name, true);

		if (equipSets)
		{
			foreach (ItemSet set in itemSets)
			{
				if (!set.canEquipItems)
					continue;
				foreach (Item other in set.items)
				{
					if (other.requirements.item == item && other.Unlocked)
						set.EquipItem(other.name, true);
				}
			}
		}
	}

	// Marks the equipped items as used in a run.
	public void MarkEquippedItemsUsed()
	{
		foreach (ItemSet set in itemSets)
		{
			if (!set.EquippedItem)
				continue;
			SaveGameItem saveItem = SaveGameManager.GetItem(set.EquippedItem.name);
			if (!saveItem.HasBeenUsed)
			{
				saveItem.HasBeenUsed = true;
				SaveGameManager.AddExternalModification();
			}
		}
	}
}
