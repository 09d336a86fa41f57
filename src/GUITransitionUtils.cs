/// <summary>
/// Runs a set of transitions together; Show and Hide give the longest duration among them.
/// </summary>
public static class GUITransitionUtils
{
	public static float ShowAll(GUITransition[] transitions)
	{
		float duration = 0f;
		foreach (GUITransition transition in transitions)
		{
			duration = UnityEngine.Mathf.Max(duration, transition.Show());
		}
		return duration;
	}

	public static float HideAll(GUITransition[] transitions)
	{
		float duration = 0f;
		foreach (GUITransition transition in transitions)
		{
			duration = UnityEngine.Mathf.Max(duration, transition.Hide());
		}
		return duration;
	}

	public static void SnapHideAll(GUITransition[] transitions)
	{
		foreach (GUITransition transition in transitions)
		{
			transition.SnapHide();
		}
	}

	public static bool AreAllHidden(GUITransition[] transitions)
	{
		return System.Array.TrueForAll(transitions, transition => transition.IsHidden);
	}
}
