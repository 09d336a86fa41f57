/*
 * Floating label for a mission that follows a world-space transform. Setup stores the mission,
 * target and camera, fills the icon and name, and starts the show transition. Each LateUpdate then
 * reprojects the target into the parent's UI space.
 */
using UnityEngine;

public class GUIElement_HubMainMissionOverlay : GUIElement_Base
{
	public GUITransition transition;
	public UISprite 	iconSprite;
	public UILabel 		nameLabel;
	public GUIButton 	button;
	
	private Mission		m_mission;
	private Transform 	m_target;
	private Camera		m_camera;
	
	//----------------------------------------------
	// Properties
	//----------------------------------------------
	
	public Mission	Mission { get { return m_mission; } }
	
	//----------------------------------------------
	// Methods
	//----------------------------------------------
	
	public void	Setup(Mission mission, Transform target, Camera camera)
	{
		m_mission = mission;
		m_target = target;
		m_camera = camera;
		iconSprite.spriteName = m_mission.iconName;
		GUIUtils.SetTerm(nameLabel, m_mission.displayName);
		transition.Show();
	}
	
	//----------------------------------------------
	
	void	LateUpdate()
	{
		// Convert WorldSpace Position To UI Position.
		if (m_target)
		{
			// LateUpdate runs after every Update, so the target's movement this frame is already
			// applied. With no target, the overlay stays where it is.
			transform.localPosition = GUIUtils.WorldToLocalPosition(m_camera, m_target.position, transform.parent);
		}
	}
}
