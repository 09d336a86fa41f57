// Stands in for NGUIText: the colour codes of NGUI's text markup.
using UnityEngine;

public static class NGUIText
{
	// RRGGBB in hex, as used in [RRGGBB]text[-]
	public static string EncodeColor(Color c)
	{
		return channel(c.r) + channel(c.g) + channel(c.b);
	}

	static string channel(float value)
	{
		return Mathf.RoundToInt(Mathf.Clamp01(value) * 255f).ToString("X2");
	}
}
