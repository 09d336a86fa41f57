using System;
using UnityEngine;

/// <summary>
/// Completes when the player covers distanceRequirements.distance metres in one stretch.
/// Subclasses end the stretch with ClearDistance; a new run starts a new one. The best stretch is
/// saved, floored to whole metres.
/// </summary>
public class Challenge_Distance : Challenge
{
	[Serializable]
	public class DistanceRequirements
	{
		public int distance = 500;
	}

	public DistanceRequirements distanceRequirements = new DistanceRequirements();

	private float m_startDistance;
	private float m_currentDistance;
	private float m_bestDistance;

	public override string Description
	{
		get { return GUIUtils.GetTermTranslation(description, distanceRequirements.distance); }
	}

	public override float CompletionRatio
	{
		get { return m_currentDistance / distanceRequirements.distance; }
	}

	public override float BestCompletionRatio
	{
		get { return m_bestDistance / distanceRequirements.distance; }
	}

	public override bool IsComplete
	{
		get { return SaveGameManager.GetProperty(name) >= distanceRequirements.distance; }
	}

	public void ClearDistance()
	{
		m_startDistance = Mission.Instance.CurrentDistance;
		m_currentDistance = 0;
	}

	protected override void OnComplete()
	{
		m_currentDistance = m_bestDistance = distanceRequirements.distance;
	}

	protected override void OnLoad()
	{
		m_bestDistance = SaveGameManager.GetProperty(name);
		m_currentDistance = 0;
	}

	protected override void OnSave()
	{
		SaveGameManager.SetProperty(name, Mathf.FloorToInt(m_bestDistance));
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		ClearDistance();
	}

	protected override void Update()
	{
		base.Update();

		if (!Player.Instance)
			return;

		// The run's distance starting below the stretch's start means a new run began.
		if (Mission.Instance.CurrentDistance < m_startDistance)
			ClearDistance();

		m_currentDistance = Mission.Instance.CurrentDistance - m_startDistance;
		// Saved only on a new best whole metre.
		if (Mathf.FloorToInt(m_currentDistance) > Mathf.FloorToInt(m_bestDistance))
		{
			m_bestDistance = m_currentDistance;
			if (m_bestDistance >= distanceRequirements.distance)
				Complete();
			else
				Save();
		}
	}
}
