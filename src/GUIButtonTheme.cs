/*
 * Picks a sprite, content offset, scale, tint and label theme for a button from its state and
 * disabled flag, and applies them to a GUIButton. ApplyToButton is the entry point and works in
 * four steps: sprite and content position, then scale, then widget tints, then label themes.
 * CalculatePressedContentOffset scales the stored pressed offset to the sprite's actual size.
 */
using UnityEngine;

public class GUIButtonTheme : ScriptableObject
{
	[Header("Normal (enabled)")]
	public string normalSpriteName;

	public GUILabelTheme normalContentLabelTheme;

	[Header("Pressed (enabled)")]
	public string pressedSpriteName;

	[Header("Normal (disabled)")]
	public string normalDisabledSpriteName;

	[Header("Pressed (disabled)")]
	public string pressedDisabledSpriteName;

	public GUILabelTheme normalDisabledContentLabelTheme;

	[Header("Selected (enabled/disabled)")]
	public string selectedSpriteName;

	public GUILabelTheme selectedContentLabelTheme;

	[Header("Size and offset")]
	public Vector2 defaultSpriteSize = new Vector2(512f, 512f);

	public Vector2 pressedContentOffset = new Vector2(0f, -15f);

	public float pressedScale = 1f;

	public Color normalContentTintColour = Color.white;

	public Color normalDisabledContentTintColour = Color.white;

	public Color selectedContentTintColour = Color.white;

	/// <summary>
	/// Selected ignores isDisabled for the sprite, tint and label theme. Pressed has its own
	/// sprites but reuses the normal or disabled tint and label theme. Each step is skipped when
	/// its target is missing or its array is empty.
	/// </summary>
	public void ApplyToButton(GUIButton button, GUIButton.State state, bool isDisabled)
	{
		if ((bool)button.sprite)
		{
			switch (state)
			{
			case GUIButton.State.Normal:
				button.sprite.spriteName = ((!isDisabled) ? normalSpriteName : normalDisabledSpriteName);
				break;
			case GUIButton.State.Pressed:
				button.sprite.spriteName = ((!isDisabled) ? pressedSpriteName : pressedDisabledSpriteName);
				break;
			case GUIButton.State.Selected:
				button.sprite.spriteName = selectedSpriteName;
				break;
			}
			if ((bool)button.content)
			{
				// Both Pressed and Selected shift the content, and Normal puts it back at zero, so
				// a button leaving either state returns to its resting position.
				button.content.localPosition = ((state != GUIButton.State.Normal) ? CalculatePressedContentOffset(button.sprite) : Vector3.zero);
			}
		}
		// With pressedScale at 1 nothing is rescaled, so the current localScale stays as it is.
		// Otherwise the content is scaled if present, else the whole button, always relative to
		// InitialLocalScale so repeated calls don't compound.
		if (pressedScale != 1f)
		{
			Transform transform = ((!button.content) ? button.transform : button.content);
			if (state == GUIButton.State.Normal)
			{
				transform.localScale = button.InitialLocalScale;
			}
			else
			{
				transform.localScale = button.InitialLocalScale * pressedScale;
			}
		}
		if (button.contentTintWidgets.Length > 0)
		{
			Color tintColour = Color.white;
			tintColour = ((state != GUIButton.State.Selected) ? ((!isDisabled) ? normalContentTintColour : normalDisabledContentTintColour) : selectedContentTintColour);
			UIWidget[] contentTintWidgets = button.contentTintWidgets;
			foreach (UIWidget widget in contentTintWidgets)
			{
				widget.color = tintColour;
			}
		}
		if (button.contentLabels.Length <= 0)
		{
			return;
		}
		GUILabelTheme theme = ((state != GUIButton.State.Selected) ? ((!isDisabled) ? normalContentLabelTheme : normalDisabledContentLabelTheme) : selectedContentLabelTheme);
		UILabel[] contentLabels = button.contentLabels;
		foreach (UILabel label in contentLabels)
		{
			label.ApplyTheme(theme);
		}
	}

	/// <summary>
	/// The offset is authored for a sprite of defaultSpriteSize and scaled per axis; e.g. (0,-15)
	/// at 512x512 on a sprite 256 tall gives y = -15/512*256 = -7.5, x = 0.
	/// </summary>
	public Vector3 CalculatePressedContentOffset(UISprite sprite)
	{
		return new Vector3(pressedContentOffset.x / defaultSpriteSize.x * (float)sprite.width, pressedContentOffset.y / defaultSpriteSize.y * (float)sprite.height);
	}
}
