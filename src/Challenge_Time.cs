using System;
using UnityEngine;

/// <summary>
/// Completes when timeRequirements.time seconds build up without a reset. Subclasses decide when
/// time accrues (Increment) and when it starts over (ResetTime); it counts only while a player
/// exists. The best time is saved, floored to whole seconds.
/// </summary>
public class Challenge_Time : Challenge
{
	[Serializable]
	public class TimeRequirements
	{
		public int time = 30;
	}

	public TimeRequirements timeRequirements = new TimeRequirements();

	private float m_time;
	private float m_bestTime;

	public override string Description
	{
		get { return GUIUtils.GetTermTranslation(description, timeRequirements.time); }
	}

	public override float CompletionRatio
	{
		get { return m_time / timeRequirements.time; }
	}

	public override float BestCompletionRatio
	{
		get { return m_bestTime / timeRequirements.time; }
	}

	public override bool IsComplete
	{
		get { return SaveGameManager.GetProperty(name) >= timeRequirements.time; }
	}

	public void ResetTime()
	{
		m_time = 0;
	}

	public void Increment(float seconds)
	{
		if (!Player.Instance)
			return;

		m_time += seconds;
		// Saved only on a new best whole second.
		if (Mathf.FloorToInt(m_time) > Mathf.FloorToInt(m_bestTime))
		{
			m_bestTime = m_time;
			if (m_bestTime >= timeRequirements.time)
				Complete();
			else
				Save();
		}
	}

	protected override void OnComplete()
	{
		m_time = m_bestTime = timeRequirements.time;
	}

	protected override void OnLoad()
	{
		m_bestTime = SaveGameManager.GetProperty(name);
		m_time = 0;
	}

	protected override void OnSave()
	{
		SaveGameManager.SetProperty(name, Mathf.FloorToInt(m_bestTime));
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		ResetTime();
	}
}
