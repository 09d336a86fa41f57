// Stands in for NGUITools: adding, removing, showing and layering UI objects.
using UnityEngine;

public static class NGUITools
{
	// A copy of prefab under parent, at its origin, unrotated, unscaled, on the parent's layer
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		go.layer = parent.layer;
		return go;
	}

	// A destroyed object leaves its parent at once, so the parent's children are right before the destroy happens
	public static void Destroy(Object obj)
	{
		GameObject go = obj as GameObject;
		if (go != null)
			go.transform.parent = null;
		Object.Destroy(obj);
	}

	public static void SetActive(GameObject go, bool state)
	{
		go.SetActive(state);
	}

	// Puts every object below t on layer
	public static void SetChildLayer(Transform t, int layer)
	{
		for (int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			child.gameObject.layer = layer;
			SetChildLayer(child, layer);
		}
	}
}
