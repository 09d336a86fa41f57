using System;
using UnityEngine;

/// <summary>
/// The flame boost of a player. Igniting lights a level for its duration: the actor gains max speed
/// and is pushed along its facing, and the level's effect shows until the flame runs out.
/// </summary>
public class FlamePowerup : MonoBehaviour
{
	public enum Level
	{
		None,
		Yellow,
		SuperBlue
	}

	[Serializable]
	public class LevelSettings
	{
		public float duration = 5f;
		public float extraMaxSpeed = 10f;
		public float acceleration = 20f;
		public GameObject effect;
	}

	/// <summary>
	/// One entry per level above None, in order: Yellow, SuperBlue.
	/// </summary>
	public LevelSettings[] levels = new LevelSettings[0];

	private Actor m_actor;
	private Level m_level;
	private float m_timer;

	public Level IgnitionLevel
	{
		get { return m_level; }
	}

	/// <summary>
	/// Remaining share of the flame: 1 when lit, 0 when out.
	/// </summary>
	public float FlameRatio
	{
		get { return m_level != Level.None ? m_timer / Settings.duration : 0f; }
	}

	private LevelSettings Settings
	{
		get { return levels[(int)m_level - 1]; }
	}

	/// <summary>
	/// The same level restarts its time; a lower level does not replace a higher one still lit.
	/// </summary>
	public void Ignite(Level level)
	{
		if (level == Level.None || level < m_level || (int)level > levels.Length)
		{
			return;
		}

		SetEffectActive(false);
		m_level = level;
		m_timer = Settings.duration;
		SetEffectActive(true);
	}

	private void Extinguish()
	{
		SetEffectActive(false);
		m_level = Level.None;
		m_timer = 0f;
	}

	private void SetEffectActive(bool active)
	{
		if (m_level != Level.None && Settings.effect)
		{
			Settings.effect.SetActive(active);
		}
	}

	private void ModifyMaxSpeed(ref float value)
	{
		if (m_level != Level.None)
		{
			value += Settings.extraMaxSpeed;
		}
	}

	private void Awake()
	{
		m_actor = GetComponentInParent<Actor>();
	}

	private void OnEnable()
	{
		m_actor.basePhysics.maxSpeed.addCallback += ModifyMaxSpeed;
	}

	private void OnDisable()
	{
		m_actor.basePhysics.maxSpeed.addCallback -= ModifyMaxSpeed;
		Extinguish();
	}

	private void FixedUpdate()
	{
		if (m_level == Level.None)
		{
			return;
		}

		m_actor.Velocity += (Vector2)m_actor.transform.right * Settings.acceleration * Time.fixedDeltaTime;

		m_timer -= Time.fixedDeltaTime;
		if (m_timer <= 0f)
		{
			Extinguish();
		}
	}
}
