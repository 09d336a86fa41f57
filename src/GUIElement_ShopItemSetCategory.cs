/*
 * One titled group of shop item rows. Setup must run before AddItem, because it stores the
 * selection callback used by every row's click and clears old rows. FinishAddingItems lays the
 * rows out once all are added.
 */
using System;
using UnityEngine;

public class GUIElement_ShopItemSetCategory : GUIElement_Base
{
	public UILabel nameLabel;
	public UISprite nameBlobShadow;
	public int nameBlobShadowWidthBase = 40;
	public GUIElementList itemList;

	public override Vector2 SizeOffset
	{
		get
		{
			return new Vector2(0.0f, itemList.AccumulatedSizeOffset.y);
		}
	}

	public string CategoryDisplayName
	{
		get
		{
			return m_categoryDisplayName;
		}
	}

	public void Setup(string categoryDisplayName, Action<GUIElement_ShopItem> selectItemCallback)
	{
		m_categoryDisplayName = categoryDisplayName;

		GUIUtils.SetTerm(nameLabel, categoryDisplayName);
		// The shadow tracks the printed label width: a label 120 units wide with the default base
		// of 40 gets a 160-wide shadow.
		nameBlobShadow.width = (int)nameLabel.printedSize.x + nameBlobShadowWidthBase;

		m_selectItemCallback = selectItemCallback;

		itemList.ClearElements();
	}

	public void AddItem(Item item)
	{
		GUIElement_ShopItem itemElement = itemList.AddElement<GUIElement_ShopItem>();
		itemElement.Item = item;
		itemElement.button.Clicked += OnItemClicked;
		itemElement.IsEquipped = ItemManager.Instance.IsItemEquipped(item);
	}

	public void FinishAddingItems()
	{
		itemList.UpdateElementPositions();
	}

	private void OnItemClicked(GUIButton button)
	{
		// Finds which row owns the clicked button by searching the list.
		GUIElement_ShopItem itemElement = itemList.FindElement<GUIElement_ShopItem>(e => e.button == button);
		m_selectItemCallback(itemElement);
	}

	private string m_categoryDisplayName;
	private Action<GUIElement_ShopItem> m_selectItemCallback;
}
