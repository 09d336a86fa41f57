using UnityEngine;

/// <summary>
/// Passes on Unity's OnBecameVisible for the renderer on its object.
/// </summary>
public class VisibilityMonitor : MonoBehaviour
{
	public event System.Action BecameVisible;

	private void OnBecameVisible()
	{
		if (BecameVisible != null)
		{
			BecameVisible();
		}
	}
}
