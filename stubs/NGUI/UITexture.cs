// Stands in for NGUI's UITexture: a widget that draws one texture.
using UnityEngine;

public class UITexture : UIWidget
{
	public Texture mainTexture;
}
