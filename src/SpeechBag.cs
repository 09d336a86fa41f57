using UnityEngine;

/// <summary>
/// Lines the commentator may say, after a delay, one at a time; a line not yet said or still on
/// screen can be cancelled. The host of a versus game picks lines to send to every player.
/// </summary>
[System.Serializable]
public class SpeechBag
{
	public CommentMessage[] lines = new CommentMessage[0];
	// Delay before the line when Speak is given none.
	public FloatRange delay = new FloatRange(0f, 0f);

	private CommentMessage m_line;

	public bool IsSpeaking
	{
		get { return m_line != null && CommentManager.Instance.IsQueuedOrShowing(m_line); }
	}

	public void Speak()
	{
		Speak(delay.GetRandomValue());
	}

	/// <summary>
	/// Replaces any line of this bag still waiting.
	/// </summary>
	public void Speak(float delaySeconds)
	{
		CancelSpeak();
		if (lines.Length > 0)
		{
			m_line = lines[Random.Range(0, lines.Length)];
			CommentManager.Instance.ShowMessage(m_line, delaySeconds);
		}
	}

	public void CancelSpeak()
	{
		if (m_line != null)
		{
			CommentManager.Instance.CancelMessage(m_line);
			m_line = null;
		}
	}

	public string ServerGetSpeechLine()
	{
		return lines[Random.Range(0, lines.Length)].term;
	}
}
