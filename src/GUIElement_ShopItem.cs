/*
 * Shop cell for one Item. Setting Item clears the equipped and selected flags and restyles the
 * cell. The IsEquipped and IsSelected setters refine that, and UpdateColourAndLayout picks the
 * theme, overlay and icon alpha with equipped first, then unlocked, then locked.
 */
using System;
using UnityEngine;

public class GUIElement_ShopItem : GUIElement_Base
{
	public Item Item
	{
		get
		{
			return m_item;
		}
		set
		{
			// Assign Item before the other setters, since UpdateColourAndLayout reads m_item
			// whenever the cell is not equipped.
			m_item = value;
			m_isEquipped = false;
			m_isSelected = false;
			button.IsSelected = false;

			iconSprite.spriteName = m_item.iconName;

			GUIUtils.SetTerm(nameLabel, m_item.displayName);
			UpdateColourAndLayout();
			// Icons whose names contain either pack suffix show the scale badge, with a translated
			// format string, in place of the new badge.
			if (m_item.iconName.Contains("_coin_pack_2") || m_item.iconName.Contains("_token_pack_2"))
			{
				scaleObject.SetActive(true);
				newObject.SetActive(false);
				m_scaleLabel.text = String.Format(GUIUtils.GetTermTranslation("VALDEDOR_SCALE"), 7);
			}
			else
			{
				scaleObject.SetActive(false);
				newObject.SetActive(m_item.IsNew);
			}
		}
	}

	public bool IsEquipped
	{
		get
		{
			return m_isEquipped;
		}
		set
		{
			m_isEquipped = value;

			// Unlocked non-consumable products are always considered equipped because unlocking them does not have an interim
			// unequipped, 'locked', state.
			if (m_item is Item_NonConsumableProduct && m_item.Unlocked)
			{
				m_isEquipped = true;
			}

			// Boosters can never be equipped because they never persist to the next mission
			if (m_item is Item_Booster)
			{
				m_isEquipped = false;
			}

			UpdateColourAndLayout();
		}
	}

	public bool IsSelected
	{
		get
		{
			return m_isSelected;
		}
		set
		{
			m_isSelected = value;
			UpdateColourAndLayout();
			button.IsSelected = value;
			// Selecting a new item clears its IsNew flag once and shrinks the new badge to zero
			// over 0.15 s before deactivating it.
			if (value && m_item.IsNew)
			{
				m_item.IsNew = false;
				Go.to(newObject.transform, 0.15f, new GoTweenConfig().scale(0f).setEaseType(GoEaseType.Linear).onComplete(delegate(AbstractGoTween t)
				{
					newObject.SetActive(false);
				}));
			}
		}
	}

	public UISprite iconSprite;
	public UILabel nameLabel;
	public GUIButton button;
	public GUIButtonTheme unlockedButtonTheme;
	public GUIButtonTheme equippedButtonTheme;
	public GUIButtonTheme lockedButtonTheme;
	public UIWidget lockedWidget;
	public UIWidget equippedWidget;
	public UIDragScrollView dragScrollView;
	public float lockedIconAlpha = 0.5f;

	public GameObject newObject;
	public GameObject scaleObject;
	public UILabel m_scaleLabel;

	private Item m_item;
	private bool m_isEquipped;
	private bool m_isSelected;

	public void UpdateAfterPurchase()
	{
		UpdateColourAndLayout();
	}

	/// <summary>
	/// Locked items show the lock overlay and dim the icon to lockedIconAlpha, 0.5 by default.
	/// </summary>
	private void UpdateColourAndLayout()
	{
		if (m_isEquipped)
		{
			button.Theme = equippedButtonTheme;
			lockedWidget.enabled = false;
			equippedWidget.enabled = true;
			iconSprite.alpha = 1.0f;
		}
		else if (m_item.Unlocked)
		{
			button.Theme = unlockedButtonTheme;
			lockedWidget.enabled = false;
			equippedWidget.enabled = false;
			iconSprite.alpha = 1.0f;
		}
		else
		{
			button.Theme = lockedButtonTheme;
			lockedWidget.enabled = true;
			equippedWidget.enabled = false;
			iconSprite.alpha = lockedIconAlpha;
		}
	}
}
