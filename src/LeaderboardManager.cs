/*
 * Extension helpers compare scores according to a board's sorting direction and test whether a
 * score would earn a place on a board. A singleton manager keeps one LeaderboardGroup per mission,
 * finds groups by mission id, formats scores and localised unit labels, and clears every group's
 * cached data at once.
 */
using System;
using System.Collections.Generic;

public static class LeaderboardUtils
{
	public static bool IsScoreBetter(this LeaderboardSorting sorting, int thisScore, int thatScore)
	{
		// Descending treats higher scores as better, any other sorting treats lower as better.
		return sorting == LeaderboardSorting.Descending ? thisScore > thatScore : thisScore < thatScore;
	}

	public static bool IsScoreEqualOrBetter(this LeaderboardSorting sorting, int thisScore, int thatScore)
	{
		return sorting == LeaderboardSorting.Descending ? thisScore >= thatScore : thisScore <= thatScore;
	}

	public static bool IsHighScore(this ILeaderboard leaderboard, int score, int maxEntries)
	{
		// A board that is not full accepts any score.
		if (leaderboard.EntryCount < maxEntries)
		{
			return true;
		}

		// For example, Descending entries 50, 40 and 30 with maxEntries 3 accept 35, since it
		// beats 30.
		for (int i = 0; i < leaderboard.EntryCount; ++i)
		{
			if (leaderboard.Sorting.IsScoreBetter(score, leaderboard.GetEntry(i).Score))
			{
				return true;
			}
		}

		return false;
	}
}

public class LeaderboardManager : Singleton<LeaderboardManager>
{
	[Serializable]
	public class UnitsString
	{
		public LeaderboardUnits units;
		public string singularString;
		public string pluralString;
	}

	public List<UnitsString> unitsStrings;
	private List<LeaderboardGroup> m_leaderboardGroups = new List<LeaderboardGroup>();

	public List<LeaderboardGroup> LeaderboardGroups
	{
		get { return m_leaderboardGroups; }
	}

	public LeaderboardGroup GetLeaderboardGroup(string leaderboardId)
	{
		return m_leaderboardGroups.Find(l => l.MissionId == leaderboardId);
	}

	public void AddLeaderboardGroup(string missionId, Mission missionPrefab)
	{
		// A group is added only when none with that mission id exists yet.
		if (m_leaderboardGroups.Find(l => l.MissionId == missionPrefab.MissionId) == null)
		{
			m_leaderboardGroups.Add(new LeaderboardGroup(missionId, missionPrefab, missionPrefab.displayName, missionPrefab.iconName, missionPrefab.Units, missionPrefab.Sorting));
		}
	}

	public string GetScoreString(LeaderboardUnits units, int value)
	{
		if (units == LeaderboardUnits.Second)
		{
			// The value is divided by 1000 and shown with three decimals, so 12345 becomes 12.345
			// with culture-dependent separators.
			return (value / 1000.0f).ToString("N3");
		}
		else
		{
			return value.ToString("N0");
		}
	}

	public string GetUnitsString(LeaderboardUnits units, int value)
	{
		UnitsString unitsStr = unitsStrings.Find(u => u.units == units);

		if (unitsStr != null)
		{
			// Singular is used only for exactly 1; zero and other counts use plural, and units
			// with no entry give an empty string.
			return GUIUtils.GetTermTranslation(value == 1 ? unitsStr.singularString : unitsStr.pluralString);
		}
		
		return string.Empty;
	}

	public void ClearCachedData()
	{
		foreach (LeaderboardGroup group in m_leaderboardGroups)
		{
			group.ClearCachedData();
		}
	}
}
