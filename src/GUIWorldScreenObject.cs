/*
 * Ties a world object to a GUIScreen. Its collider is enabled only while that screen is open, and
 * its optional panel fades in or out over 0.5 seconds on open or close.
 */
using UnityEngine;

public class GUIWorldScreenObject : MonoBehaviour
{
	public GUIScreen	screen;
	public UIPanel		panel;
	
	private void Start()
	{
		// Resolves the registered screen by name rather than using the assigned reference
		// directly.
		GUIScreen linkedScreen = GUIScreen.Find(screen.name);
		linkedScreen.Opening += OnScreenOpening;
		linkedScreen.Closing += OnScreenClosing;
		
		// Matches the screen's state at start, because the events only report later changes.
		GetComponent<Collider>().enabled = linkedScreen.IsOpen;
		if (panel)
		{
			panel.alpha = linkedScreen.IsOpen ? 1.0f : 0.0f;
		}
	}
	
	private void OnScreenOpening(GUIScreen screen)
	{
		GetComponent<Collider>().enabled = true;
		if (panel)
		{
			Go.killAllTweensWithTarget(panel);
			Go.to(panel, 0.5f, new GoTweenConfig().floatProp("alpha", 1.0f).setEaseType(GoEaseType.CircOut));
		}
	}
	
	private void OnScreenClosing(GUIScreen screen)
	{
		GetComponent<Collider>().enabled = false;
		if (panel)
		{
			Go.killAllTweensWithTarget(panel);
			Go.to(panel, 0.5f, new GoTweenConfig().floatProp("alpha", 0.0f).setEaseType(GoEaseType.CircOut));
		}
	}
}
