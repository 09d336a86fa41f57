/*
 * Fills one objective row from an IObjective. Setup picks a layout by the objective's runtime
 * type: medal objectives and starting-mount objectives each use their own container, and anything
 * else uses the plain description label. Completion swaps the label theme in every layout. It then
 * shows either a reward star, when the objective awards stars, or the reward icon, when it awards
 * none but has a reward.
 */
using UnityEngine;

public class GUIElement_RankUpObjective : GUIElement_Base
{
	public IObjective Objective
	{
		get
		{
			return m_objective;
		}
	}

	public UIWidget background;
	public UISprite icon;
	public UILabel descriptionLabel;
	public GUILabelTheme descriptionNormalTheme;
	public GUILabelTheme descriptionCompleteTheme;
	public UIWidget fadeWidget;

	[Header("Medal objective")]
	public string medalMissionNameTerm = "ON_MISSION_NAME";
	public GameObject medalObjectiveContainer;
	public UISprite medalIcon;
	public UILabel medalNameLabel;
	public UILabel medalMissionNameLabel;

	[Header("Star count objective")]
	public string starCountMissionTerm = "ON_MISSION_NAME";
	public GameObject starCountObjectiveContainer;
	public UILabel starCountLabel;
	public UILabel starCountMissionLabel;

	[Header("Reward star")]
	public GameObject starContainer;
	public UISprite starSprite;
	public UISprite starGlowSprite;
	public UISprite starBackgroundSprite;

	[Header("Reward")]
	public GameObject rewardContainer;
	public UIWidget rewardIconSprite;
	public UISprite rewardIconBackgroundSprite;

	private IObjective m_objective;

	public void Setup(IObjective objective)
	{
		m_objective = objective;

		// An empty icon name keeps whatever sprite the icon already has.
		if (!string.IsNullOrEmpty(m_objective.IconName))
		{
			icon.spriteName = m_objective.IconName;
		}

		if (m_objective is MissionMedal)
		{
			medalObjectiveContainer.SetActive(true);
			starCountObjectiveContainer.SetActive(false);
			descriptionLabel.enabled = false;

			MissionMedal medalObjective = m_objective as MissionMedal;

			// For medals the main icon shows the medal's mission, while the small medal icon shows
			// the objective's own icon.
			icon.spriteName = medalObjective.mission.iconName;
			medalIcon.spriteName = m_objective.IconName;
			GUIUtils.SetTerm(medalNameLabel, medalObjective.Description);
			medalNameLabel.ApplyTheme(objective.IsComplete ? descriptionCompleteTheme : descriptionNormalTheme);

			// The mission name line is hidden when the medal belongs to the loaded mission;
			// otherwise the translated mission name is passed as the term's format argument.
			if (Mission.Instance.name == medalObjective.mission.name)
			{
				medalMissionNameLabel.enabled = false;
			}
			else
			{
				medalMissionNameLabel.enabled = true;
				GUIUtils.SetTerm(medalMissionNameLabel, medalMissionNameTerm, new object[] { GUIUtils.GetTermTranslation(medalObjective.mission.displayName) });
			}
		}
		else if (m_objective is MissionStartingMount)
		{
			starCountObjectiveContainer.SetActive(true);
			medalObjectiveContainer.SetActive(false);
			descriptionLabel.enabled = false;

			MissionStartingMount starCountObjective = m_objective as MissionStartingMount;

			starCountLabel.text = starCountObjective.requiredStars.ToString();
			GUIUtils.SetTerm(starCountMissionLabel, starCountMissionTerm, new object[] { GUIUtils.GetTermTranslation(starCountObjective.mission.displayName) });
			starCountMissionLabel.ApplyTheme(objective.IsComplete ? descriptionCompleteTheme : descriptionNormalTheme);
		}
		else
		{
			medalObjectiveContainer.SetActive(false);
			starCountObjectiveContainer.SetActive(false);
			descriptionLabel.text = m_objective.Description;
			descriptionLabel.enabled = true;
			descriptionLabel.ApplyTheme(objective.IsComplete ? descriptionCompleteTheme : descriptionNormalTheme);
		}

		// With zero reward stars the star is hidden and the reward icon is used instead; the icon
		// is only drawn once the objective is complete.
		if (m_objective.RewardStars == 0)
		{
			starContainer.SetActive(false);

			if (m_objective.Reward)
			{
				rewardContainer.SetActive(true);
				// Re-parents the reward widget under the container and resets its local transform,
				// so it sits at the container's origin wherever it was before.
				rewardIconSprite.transform.parent = rewardContainer.transform;
				rewardIconSprite.transform.localPosition = Vector3.zero;
				rewardIconSprite.transform.localRotation = Quaternion.identity;
				rewardIconSprite.transform.localScale = Vector3.one;
				rewardIconSprite.enabled = m_objective.IsComplete;
			}
			else
			{
				rewardContainer.SetActive(false);
			}
		}
		else
		{
			rewardContainer.SetActive(false);

			// The star appears only for completed objectives, re-parented and reset like the
			// reward icon; incomplete ones hide the whole star container.
			if (m_objective.IsComplete)
			{
				starSprite.gameObject.SetActive(true);
				starSprite.transform.parent = starContainer.transform;
				starSprite.transform.localPosition = Vector3.zero;
				starSprite.transform.localRotation = Quaternion.identity;
				starSprite.transform.localScale = Vector3.one;
				starSprite.enabled = true;
				starContainer.SetActive(true);
			}
			else
			{
				starContainer.SetActive(false);
			}
		}
	}
}
