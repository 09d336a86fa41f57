using UnityEngine;

/// <summary>
/// A speech bubble over a player in a versus game: shows a translated line for showDuration
/// seconds of real time, then hides.
/// </summary>
public class GUISpeechBubble : MonoBehaviour
{
	public GUITransition transition;
	public UILabel speechLabel;
	public float showDuration = 3.0f;

	private float m_hideTime;

	/// <summary>
	/// speechParameter fills the line's {0}, such as the name of a poked player.
	/// </summary>
	public void ShowSpeech(string speechText, string speechParameter)
	{
		GUIUtils.SetTerm(speechLabel, speechText, speechParameter);
		transition.Show();
		m_hideTime = Time.realtimeSinceStartup + showDuration;
	}

	public void HideSpeech(bool animate)
	{
		transition.SetVisible(false, animate);
	}

	private void Update()
	{
		if (transition.IsShowing && Time.realtimeSinceStartup >= m_hideTime)
		{
			transition.Hide();
		}
	}
}
