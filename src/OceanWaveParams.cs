using System;

/// <summary>
/// One kind of ocean wave: ranges for a batch of waves and the distances where it may appear.
/// occurances weights it in the ocean's shuffled bag.
/// </summary>
[Serializable]
public class OceanWaveParams
{
	public int occurances = 1;
	public int countMin = 1;
	public int countMax = 4;
	public int lengthMin = 10;
	public int lengthMax = 20;
	public float amplitudeMin = 0.5f;
	public float amplitudeMax = 1.5f;
	public float peakOffsetMin = -0.2f;
	public float peakOffsetMax = 0.2f;
	// Waves start only from minDistance on, and before maxDistance unless it is zero.
	public float minDistance;
	public float maxDistance;

	public bool CheckCriteria(float position)
	{
		return position >= minDistance && (maxDistance <= 0 || position < maxDistance);
	}
}
