using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Changes how players ride while it is enabled. Missions and challenges spawn modifiers as their
/// children, so a modifier lasts as long as its owner is active. Scales multiply when several are
/// active.
/// </summary>
public class Modifier : MonoBehaviour
{
	public float maxSpeedScale = 1f;
	public float jumpScale = 1f;

	private static List<Modifier> s_active = new List<Modifier>();

	public static float MaxSpeedScale
	{
		get
		{
			float scale = 1f;
			s_active.ForEach(m => scale *= m.maxSpeedScale);
			return scale;
		}
	}

	public static float JumpScale
	{
		get
		{
			float scale = 1f;
			s_active.ForEach(m => scale *= m.jumpScale);
			return scale;
		}
	}

	private void OnEnable()
	{
		s_active.Add(this);
	}

	private void OnDisable()
	{
		s_active.Remove(this);
	}
}
