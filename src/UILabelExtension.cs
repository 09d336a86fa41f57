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

	/// <summary>
	/// Shows the term's translation: label.SetTerm(term).
	/// </summary>
	public static void SetTerm(this UILabel label, string term)
	{
		GUIUtils.SetTerm(label, term);
	}

	/// <summary>
	/// The height the widgets under a transform take up together, in its local units; widgets are
	/// taken as centred on their positions.
	/// </summary>
	public static float CalculateHeight(this Transform transform)
	{
		float top = float.MinValue;
		float bottom = float.MaxValue;
		foreach (UIWidget widget in transform.GetComponentsInChildren<UIWidget>())
		{
			float y = transform.InverseTransformPoint(widget.transform.position).y;
			top = Mathf.Max(top, y + widget.height * 0.5f);
			bottom = Mathf.Min(bottom, y - widget.height * 0.5f);
		}
		return top > bottom ? top - bottom : 0f;
	}
}
