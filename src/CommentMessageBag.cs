using UnityEngine;

/// <summary>
/// Comments for one occasion; Speak has the commentator say one of them at random.
/// </summary>
[System.Serializable]
public class CommentMessageBag
{
	public CommentMessage[] messages = new CommentMessage[0];

	public void Speak()
	{
		if (messages.Length > 0)
		{
			CommentManager.Instance.ShowMessage(messages[Random.Range(0, messages.Length)], 0f);
		}
	}
}
