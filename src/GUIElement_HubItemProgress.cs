/*
 * Shows an item or mission as a themed button with icon, name and stars. Assigning Item works out
 * whether it is equipped, then picks equipped, normal or locked styling.
 */
using UnityEngine;

public class GUIElement_HubItemProgress : GUIElement_Base
{
	public GUIButton 			button;
	public GUIButtonTheme 		normalButtonTheme;
	public GUIButtonTheme 		lockedButtonTheme;
	public GUIButtonTheme 		equippedButtonTheme;
	public UISprite 			iconSprite;
	public UILabel 				nameLabel;
	public PrefabReference    	starRef;
	public UIWidget 			equipppedWidget;
	public UIWidget 			lockedWidget;
	
	private Item 				m_item;
	
	//----------------------------------------------
	// Properties
	//----------------------------------------------
	
	public Item	Item
	{
		get { return m_item; }
		set 
		{ 
			m_item = value;
			
			// Assigning null stores it but leaves the previous visuals untouched.
			if (m_item != null)
			{
				// Is Equipped.
				bool isEquipped = false;
				
				// A mission counts as equipped when it is the current main mission; any other item
				// asks ItemManager.
				if (m_item is Mission)
				{
					isEquipped = (MissionManager.Instance.CurrentMainMission == m_item);
				}
				else
				{
					isEquipped = ItemManager.Instance.IsItemEquipped(m_item);
				}
				
				// Common.
				iconSprite.spriteName = m_item.iconName;
				GUIUtils.SetTerm(nameLabel, m_item.displayName);
				starRef.GetInstance<GUIElement_CommonStar>().Setup(m_item);
				
				// Appearance.
				equipppedWidget.enabled = isEquipped;
				
				// Equipped takes priority over unlock state, so an equipped item never shows the
				// lock widget, even if it is not unlocked.
				if (isEquipped == true)
				{
					button.Theme = equippedButtonTheme;			
					lockedWidget.enabled = false;
				}
				else if (m_item.Unlocked == true)
				{
					button.Theme = normalButtonTheme;
					lockedWidget.enabled = false;	
				}
				else
				{
					button.Theme = lockedButtonTheme;
					lockedWidget.enabled = true;
				}
			}
		}
	}
}
