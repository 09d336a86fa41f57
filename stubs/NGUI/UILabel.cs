// Stands in for NGUI's UILabel: a text widget whose printed size follows its text, font size and spacing.
using System;
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Effect
	{
		None,
		Shadow,
		Outline
	}

	public enum Overflow
	{
		ShrinkContent,
		ResizeFreely,
		ResizeHeight
	}

	public string text = string.Empty;
	public int fontSize = 16;
	public UIFont bitmapFont;
	public Overflow overflowMethod;
	public Effect effectStyle;
	public Color effectColor = Color.black;
	public Vector2 effectDistance = Vector2.one;
	public bool applyGradient;
	public Color gradientTop = Color.white;
	public Color gradientBottom = Color.grey;
	public int spacingX;
	public int spacingY;

	// Width and height of the text as drawn: each glyph half the font size wide, lines wrapped at the
	// widget's width unless the label grows freely
	public Vector2 printedSize
	{
		get
		{
			if (string.IsNullOrEmpty(text))
				return Vector2.zero;
			float glyphWidth = fontSize * 0.5f + spacingX;
			float widest = 0f;
			int lines = 0;
			foreach (string line in text.Split('\n'))
			{
				float lineWidth = line.Length * glyphWidth;
				int wrapped = (overflowMethod == Overflow.ResizeFreely || width <= 0) ? 1 : Math.Max(1, (int)Math.Ceiling(lineWidth / width));
				widest = Math.Max(widest, wrapped > 1 ? width : lineWidth);
				lines += wrapped;
			}
			return new Vector2(widest, lines * fontSize + (lines - 1) * spacingY);
		}
	}
}
