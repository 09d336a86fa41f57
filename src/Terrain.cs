using UnityEngine;

/// <summary>
/// The level's ground. Instance is set while one exists, so ropes can tell whether there is
/// ground to test against.
/// </summary>
public class Terrain : MonoBehaviour
{
	public static Terrain Instance;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}
}
