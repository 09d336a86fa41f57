// Stands in for NGUI's UIAtlas: a sprite sheet that can hand its place to a replacement atlas.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	public UIAtlas replacement;
}
