using System;
using System.Collections.Generic;
using UnityEngine;
using Prime31;

/// <summary>
/// Holds a leaderboard
/// </summary>
public class CustomDataLeaderboard : ILeaderboard
{
	private LeaderboardUnits m_units;
	private LeaderboardSorting m_sorting;
	private List<CustomDataLeaderboardEntry> m_entries = new List<CustomDataLeaderboardEntry>();

	public CustomDataLeaderboard(LeaderboardUnits units, LeaderboardSorting sorting)
	{
		m_units = units;
		m_sorting = sorting;
	}

	public LeaderboardScope Scope { get { return LeaderboardScope.Custom; } }
	public int EntryCount { get { return m_entries.Count; } }
	public LeaderboardUnits Units { get { return m_units; } }
	public LeaderboardSorting Sorting { get { return m_sorting; } }

	public ILeaderboardEntry GetEntry(int index)
	{
		// Throws for an index outside 0..EntryCount-1.
		return m_entries[index];
	}

	public void ForEach(Action<ILeaderboardEntry> action)
	{
		foreach(var entry in m_entries)
			action(entry);
	}

	/// <summary>
	/// Adds an entry to the leaderboard.
	/// </summary>
	/// <param name="entry"></param>
	public void AddEntry(CustomDataLeaderboardEntry entry)
	{
		m_entries.Add(entry);
	}

	/// <summary>
	/// Sorts the loaded leaderboard results.
	/// </summary>
	public void Sort()
	{
		m_entries.Sort(delegate(CustomDataLeaderboardEntry a, CustomDataLeaderboardEntry b) {
			// List.Sort is not stable, so entries with equal scores may change order between
			// sorts.
			if(Sorting == LeaderboardSorting.Descending)
				return b.Score.CompareTo(a.Score);
			else
				return a.Score.CompareTo(b.Score);
		});
	}

	/// <summary>
	/// Trims entries past a certain point.
	/// </summary>
	public void Trim(int maxSize)
	{
		// Keeps the first maxSize entries, so call it after Sort to keep the best scores. A
		// negative maxSize makes RemoveRange throw.
		if(m_entries.Count > maxSize)
			m_entries.RemoveRange(maxSize, m_entries.Count - maxSize);
	}
}
