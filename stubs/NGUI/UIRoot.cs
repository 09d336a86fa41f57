// Stands in for NGUI's UIRoot: the top of the UI, scaled so the screen is activeHeight UI pixels high.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int activeHeight = 1080;

	// UI pixels per screen pixel under the root above go (1 when there is none)
	public static float GetPixelSizeAdjustment(GameObject go)
	{
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			UIRoot root = t.GetComponent<UIRoot>();
			if (root != null)
				return (float)root.activeHeight / Screen.height;
		}
		return 1f;
	}
}
