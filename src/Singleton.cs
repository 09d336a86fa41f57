using UnityEngine;

/// <summary>
/// A MonoBehaviour with one live instance, registered in Awake and cleared when it is destroyed.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	public static T Instance { get; private set; }

	protected virtual void Awake()
	{
		Instance = this as T;
	}

	protected virtual void OnDestroy()
	{
		// A newer instance that registered since keeps its place.
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// Unity's older name for Destroy.
	/// </summary>
	protected static void DestroyObject(Object obj)
	{
		Destroy(obj);
	}
}
