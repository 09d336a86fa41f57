/// <summary>
/// The single-player challenge attack panel: the current challenge with its progress and time
/// left, an attention marker while it is new, and the points it earned.
/// </summary>
public class GUIPiece_GameChallengeAttack : GUIPiece
{
	public GUITransition challengeTransition;
	public UISprite iconSprite;
	public UILabel descriptionLabel;
	public UISprite progressSprite;
	public UISprite timerSprite;

	public GUITransition attentionTransition;

	public GUITransition pointsTransition;
	public UILabel pointsLabel;

	private Challenge m_challenge;

	public void SetChallenge(Challenge challenge)
	{
		m_challenge = challenge;
		iconSprite.spriteName = challenge.iconName;
		descriptionLabel.text = challenge.Description;
		timerSprite.fillAmount = 1.0f;
		pointsTransition.Hide();
		challengeTransition.Show();
		attentionTransition.Show();
	}

	public void HideChallenge()
	{
		m_challenge = null;
		challengeTransition.Hide();
		attentionTransition.Hide();
		pointsTransition.Hide();
	}

	public void HideAttention()
	{
		attentionTransition.Hide();
	}

	// Ratio of the time left, 1 at the start
	public void UpdateTimer(float ratio)
	{
		timerSprite.fillAmount = ratio;
	}

	public void ShowChallengePoints(int points)
	{
		pointsLabel.text = "+" + points.ToString("N0");
		pointsTransition.Show();
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();

		// The mission destroys a finished challenge before hiding it
		if (m_challenge)
		{
			progressSprite.fillAmount = m_challenge.CompletionRatio;
		}
	}
}
