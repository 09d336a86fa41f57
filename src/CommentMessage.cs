using UnityEngine;

/// <summary>
/// One line of the commentator: the text term, an optional voice sound and how long it stays up.
/// Loaded mission comments come after their delay, on every run or only on the given run.
/// </summary>
[System.Serializable]
public class CommentMessage
{
	public string term;
	public Sound sound;
	public float duration = 3f;
	public float delay;
	// Run number (0 for the first) a loaded comment belongs to; -1 for every run.
	public int run = -1;
}
