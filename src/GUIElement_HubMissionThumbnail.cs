/*
 * Thumbnail button for a mission in one of three modes: a main location with stars, an online
 * event with its best medal, or a multiplayer mission with a category sprite. Each Setup method
 * sets the button background sprite, the icon and the new badge, and activates only that mode's
 * indicator. IsUnlocked and IsSelected restyle the button apart from setup. MarkViewed clears the
 * new flag on both the widget and the mission.
 */
using UnityEngine;

public class GUIElement_HubMissionThumbnail : GUIElement_Base
{
	//------------------------------------------

    [Header("Common")]
	public GUIButton 		button;
	public Color 			lockedButtonSpriteColour;
	public Color 			lockedIconSpriteColour;
	public UISprite 		iconSprite;
	public GameObject 		newObject;	
	public GameObject 		selectedObject;
	public PrefabReference	starRef;
	public UISprite			medalSprite;
	public Color			unachievedMedalColour;
	public UISprite			categorySprite;
	
	[Header("Main Mission")]
	public string			mainMissionButtonSpriteName = "gui_button_mission_main";
	
	[Header("Event Mission")]
    public string			eventMissionButtonSpriteName = "gui_button_mission_event";
	
	[Header("Multiplayer Mission")]
    public string			multiplayerMissionButtonSpriteName = "gui_button_mission_multiplayer";

	/// <summary>
	/// Scale applied while selected; deselecting resets the scale to one.
	/// </summary>
	public Vector3 			selectedScale = new Vector3(1.1f, 1.1f, 1.1f);
	
	/// <summary>
	/// Assigned only by SetupEvent; SetupLocation and SetupMultiplayer do not clear it.
	/// </summary>
	private OnlineEvent		m_onlineEvent;
	private Mission			m_mission;
	
	private bool			m_isUnlocked;
	private bool			m_isSelected;
	
	//----------------------------------------------
	// Properties
	//----------------------------------------------
	
	public int	SortIndex { get; set; } // Sorting Order ArrayIndex.
	
    public OnlineEvent	OnlineEvent
	{
		get { return m_onlineEvent; }
	}
	
    public Mission		Mission
	{
		get { return m_mission; }
	}
	
	//----------------------------------------------
	
	public void		SetupLocation(Mission mission)
	{
		m_mission = mission;
		button.sprite.spriteName = mainMissionButtonSpriteName;
		iconSprite.spriteName = m_mission.iconName;
		newObject.SetActive(m_mission.IsNew == true);
		
		// Stars.
		int count = m_mission.MaxStars;
		int current = m_mission.CurrentStars;
		starRef.GetInstance<GUIElement_CommonStar>().Setup(current, count);
		
		starRef.gameObject.SetActive(true);
		medalSprite.gameObject.SetActive(false);
		categorySprite.gameObject.SetActive(false);
	}
	
	//----------------------------------------------
	
	public void		SetupEvent(OnlineEvent onlineEvent)
	{
		m_onlineEvent = onlineEvent;
		m_mission = onlineEvent.Mission;
		button.sprite.spriteName = eventMissionButtonSpriteName;
		iconSprite.spriteName = m_mission.iconName;
		// An event mission shows the new badge only while its event is open.
		newObject.SetActive(m_onlineEvent.IsOpen == true && m_mission.IsNew == true);
		MissionMedal achievedMedal = m_mission.GetBestAchievedMedal();
		
		// With no achieved medal, the sprite keeps whatever sprite name it already had, tinted
		// with the unachieved colour.
		if (achievedMedal != null)
		{
			medalSprite.spriteName = achievedMedal.iconName;
			medalSprite.color = Color.white;
		}
		else
		{
			medalSprite.color = unachievedMedalColour;
		}
		
		starRef.gameObject.SetActive(false);
		medalSprite.gameObject.SetActive(true);
		categorySprite.gameObject.SetActive(false);
	}
	
	//----------------------------------------------
	
	public void		SetupMultiplayer(Mission mission)
	{
		m_mission = mission;
		button.sprite.spriteName = multiplayerMissionButtonSpriteName;
		iconSprite.spriteName = m_mission.iconName;
		newObject.SetActive(m_mission.IsNew == true);
		starRef.gameObject.SetActive(false);
		medalSprite.gameObject.SetActive(false);
		categorySprite.gameObject.SetActive(true);
	}

	//----------------------------------------------
	
	public bool	IsUnlocked
	{
		get { return m_isUnlocked; }
		set 
		{ 
			m_isUnlocked = value;
			
			// Unlocked restores white tints. Locked applies the configured locked colours to both
			// the button background and the icon.
			if (value == true)
			{
				button.sprite.color = Color.white;
				iconSprite.color = Color.white;
			}
			else
			{
				button.sprite.color = lockedButtonSpriteColour;
				iconSprite.color = lockedIconSpriteColour;
			}
		}
	}

	//----------------------------------------------

	public bool	IsSelected
	{
		get { return m_isSelected; }
		set
		{
			m_isSelected = value;
			// Selection drives the button state, the selection marker and the enlarged scale
			// together.
			button.IsSelected = value;
			selectedObject.SetActive(value);
			transform.localScale = (value == true ? selectedScale : Vector3.one);
		}
	}
	
	//----------------------------------------------
	
	public void	MarkViewed()
	{
		newObject.SetActive(false);
		// The flag is cleared on the mission itself, so later setups for the same mission no
		// longer show the new badge.
		m_mission.IsNew = false;
	}
}
