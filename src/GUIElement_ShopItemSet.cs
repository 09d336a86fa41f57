/*
 * Builds a shop page from an ItemSet. Items that are not hidden are grouped into categories by
 * category display name, using the set's name when the item has none, and each category is created
 * the first time one of its items appears. After all items are added, each category lays out its
 * rows and then the outer list lays out the categories.
 */
using System;
using UnityEngine;

public class GUIElement_ShopItemSet : GUIElement_Base
{
	public GUIElementList categoryList;

	public override Vector2 SizeOffset
	{
		get
		{
			return categoryList.AccumulatedSizeOffset;
		}
	}

	public void Setup(ItemSet itemSet, Action<GUIElement_ShopItem> selectItemCallback)
	{
		categoryList.ClearElements();

		foreach (Item item in itemSet.items)
		{
			if (item.hidden)
			{
				continue;
			}

			string categoryDisplayName = string.IsNullOrEmpty(item.categoryDisplayName) ?
				itemSet.displayName : item.categoryDisplayName;

			GUIElement_ShopItemSetCategory category = categoryList.FindElement<GUIElement_ShopItemSetCategory>(e => e.CategoryDisplayName == categoryDisplayName);
			if (!category)
			{
				category = categoryList.AddElement<GUIElement_ShopItemSetCategory>();
				category.Setup(categoryDisplayName, selectItemCallback);
			}

			category.AddItem(item);
		}

		for (int i = 0; i < categoryList.ElementCount; i++)
		{
			GUIElement_ShopItemSetCategory category = categoryList.GetElementAt<GUIElement_ShopItemSetCategory>(i);
			category.FinishAddingItems();
		}

		categoryList.UpdateElementPositions();
	}

	/// <summary>
	/// Searches every category's item list in order and returns the first row holding the item, or
	/// null if none does.
	/// </summary>
	public GUIElement_ShopItem FindItemElement(Item item)
	{
		for (int i = 0; i < categoryList.ElementCount; i++)
		{
			GUIElement_ShopItemSetCategory category = categoryList.GetElementAt<GUIElement_ShopItemSetCategory>(i);
			GUIElement_ShopItem itemElement = category.itemList.FindElement<GUIElement_ShopItem>(e => e.Item == item);
			if (itemElement)
			{
				return itemElement;
			}
		}

		return null;
	}
}
