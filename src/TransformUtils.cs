using UnityEngine;

public static class TransformUtils
{
	/// <summary>
	/// Creates an instance of prefab (from the Pool when pooled) and parents it; resetLocalPose
	/// puts it at the parent's origin with no local rotation. The scale is left to the caller.
	/// </summary>
	public static T Instantiate<T>(T prefab, Transform parent, bool resetLocalPose = true, bool pooled = false) where T : Object
	{
		T instance = pooled ? Pool.Spawn(prefab, parent.position, parent.rotation) : (T)Object.Instantiate(prefab);
		Transform transform = GetTransform(instance);
		transform.parent = parent;
		if (resetLocalPose)
		{
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
		}
		return instance;
	}

	public static void SetLayerRecursively(Transform transform, int layer)
	{
		transform.gameObject.layer = layer;
		foreach (Transform child in transform)
		{
			SetLayerRecursively(child, layer);
		}
	}

	public static Transform GetTransform(Object obj)
	{
		GameObject gameObject = obj as GameObject;
		return gameObject != null ? gameObject.transform : ((Component)obj).transform;
	}
}
