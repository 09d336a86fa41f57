/*
 * Shows one challenge's icon and description, refreshed whenever the Challenge property is
 * assigned.
 */
using UnityEngine;

public class GUIElement_HubChallenge : GUIElement_Base
{
	public UISprite 	iconSprite;
	public UILabel 		descriptionLabel;
	
	private Challenge	m_challenge;

	//----------------------------------------------
	// Properties
	//----------------------------------------------
	
	public Challenge	Challenge
	{
		get { return m_challenge; }
		// A challenge that tests false is still stored, but the widgets keep their old icon and
		// text.
		set { m_challenge = value; if(m_challenge)
		{
			iconSprite.spriteName = m_challenge.iconName;
			descriptionLabel.text = m_challenge.Description;
		}}
	}
}
