using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reuses instances of prefabs. Despawned instances are deactivated and kept per prefab; an
/// object the pool did not spawn is taken back as an instance of itself. Despawn sends OnDespawn
/// to the object.
/// </summary>
public static class Pool
{
	private static Dictionary<GameObject, Stack<GameObject>> s_free = new Dictionary<GameObject, Stack<GameObject>>();
	private static Dictionary<GameObject, GameObject> s_prefabOfInstance = new Dictionary<GameObject, GameObject>();

	public static T Spawn<T>(T prefab, Vector3 position, Quaternion rotation) where T : Object
	{
		GameObject prefabObject = GetGameObject(prefab);
		GameObject instance = null;

		Stack<GameObject> free;
		if (s_free.TryGetValue(prefabObject, out free))
		{
			// Skip instances destroyed while pooled, e.g. with their scene.
			while (free.Count > 0 && !instance)
			{
				instance = free.Pop();
			}
		}

		if (instance)
		{
			instance.transform.position = position;
			instance.transform.rotation = rotation;
		}
		else
		{
			instance = Object.Instantiate(prefabObject, position, rotation);
			instance.name = prefabObject.name;
			s_prefabOfInstance[instance] = prefabObject;
		}
		instance.SetActive(true);

		if (prefab is GameObject)
		{
			return instance as T;
		}
		return instance.GetComponent(prefab.GetType()) as T;
	}

	public static void Despawn<T>(T obj) where T : Object
	{
		GameObject instance = GetGameObject(obj);
		instance.SendMessage("OnDespawn", null, SendMessageOptions.DontRequireReceiver);

		GameObject prefabObject;
		if (!s_prefabOfInstance.TryGetValue(instance, out prefabObject))
		{
			prefabObject = instance;
			s_prefabOfInstance[instance] = instance;
		}

		instance.SetActive(false);
		instance.transform.parent = null;

		Stack<GameObject> free;
		if (!s_free.TryGetValue(prefabObject, out free))
		{
			free = new Stack<GameObject>();
			s_free[prefabObject] = free;
		}
		if (!free.Contains(instance))
		{
			free.Push(instance);
		}
	}

	private static GameObject GetGameObject(Object obj)
	{
		Component component = obj as Component;
		return component != null ? component.gameObject : (GameObject)obj;
	}
}
