using UnityEngine;

public static class MathUtils
{
	/// <summary>
	/// The eased progress (0 to 1, overshooting for back and elastic eases) after elapsed of
	/// duration seconds; elapsed is clamped to the duration.
	/// </summary>
	public static float GetEaseRatio(GoEaseType easeType, float elapsed, float duration)
	{
		if (duration <= 0f)
		{
			return 1f;
		}
		return GoTweenUtils.easeFunctionForType(easeType)(Mathf.Clamp(elapsed, 0f, duration), 0f, 1f, duration);
	}

	public static float Ease(float from, float to, GoEaseType easeType, float elapsed, float duration)
	{
		return Mathf.LerpUnclamped(from, to, GetEaseRatio(easeType, elapsed, duration));
	}

	public static Vector3 Ease(Vector3 from, Vector3 to, GoEaseType easeType, float elapsed, float duration)
	{
		return Vector3.LerpUnclamped(from, to, GetEaseRatio(easeType, elapsed, duration));
	}
}
