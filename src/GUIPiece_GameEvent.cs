/*
 * Fills an event panel from the current mission on show, then hides its description after
 * descriptionShowDuration seconds or once the score piece's combo transition is showing.
 */
using UnityEngine;

public class GUIPiece_GameEvent : GUIPiece
{
	public UISprite iconSprite;
	public UILabel nameLabel;
	public UILabel descriptionLabel;
	public GUITransition descriptionTransition;
	public float descriptionShowDuration = 5.0f;

	protected override void OnShowing()
	{
		base.OnShowing();

		iconSprite.spriteName = Mission.Instance.iconName;
		GUIUtils.SetTerm(nameLabel, Mission.Instance.displayName);
		descriptionLabel.text = Mission.Instance.Description;

	}

	protected override void OnUpdate()
	{
		base.OnUpdate();

		// show description for a bit then hide it
		if (TimeSinceShow > descriptionShowDuration || GUIPiece.Get<GUIPiece_GameScore>().comboTransition.IsShowing)
		{
			descriptionTransition.Hide();
		}
	}
}
