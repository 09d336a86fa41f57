// Stands in for NGUI's UIGrid: lays its active children out one cell apart.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	// Step from one child to the next: right by cellWidth, down by cellHeight
	public float cellWidth = 200f;
	public float cellHeight;

	public void Reposition()
	{
		int index = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (!child.gameObject.activeSelf)
				continue;
			child.localPosition = new Vector3(index * cellWidth, -index * cellHeight, child.localPosition.z);
			index++;
		}
	}
}
