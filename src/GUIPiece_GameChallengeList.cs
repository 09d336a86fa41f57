using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The run's challenges: listed for listDuration when the piece shows, and afterwards, for
/// progressDuration, the one that last moved on, with its progress.
/// </summary>
public class GUIPiece_GameChallengeList : GUIPiece
{
	public GUITransition listTransition;
	public GUIElementList challengeList;
	public float listDuration = 4.0f;

	public GUITransition progressTransition;
	public GUIElement_HubChallenge progressChallenge;
	public UISprite progressSprite;
	public float progressDuration = 2.0f;

	private List<Challenge> m_challenges = new List<Challenge>();
	private List<float> m_completionRatios = new List<float>();
	private float m_progressHideTime;

	public bool IsShowingList
	{
		get { return listTransition.IsShowing; }
	}

	public bool IsShowingProgress
	{
		get { return progressTransition.IsShowing; }
	}

	protected override void OnShowing()
	{
		base.OnShowing();

		// the live challenges, which the mission makes under itself
		m_challenges = new List<Challenge>(Mission.Instance.GetComponentsInChildren<Challenge>());
		m_completionRatios = m_challenges.ConvertAll(c => c.CompletionRatio);

		challengeList.ClearElements();
		foreach (Challenge challenge in m_challenges)
		{
			challengeList.AddElement<GUIElement_HubChallenge>().Challenge = challenge;
		}
		challengeList.UpdateElementPositions();

		if (m_challenges.Count > 0)
		{
			listTransition.Show();
		}
		progressTransition.Hide();
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();

		if (TimeSinceShow >= listDuration)
		{
			listTransition.Hide();
		}

		for (int i = 0; i < m_challenges.Count; i++)
		{
			float completionRatio = m_challenges[i].CompletionRatio;
			// a completed challenge keeps the notice for progressDuration, unless another completes
			if (completionRatio > m_completionRatios[i] && (completionRatio >= 1f || !IsShowingProgress || progressSprite.fillAmount < 1f))
			{
				m_completionRatios[i] = completionRatio;
				progressChallenge.Challenge = m_challenges[i];
				progressSprite.fillAmount = completionRatio;
				progressTransition.Show();
				m_progressHideTime = Time.realtimeSinceStartup + progressDuration;
			}
		}

		if (Time.realtimeSinceStartup >= m_progressHideTime)
		{
			progressTransition.Hide();
		}
	}
}
