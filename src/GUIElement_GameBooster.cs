using UnityEngine;

/// <summary>
/// A booster button: its icon and how many the player holds.
/// </summary>
public class GUIElement_GameBooster : GUIElement_Base
{
	public GUIButton button;
	public UISprite iconSprite;
	public UILabel countLabel;

	// Set here or in the scene
	public Item_Booster boosterItem;

	public Item_Booster BoosterItem
	{
		get { return boosterItem; }
		set
		{
			boosterItem = value;
			iconSprite.spriteName = boosterItem.iconName;
			countLabel.text = boosterItem.CurrentCount.ToString();
		}
	}
}
