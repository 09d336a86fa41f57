using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Each caller sets its own time scale under a key; Time.timeScale is the product of them all.
/// </summary>
public static class TimeScaleManager
{
	private static Dictionary<string, float> s_scales = new Dictionary<string, float>();

	public static void SetTimeScale(string key, float scale)
	{
		s_scales[key] = scale;
		ApplyTimeScale();
	}

	/// <summary>
	/// Drops every key, so time runs at normal speed.
	/// </summary>
	public static void Reset()
	{
		s_scales.Clear();
		ApplyTimeScale();
	}

	private static void ApplyTimeScale()
	{
		float timeScale = 1f;
		foreach (float scale in s_scales.Values)
		{
			timeScale *= scale;
		}
		Time.timeScale = timeScale;
	}
}
