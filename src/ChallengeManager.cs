/*
 * Singleton manager, assigned in Awake. It totals the maximum and current stars over all items in
 * every item set and over the main missions. It gathers unfinalised objectives from items, main
 * missions and event missions into one list. Its debug routines force challenges complete and then
 * call DebugRefresh, which reloads the rank, item and mission managers and switches to the
 * title-load screen. The star totals are only current after CountStars has run.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChallengeManager : MonoBehaviour
{
	public static ChallengeManager Instance;

	public SpeechBag speechOnFirstToComplete;

	/// <summary>
	/// Running sums rebuilt from zero by CountStars. Event missions are not included.
	/// </summary>
	private int m_totalMaxStars;

	private int m_totalCurrentStars;

	public int TotalMaxStars
	{
		get
		{
			return m_totalMaxStars;
		}
	}

	public int TotalCurrentStars
	{
		get
		{
			return m_totalCurrentStars;
		}
	}

	/// <summary>
	/// Also true when both totals are zero, because 0 &gt;= 0.
	/// </summary>
	public bool HasAllStars
	{
		get
		{
			return m_totalCurrentStars >= m_totalMaxStars;
		}
	}

	/// <summary>
	/// Adds to the totals without resetting them; the public overload zeroes them first.
	/// </summary>
	private void CountStars(ItemSet itemSet)
	{
		foreach (Item item in itemSet.items)
		{
			m_totalMaxStars += item.MaxStars;
			m_totalCurrentStars += item.CurrentStars;
		}
	}

	public void CountStars()
	{
		m_totalMaxStars = 0;
		m_totalCurrentStars = 0;
		foreach (ItemSet itemSet in ItemManager.Instance.itemSets)
		{
			CountStars(itemSet);
		}
		foreach (Mission mainMission in MissionManager.Instance.mainMissions)
		{
			m_totalMaxStars += mainMission.MaxStars;
			m_totalCurrentStars += mainMission.CurrentStars;
		}
	}

	/// <summary>
	/// Each source appends into the same list, in this order: items, main missions, then event
	/// missions.
	/// </summary>
	public List<IObjective> GetAllUnfinalisedObjectives()
	{
		List<IObjective> list = new List<IObjective>();
		foreach (ItemSet itemSet in ItemManager.Instance.itemSets)
		{
			foreach (Item item in itemSet.items)
			{
				item.GetAllUnfinalisedObjectives(list);
			}
		}
		foreach (Mission mainMission in MissionManager.Instance.mainMissions)
		{
			mainMission.GetAllUnfinalisedObjectives(list);
		}
		foreach (Mission eventMission in MissionManager.Instance.eventMissions)
		{
			eventMission.GetAllUnfinalisedObjectives(list);
		}
		return list;
	}

	/// <summary>
	/// Already-complete challenges are skipped entirely, so they are not finalised here.
	/// </summary>
	private void DebugCompleteChallenges(List<Challenge> challenges)
	{
		foreach (Challenge challenge in challenges)
		{
			if (!challenge.IsComplete)
			{
				challenge.Complete();
				challenge.IsFinalised = true;
			}
		}
	}

	private void DebugCompleteChallenges(ItemSet itemSet)
	{
		foreach (Item item in itemSet.items)
		{
			DebugCompleteChallenges(item.challenges);
		}
	}

	private void DebugCompleteChallenges()
	{
		foreach (ItemSet itemSet in ItemManager.Instance.itemSets)
		{
			DebugCompleteChallenges(itemSet);
		}
		foreach (Mission mainMission in MissionManager.Instance.mainMissions)
		{
			DebugCompleteChallenges(mainMission.challenges);
			// int.MinValue marks that no unfinished medal has been seen yet. The score kept is the
			// one IsScoreBetter ranks above the current pick under the mission's Sorting.
			int bestMedalScore = int.MinValue;
			foreach (MissionMedal medal in mainMission.medals)
			{
				if (!medal.IsComplete && (bestMedalScore == int.MinValue || LeaderboardUtils.IsScoreBetter(mainMission.Sorting, bestMedalScore, medal.score)))
				{
					bestMedalScore = medal.score;
				}
				// Every medal is finalised, including medals that were already complete.
				medal.IsFinalised = true;
			}
			// If at least one medal was unfinished, the chosen score is added as a local-player
			// leaderboard entry for the mission.
			if (bestMedalScore != int.MinValue)
			{
				SaveGameLeaderboardEntry entry = SaveGameManager.GenerateLeaderboardEntry(SaveGameManager.LocalPlayerAvatar.iconName, SaveGameManager.LocalPlayerName, bestMedalScore);
				SaveGameManager.AddLeaderboardEntry(mainMission.MissionId, entry);
			}
			List<MissionStartingMount> startingMounts = mainMission.startingMounts;
			foreach (MissionStartingMount missionStartingMount in startingMounts)
			{
				missionStartingMount.IsFinalised = true;
			}
		}
		// Rebuilds the star totals after the forced completions.
		CountStars();
	}

	public void DebugCompleteAll()
	{
		DebugCompleteChallenges();
		DebugRefresh();
	}

	public void DebugCompleteCurrentLevel(bool finalise)
	{
		List<Challenge> list = Mission.Instance.GenerateChallengeList();
		// Example: starsToComplete 5 with 3 stars held gives 2, so two challenges are completed.
		// Each completion counts as one, whatever the challenge's rewardStars.
		int missingStars = RankManager.Instance.CurrentRankDescriptor.starsToComplete - RankManager.Instance.StarsForCurrentRank;
		while (missingStars-- > 0 && list.Count > 0)
		{
			list[0].Complete();
			if (finalise)
			{
				list[0].IsFinalised = true;
			}
			list.RemoveAt(0);
			// When the list runs out it is regenerated. If the regenerated list is empty, the loop
			// condition stops the loop.
			if (list.Count == 0)
			{
				list = Mission.Instance.GenerateChallengeList();
			}
		}
		DebugRefresh();
	}

	public void DebugCompleteCurrentMission(bool finalise)
	{
		List<Challenge> challenges = Mission.Instance.challenges;
		for (int i = 0; i < challenges.Count; i++)
		{
			if (!challenges[i].IsComplete)
			{
				challenges[i].Complete();
			}
			// Finalising applies to every challenge of the mission, including ones that were
			// already complete.
			if (finalise)
			{
				challenges[i].IsFinalised = true;
			}
		}
		DebugRefresh();
	}

	public void DebugCompleteNextChallenge(bool finalise)
	{
		List<Challenge> list = Mission.Instance.GenerateChallengeList();
		// Nothing happens, not even a refresh, when there is no challenge to complete.
		if (list.Count > 0)
		{
			list[0].Complete();
			if (finalise)
			{
				list[0].IsFinalised = true;
			}
			DebugRefresh();
		}
	}

	public void DebugRefresh()
	{
		RankManager.Instance.Load();
		ItemManager.Instance.Load(true);
		MissionManager.Instance.Load();
		GUIScreenManager.SetScreen<GUIScreen_TitleLoad>();
	}

	private void Awake()
	{
		Instance = this;
	}
}
