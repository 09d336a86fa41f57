/*
 * Selectable avatar button. Setup shows the avatar icon, and disables and tints the button unless
 * the avatar's requirement item is unlocked.
 */
using UnityEngine;

public class GUIElement_HubPlayerAvatar : GUIElement_Base
{
	public GUIButton 	button;
	public UISprite 	sprite;
	public Color 		disabledSpriteColour;
	
	private Item 		m_avatar;
	
	//----------------------------------------------
	// Properties
	//----------------------------------------------
	
	public Item	Avatar
	{
		get { return m_avatar; }
	}
	
	public bool	IsSelected
	{
		get { return button.IsSelected; }
		set { button.IsSelected = value; }
	}
	
	//----------------------------------------------
	// Methods
	//----------------------------------------------
	
	public void	Setup(Item avatar)
	{
		m_avatar = avatar;
		sprite.spriteName = avatar.iconName;
		
		// Lock state comes from the avatar's requirement item, not the avatar itself, so
		// requirements.item must exist.
		if (m_avatar.requirements.item.Unlocked == true)
		{
			sprite.color = Color.white;
			button.IsDisabled = false;
		}
		else
		{
			sprite.color = disabledSpriteColour;
			button.IsDisabled = true;
		}
	}
}
