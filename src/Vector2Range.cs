using UnityEngine;

[System.Serializable]
public class Vector2Range
{
	public Vector2 min;
	public Vector2 max;

	/// <summary>
	/// The vector at ratio t between min and max, with t clamped to 0-1.
	/// </summary>
	public Vector2 GetValue(float t)
	{
		return Vector2.Lerp(min, max, t);
	}
}
