using UnityEngine;

/// <summary>
/// A mark that is on or off, such as one step of a count; turning on can pop it.
/// </summary>
public class GUIElement_CommonToggleSprite : GUIElement_Base
{
	public UISprite onSprite;
	public UISprite offSprite;
	public float popScale = 1.5f;
	public float popDuration = 0.3f;

	private bool m_isToggled;

	public void SetToggled(bool isToggled, bool animate)
	{
		// Only a change pops
		if (animate && isToggled && !m_isToggled)
		{
			Go.killAllTweensWithTarget(onSprite.transform);
			onSprite.transform.localScale = Vector3.one * popScale;
			Go.to(onSprite.transform, popDuration, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.BackOut));
		}
		m_isToggled = isToggled;
		onSprite.enabled = isToggled;
		offSprite.enabled = !isToggled;
	}
}
