using UnityEngine;

/// <summary>
/// A box of vectors; each axis is picked on its own between min and max.
/// </summary>
[System.Serializable]
public class Vector3Range
{
	public Vector3 min;
	public Vector3 max;

	public Vector3Range()
	{
	}

	public Vector3Range(Vector3 min, Vector3 max)
	{
		this.min = min;
		this.max = max;
	}

	public Vector3Range(float minX, float minY, float minZ, float maxX, float maxY, float maxZ)
	{
		min = new Vector3(minX, minY, minZ);
		max = new Vector3(maxX, maxY, maxZ);
	}

	public Vector3 GetRandomValue()
	{
		Vector3 value = Vector3.zero;
		GetRandomValue(ref value);
		return value;
	}

	/// <summary>
	/// Fills value in place.
	/// </summary>
	public void GetRandomValue(ref Vector3 value)
	{
		value.x = Random.Range(min.x, max.x);
		value.y = Random.Range(min.y, max.y);
		value.z = Random.Range(min.z, max.z);
	}
}
