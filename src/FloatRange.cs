using UnityEngine;

/// <summary>
/// A range between min and max. Interpolation works either way round, so min may exceed max.
/// </summary>
[System.Serializable]
public class FloatRange
{
	public float min;
	public float max;

	public FloatRange()
	{
	}

	public FloatRange(float min, float max)
	{
		this.min = min;
		this.max = max;
	}

	/// <summary>
	/// The value at ratio t (0 gives min, 1 gives max), with t clamped to 0-1.
	/// </summary>
	public float GetValue(float t)
	{
		return Mathf.Lerp(min, max, t);
	}

	/// <summary>
	/// Where value lies between min (0) and max (1), clamped to 0-1.
	/// </summary>
	public float GetNormalisedValue(float value)
	{
		return Mathf.InverseLerp(min, max, value);
	}

	public float GetRandomValue()
	{
		return Random.Range(min, max);
	}

	public float Clamp(float value)
	{
		return Mathf.Clamp(value, min, max);
	}

	public bool IsInRange(float value)
	{
		return value >= min && value <= max;
	}
}
