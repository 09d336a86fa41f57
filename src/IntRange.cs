using UnityEngine;

/// <summary>
/// A whole-number range; both ends are included.
/// </summary>
[System.Serializable]
public class IntRange
{
	public int min;
	public int max;

	public IntRange()
	{
	}

	public IntRange(int min, int max)
	{
		this.min = min;
		this.max = max;
	}

	public int GetRandomValue()
	{
		return Random.Range(min, max + 1);
	}
}
