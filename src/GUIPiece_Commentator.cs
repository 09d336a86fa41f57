using UnityEngine;

/// <summary>
/// The commentator: says the CommentManager's lines where the current screen wants them.
/// </summary>
public class GUIPiece_Commentator : GUIPiece
{
	public UILabel speechLabel;

	public void Say(string text)
	{
		speechLabel.text = text;

		GUIScreen screen = GUIScreenManager.CurrentScreen;
		if (screen && screen.CurrentCommentatorPosition)
		{
			transform.position = screen.CurrentCommentatorPosition.position;
		}
		Show();
	}
}
