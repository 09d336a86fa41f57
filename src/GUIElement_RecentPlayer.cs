/*
 * Holds a name label and a button, with no logic.
 */
using UnityEngine;

public class GUIElement_RecentPlayer : GUIElement_Base
{
	public UILabel nameLabel;
	public GUIButton button;
}
