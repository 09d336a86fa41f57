using System;
using UnityEngine;

/// <summary>
/// Scores stunts. Each AddScore raises the combo, up to MaxCombo, and reports the points with it;
/// taking damage or failing a trick breaks the combo. MaxCombo is kept in the save game, and a
/// mission may cap it for its run. Stunts below this object score through it.
/// </summary>
public class StuntManager : Singleton<StuntManager>
{
	public const string MaxComboKey = "stunt_max_combo";

	public int defaultMaxCombo = 2;

	// points, combo, description, ignited
	public Action<int, int, string, bool> PointsAdded;
	public Action ComboBroken;

	private Stunt[] m_stunts;
	private int m_combo;
	private int m_temporaryMaxCombo;

	public int Combo { get { return m_combo; } }

	public int MaxCombo
	{
		get { return m_temporaryMaxCombo > 0 ? m_temporaryMaxCombo : SaveGameManager.GetProperty(MaxComboKey, defaultMaxCombo); }
		set { SaveGameManager.SetProperty(MaxComboKey, value); }
	}

	public void SetTemporaryMaxCombo(int maxCombo)
	{
		m_temporaryMaxCombo = maxCombo;
	}

	public void ClearTemporaryMaxCombo()
	{
		m_temporaryMaxCombo = 0;
	}

	public void AddScore(int points, string description, int comboIncrement, bool ignited)
	{
		m_combo = Mathf.Min(m_combo + comboIncrement, MaxCombo);

		if (PointsAdded != null)
			PointsAdded(points, m_combo, description, ignited);
	}

	private void BreakCombo()
	{
		if (m_combo == 0)
			return;

		m_combo = 0;
		if (ComboBroken != null)
			ComboBroken();
	}

	private void OnMissionStarted(Mission mission)
	{
		m_combo = 0;
		foreach (Stunt stunt in m_stunts)
			stunt.OnReset();
	}

	private void OnDamageTaken(Player previousPlayer, Player player)
	{
		BreakCombo();
	}

	private void OnTrickFinished(Player player, Player.Trick trick, bool success)
	{
		if (!success)
			BreakCombo();
	}

	protected override void Awake()
	{
		base.Awake();

		m_stunts = GetComponentsInChildren<Stunt>(true);
		foreach (Stunt stunt in m_stunts)
			stunt.Manager = this;

		Mission.MissionStarted += OnMissionStarted;
		Player.DamageTaken += OnDamageTaken;
		Player.TrickFinished += OnTrickFinished;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Mission.MissionStarted -= OnMissionStarted;
		Player.DamageTaken -= OnDamageTaken;
		Player.TrickFinished -= OnTrickFinished;
	}
}
