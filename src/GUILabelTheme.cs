/*
 * Stores a label style of ten properties as an asset: font, gradient flag and colours, effect
 * style, distance and colour, colour and X/Y spacing. CopyFromLabel captures them from a UILabel,
 * ApplyToLabel writes the same set back, and MatchesLabel compares them. All three methods cover
 * the identical field list, so a property added to one must be added to the other two.
 */
using UnityEngine;

public class GUILabelTheme : ScriptableObject
{
	public UIFont bitmapFont;

	public bool applyGradient;

	public UILabel.Effect effectStyle;

	public int spacingX;

	public int spacingY;

	public Color gradientTop = Color.white;

	public Color gradientBottom = Color.grey;

	public Vector2 effectDistance = new Vector2(2f, 2f);

	public Color effectColor = Color.black;

	public Color color = Color.white;

	public void CopyFromLabel(UILabel label)
	{
		bitmapFont = label.bitmapFont;
		applyGradient = label.applyGradient;
		gradientTop = label.gradientTop;
		gradientBottom = label.gradientBottom;
		effectStyle = label.effectStyle;
		effectDistance = label.effectDistance;
		effectColor = label.effectColor;
		color = label.color;
		spacingX = label.spacingX;
		spacingY = label.spacingY;
	}

	public void ApplyToLabel(UILabel label)
	{
		label.bitmapFont = bitmapFont;
		label.applyGradient = applyGradient;
		label.gradientTop = gradientTop;
		label.gradientBottom = gradientBottom;
		label.effectStyle = effectStyle;
		label.effectDistance = effectDistance;
		label.effectColor = effectColor;
		label.color = color;
		label.spacingX = spacingX;
		label.spacingY = spacingY;
	}

	public bool MatchesLabel(UILabel label)
	{
		// True only when every one of the ten properties equals the label's; a single differing
		// value makes it false.
		return bitmapFont == label.bitmapFont && applyGradient == label.applyGradient && gradientTop == label.gradientTop && gradientBottom == label.gradientBottom && effectStyle == label.effectStyle && effectDistance == label.effectDistance && effectColor == label.effectColor && color == label.color && spacingX == label.spacingX && spacingY == label.spacingY;
	}
}
