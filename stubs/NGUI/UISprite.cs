// Stands in for NGUI's UISprite: a widget that draws one named sprite of an atlas, partly filled.
using UnityEngine;

public class UISprite : UIWidget
{
	public string spriteName;
	// The smallest width that still shows the sprite's borders
	public int minWidth = 2;

	float m_fillAmount = 1f;

	public float fillAmount
	{
		get { return m_fillAmount; }
		set { m_fillAmount = Mathf.Clamp01(value); }
	}
}
