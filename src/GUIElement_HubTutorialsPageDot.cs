/*
 * Page dot with a button; the IsSelected setter only activates or deactivates selectedObject.
 */
using UnityEngine;

public class GUIElement_HubTutorialsPageDot : GUIElement_Base
{
	public bool IsSelected
	{
		set
		{
			selectedObject.SetActive(value);
		}
	}

	public GameObject selectedObject;
	public GameObject unselectedObject;

	public GUIButton button;
}
