using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Run notifications: the next score to beat (a friend's, the personal best or a medal), taken in
/// turn as the score passes each, and a warning while the threat is close behind the player.
/// </summary>
public class GUIPiece_GameNotification : GUIPiece
{
	public GUITransition targetScoreTransition;
	public UISprite targetScoreIconSprite;
	public UILabel targetScoreNameLabel;
	public UILabel targetScoreLabel;

	public GUITransition threatVisibleTransition;
	// Distance behind the player within which the threat is warned of
	public float threatWarningDistance = 30.0f;

	private List<TargetScore> m_targetScores = new List<TargetScore>();
	private int m_score;

	public bool IsShowingTargetScore
	{
		get { return targetScoreTransition.IsShowing; }
	}

	public void ShowForGame()
	{
		Show();
		UpdateTargetScore();
	}

	/// <summary>
	/// Takes the targets nearest first.
	/// </summary>
	public void SetTargetScores(List<TargetScore> targetScores)
	{
		m_targetScores = new List<TargetScore>(targetScores);
		UpdateTargetScore();
	}

	public void ClearTargetScores()
	{
		m_targetScores.Clear();
		m_score = 0;
		UpdateTargetScore();
	}

	public void SetScore(int score)
	{
		m_score = score;
		UpdateTargetScore();
	}

	// Drops the targets the score has passed and shows the next one, if any
	private void UpdateTargetScore()
	{
		m_targetScores.RemoveAll(t => m_score > t.Score);
		if (m_targetScores.Count == 0)
		{
			targetScoreTransition.Hide();
			return;
		}
		TargetScore target = m_targetScores[0];
		targetScoreIconSprite.spriteName = target.IconName;
		targetScoreNameLabel.text = target.DisplayName;
		targetScoreLabel.text = target.Score.ToString("N0");
		targetScoreTransition.Show();
	}

	protected override void OnHiding()
	{
		base.OnHiding();
		threatVisibleTransition.Hide();
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();

		bool isThreatClose = Player.Instance && Threat.Instance && Player.Instance.transform.position.x - Threat.Instance.transform.position.x < threatWarningDistance;
		threatVisibleTransition.SetVisible(isThreatClose);
	}
}
