/*
 * Marks where the hub interior belongs. The latest enabled instance is published in Instance,
 * which GUIWorldHub follows and checks to decide whether to show.
 */
using UnityEngine;

// 世界内景的标记
public class GUIWorldHubAnchor : MonoBehaviour
{
	public static GUIWorldHubAnchor Instance;

	private void OnEnable()
	{
		Instance = this;
	}

	private void OnDisable()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}
}
