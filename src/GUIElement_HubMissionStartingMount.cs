/*
 * Button for a mission's starting mount. Assigning MissionStartingMount sets the icon, and only a
 * finalised mount becomes a sticky toggle with the normal theme. IsSelected then shows either the
 * icon or a lock with the required star count.
 */
using UnityEngine;

public class GUIElement_HubMissionStartingMount : GUIElement_Base
{
	public UISprite 	iconSprite;
	public GameObject 	lockObject;
	public UILabel 		starCountLabel;
	public GUIButton 	button;
	public GUIButtonTheme normalButtonTheme;
	public GUIButtonTheme disabledButtonTheme;
	
	private MissionStartingMount m_missionStartingMount;
	
	//----------------------------------------------
	// Properties
	//----------------------------------------------
	
	public bool IsSelected
	{
		// This setter reads the mount, so MissionStartingMount must be assigned first.
		set 
		{ 
			button.IsSelected = value;
						
			// A selected or finalised mount shows its icon. Only an unselected, unfinalised mount
			// shows the lock and the stars it requires.
			if (value == true)
			{
				iconSprite.enabled = true;
				lockObject.SetActive(false);
			}
			else if (m_missionStartingMount.IsFinalised == true)
			{
				iconSprite.enabled = true;
				lockObject.SetActive(false);
			}
			else
			{
				iconSprite.enabled = false;
				lockObject.SetActive(true);
				starCountLabel.text = m_missionStartingMount.requiredStars.ToString();
			}
		}
	}
	
	//----------------------------------------------
	
	public MissionStartingMount	MissionStartingMount
	{
		get { return m_missionStartingMount; }
		set
		{
			m_missionStartingMount = value;
			iconSprite.spriteName = m_missionStartingMount.iconName;
			
			if (m_missionStartingMount.IsFinalised)
			{
				button.toggleMode = GUIButton.ToggleMode.StickyToggle;
				button.Theme = normalButtonTheme;
			}
			else
			{
				button.toggleMode = GUIButton.ToggleMode.None;
				button.Theme = disabledButtonTheme;
			}
		}
	}
}
