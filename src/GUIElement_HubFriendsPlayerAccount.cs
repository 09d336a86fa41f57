/*
 * Shows the icon of one linked online account. Setting Account updates the sprite at once, so the
 * account must not be null.
 */
using UnityEngine;

public class GUIElement_HubFriendsPlayerAccount : GUIElement_Base
{
	public UISprite 	sprite;
	
	private OnlineAccount	m_account;
	
	//----------------------------------------------
	// Properties
	//----------------------------------------------
	
	public OnlineAccount	Account
	{
		get { return m_account; }
		set { m_account = value; sprite.spriteName = m_account.iconName; }
	}
}
