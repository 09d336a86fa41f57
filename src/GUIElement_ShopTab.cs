/*
 * Holds a tab's icon, hot sprite and button; IsSelected writes through to the button.
 */
using UnityEngine;

public class GUIElement_ShopTab : GUIElement_Base
{
	public bool IsSelected
	{
		set
		{
			button.IsSelected = value;
		}
	}

	public UISprite iconSprite;
	public GUIButton button;
	public UISprite hotSprite;
}
