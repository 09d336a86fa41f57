// Stands in for NGUI's UIPanel: draws the widgets below it with one alpha, at one depth, clipped to a width x height region.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
	public int depth;
	// The clip region's lower-left corner in the panel's space; scroll views move it
	public Vector2 clipOffset;
	public float width = 100f;
	public float height = 100f;
}
