using UnityEngine;

public static class UILabelExtension
{
	/// <summary>
	/// Lets a label be themed with label.ApplyTheme(theme).
	/// </summary>
	public static void ApplyTheme(this UILabel label, GUILabelTheme theme)
	{
		theme.ApplyToLabel(label);
	}
}
