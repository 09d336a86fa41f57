// Stands in for NGUI's UIFont: a named font that can hand its place to a replacement font.
using UnityEngine;

public class UIFont : MonoBehaviour
{
	public string fontName;
	public UIFont replacement;
}
