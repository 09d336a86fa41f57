using UnityEngine;

/// <summary>
/// The in-game tutorial, in steps kept in the save game. Rotate shows the jump message and moves
/// on once the player is airborne; Rotating counts the player's turning in Total_Rotate while the
/// game screen holds the hint up; RotateDone ends it.
/// </summary>
public class Yodo1TutorialManager : Singleton<Yodo1TutorialManager>
{
	public enum Yodo1TutorialStep
	{
		Yodo1TutorialStep_none,
		Yodo1TutorialStep_Rotate,
		Yodo1TutorialStep_Rotating,
		Yodo1TutorialStep_RotateDone
	}

	public const string TimeScaleKey = "yodo1_tutorial";

	public static Yodo1TutorialStep Step;
	// Degrees the player has turned during the Rotating step.
	public static float Total_Rotate;

	public UILabel messageLabel;
	// Height above ground at which the player counts as airborne.
	public float airborneHeight = 5;

	private bool m_isShowing;
	private float m_hideTime;
	private float m_lastAngle;

	public bool ifShowYodo1Tutorial()
	{
		return Step < Yodo1TutorialStep.Yodo1TutorialStep_RotateDone;
	}

	public void NextStep()
	{
		if (!ifShowYodo1Tutorial())
			return;

		Step++;
		if (Step == Yodo1TutorialStep.Yodo1TutorialStep_Rotating)
		{
			Total_Rotate = 0;
			m_lastAngle = Player.Instance.transform.eulerAngles.z;
		}
		else
		{
			RelaseAndHideTutorialMessage();
		}
	}

	/// <summary>
	/// Shows the hint hand, with the term's text when one is given, for duration real seconds;
	/// pause holds the game still until the message is released.
	/// </summary>
	public void ShowTutorialMessage(string term, float duration, bool pause)
	{
		messageLabel.gameObject.SetActive(!string.IsNullOrEmpty(term));
		if (!string.IsNullOrEmpty(term))
			GUIUtils.SetTerm(messageLabel, term);

		GUIPiece.Get<GUIPiece_Yodo1TutorialHand>().Show();
		if (pause)
			TimeScaleManager.SetTimeScale(TimeScaleKey, 0);

		m_isShowing = true;
		m_hideTime = Time.realtimeSinceStartup + duration;
	}

	public void RelaseAndHideTutorialMessage()
	{
		TimeScaleManager.SetTimeScale(TimeScaleKey, 1);
		if (!m_isShowing)
			return;

		messageLabel.gameObject.SetActive(false);
		GUIPiece.Get<GUIPiece_Yodo1TutorialHand>().Hide();
		m_isShowing = false;
	}

	protected override void Awake()
	{
		base.Awake();
		// A run that stops takes the hint, and the pause it holds, with it.
		Mission.Stopped += RelaseAndHideTutorialMessage;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Mission.Stopped -= RelaseAndHideTutorialMessage;
	}

	void Update()
	{
		if (m_isShowing && Time.realtimeSinceStartup >= m_hideTime)
			RelaseAndHideTutorialMessage();

		if (!Player.Instance)
			return;

		if (Step == Yodo1TutorialStep.Yodo1TutorialStep_Rotate && Player.Instance.Actor.HeightAboveGround > airborneHeight)
		{
			NextStep();
		}
		else if (Step == Yodo1TutorialStep.Yodo1TutorialStep_Rotating)
		{
			float angle = Player.Instance.transform.eulerAngles.z;
			Total_Rotate += Mathf.Abs(Mathf.DeltaAngle(m_lastAngle, angle));
			m_lastAngle = angle;
		}
	}
}
