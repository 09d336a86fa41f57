using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A group of items, such as costumes or equipment, of which at most one is equipped. The
/// equipped item's name is kept in the save game under EquippedKey.
/// </summary>
public class ItemSet : MonoBehaviour
{
	public string displayName;
	// Empty for a set used on every platform
	public string platform;
	public bool canEquipItems;
	public int defaultIndex;
	public List<Item> items = new List<Item>();

	Item m_equippedItem;

	public Item EquippedItem { get { return m_equippedItem; } }
	public Item DefaultItem { get { return items[defaultIndex]; } }
	public string EquippedKey { get { return "equipped_" + name; } }

	/// <summary>
	/// Unknown names change nothing. On a change the new item's assets are loaded, the previous
	/// one's released and ItemEquipped raised; save is false for choices kept elsewhere, such as
	/// the avatar.
	/// </summary>
	public void EquipItem(string itemName, bool save)
	{
		Item item = items.Find(i => i.name == itemName);
		if (!item)
		{
			return;
		}

		if (save)
		{
			SaveGameManager.SetString(EquippedKey, item.name);
		}

		if (item == m_equippedItem)
		{
			return;
		}

		if (m_equippedItem)
		{
			m_equippedItem.UnloadAssets();
		}
		m_equippedItem = item;
		item.LoadAssets();

		if (ItemManager.ItemEquipped != null)
		{
			ItemManager.ItemEquipped(item);
		}
	}
}
