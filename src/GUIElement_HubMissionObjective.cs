using UnityEngine;

public class GUIElement_HubMissionObjective : GUIElement_Base
{
	public UISprite 	iconSprite;
	public UILabel 		descriptionLabel;
	public GUILabelTheme descriptionNormalTheme;
	public GUILabelTheme descriptionCompleteTheme;
	public UISprite 	giftSprite;
	public UISprite 	rewardSprite;
	public GameObject 	tickObject;
	
	//----------------------------------------------
	// Methods
	//----------------------------------------------
	
	public void	Setup(IObjective objective)
	{
		iconSprite.spriteName = objective.IconName;
		GUIUtils.SetTerm(descriptionLabel, objective.Description);
		descriptionLabel.ApplyTheme(objective.IsComplete ? descriptionCompleteTheme : descriptionNormalTheme);
		// The tick is cleared first so a reused element does not keep a tick from an earlier
		// objective.
		tickObject.SetActive(false);
		
		// The reward icon replaces the gift only for a completed objective that has a reward;
		// otherwise the gift is shown and the reward icon is hidden.
		if (objective.Reward != null && objective.IsComplete == true)
		{
			rewardSprite.spriteName = objective.Reward.iconName;			
			rewardSprite.enabled = true;
			giftSprite.enabled = false;
			tickObject.SetActive(true);
		}
		else
		{
			rewardSprite.enabled = false;
			giftSprite.enabled = true;
		}
	}
}
