/*
 * Holds the icon, the label, and the positive and negative themes and icon names for one stat
 * line.
 */
using UnityEngine;

public class GUIElement_ShopItemStat : GUIElement_Base
{
	public UISprite iconSprite;
	public UILabel descriptionLabel;
	public GUILabelTheme positiveLabelTheme;
	public GUILabelTheme negativeLabelTheme;
	public string positiveIconSpriteName = "gui_icon_tick";
	public string negativeIconSpriteName = "gui_icon_cross";
}
