/*
 * Keeps one mission's leaderboards: a local board built from save-game entries, dummy scores and
 * unfinalised medals, plus online friends and global boards. Loading is a chain held in
 * m_loadState: friends board, then rank prediction for the personal best, then global board. Each
 * completion callback records its result, advances the state and calls LoadNext for the next step.
 * Results and errors reach listeners through the three public delegates. ClearCachedData drops all
 * cached boards and resets the chain so the next request starts again.
 */
using System;
using UnityEngine;

public class LeaderboardGroup
{
	public delegate void LocalLeaderboardLoadedDelegate(ILeaderboard leaderboard);

	public delegate void FriendsLeaderboardLoadedDelegate(OnlineLeaderboard leaderboard, ILeaderboardEntry personalBest, OnlineClient.Result result);

	public delegate void GlobalLeaderboardLoadedDelegate(OnlineLeaderboard leaderboard, ILeaderboardEntry personalBest, int predictedRank, OnlineClient.Result result);

	/// <summary>
	/// Member order matters because LoadLeaderboard and HandleError compare states with &gt; and
	/// &lt;=.
	/// </summary>
	private enum LoadState
	{
		None,
		LoadingFriends,
		LoadedFriends,
		LoadingPredictedRank,
		LoadedPredictedRank,
		LoadingGlobal
	}

	public LocalLeaderboardLoadedDelegate LocalLeaderboardLoaded;

	public FriendsLeaderboardLoadedDelegate FriendsLeaderboardLoaded;

	public GlobalLeaderboardLoadedDelegate GlobalLeaderboardLoaded;

	private string m_missionId;

	private Mission m_missionPrefab;

	private string m_name;
	private string m_iconName;

	private LeaderboardUnits m_units;
	private LeaderboardSorting m_sorting;

	private ILeaderboard m_localLeaderboard;

	private OnlineLeaderboard m_friendsLeaderboard;
	/// <summary>
	/// Seeded from the save game in the constructor and replaced after the friends load if a better
	/// score is found.
	/// </summary>
	private ILeaderboardEntry m_personalBest;
	/// <summary>
	/// Rounded up from the prediction task and kept at its last value when prediction fails or is
	/// skipped.
	/// </summary>
	private int m_predictedRank;

	private OnlineLeaderboard m_globalLeaderboard;

	private LoadState m_loadState;
	/// <summary>
	/// Passed to the rank prediction task and set by ClearCachedData.
	/// </summary>
	private bool m_clearPredictedRankCache;

	public string MissionId
	{
		get { return m_missionId; }
	}

	public string Name
	{
		get { return m_name; }
	}

	public string IconName
	{
		get { return m_iconName; }
	}

	public LeaderboardUnits Units
	{
		get { return m_units; }
	}

	public LeaderboardSorting Sorting
	{
		get { return m_sorting; }
	}

	public int PersonalBestScore
	{
		get { return m_personalBest != null ? m_personalBest.Score : 0; }
	}

	public LeaderboardGroup(string missionId, Mission missionPrefab, string name, string iconName, LeaderboardUnits units, LeaderboardSorting sorting)
	{
		m_missionId = missionId;
		m_missionPrefab = missionPrefab;

		m_name = name;
		m_iconName = iconName;

		m_units = units;
		m_sorting = sorting;

		// Both online boards are only created here; nothing is fetched until Load is called on
		// them.
		m_friendsLeaderboard = new OnlineLeaderboard(missionId, units, LeaderboardScope.Friends, OnFriendsLeaderboardLoaded);
		m_globalLeaderboard = new OnlineLeaderboard(missionId, units, LeaderboardScope.Global, OnGlobalLeaderboardLoaded);

		SaveGameLeaderboard saveGameLeaderboard = SaveGameManager.GetLeaderboard(m_missionId);

		// The first save-game entry is taken as the personal best; an empty or missing save board
		// leaves it null.
		if (saveGameLeaderboard != null && saveGameLeaderboard.EntryCount > 0)
		{
			m_personalBest = saveGameLeaderboard.GetEntry(0);
		}
	}

	public void LoadLeaderboard(LeaderboardScope scope)
	{
		switch (scope)
		{
			case LeaderboardScope.Friends:
			{
				// Any state past LoadingFriends means the friends board is already held, so it is
				// reported at once with OK instead of reloaded; otherwise LoadNext starts the load
				// only from None.
				if (m_loadState > LoadState.LoadingFriends)
				{
					if (FriendsLeaderboardLoaded != null)
					{
						FriendsLeaderboardLoaded(m_friendsLeaderboard, m_personalBest, OnlineClient.Result.OK);
					}
				}
				else
				{
					LoadNext();
				}

				break;
			}
			// From None this sets LoadingFriends and loads the global board directly;
			// LoadedFriends runs rank prediction, LoadedPredictedRank loads the global board, and
			// other states do nothing.
			case LeaderboardScope.Global:
			{
				// Load global scores
				if (m_loadState == LoadState.None)
				{
					m_loadState = LoadState.LoadingFriends;
					m_globalLeaderboard.Load();
				}
				else if (m_loadState == LoadState.LoadedFriends)
				{
					LoadPredictedRank();
				}
				else if (m_loadState == LoadState.LoadedPredictedRank)
				{
					LoadNext();
				}

				break;
			}
			default:
			{
				// Every other scope is answered synchronously from the local board.
				if (LocalLeaderboardLoaded != null)
				{
					LocalLeaderboardLoaded(GetLocalLeaderboard());
				}

				break;
			}
		}
	}

	public ILeaderboard GetLocalLeaderboard()
	{
		// Built lazily and reused until ClearCachedData clears it.
		if (m_localLeaderboard == null)
		{
			m_localLeaderboard = GenerateLocalLeaderboard();
		}

		return m_localLeaderboard;
	}

	// Clears all cached leaderboards
	public void ClearCachedData()
	{
		m_localLeaderboard = null;

		if (m_friendsLeaderboard != null)
		{
			m_friendsLeaderboard.ClearCachedData();
		}

		if (m_globalLeaderboard != null)
		{
			m_globalLeaderboard.ClearCachedData();
		}

		// Resetting to None makes the next request start again from the friends load.
		m_loadState = LoadState.None;
		m_clearPredictedRankCache = true;
	}

	private ILeaderboard GenerateLocalLeaderboard()
	{
		SaveGameLeaderboard leaderboard = SaveGameManager.GetLeaderboard(m_missionId);

		// Missions without a leaderboard return the save-game board as is, which may be null.
		if (m_missionPrefab.HasLeaderboard)
		{
			CustomDataLeaderboard combinedBoard = new CustomDataLeaderboard(m_units, m_sorting);

			if (leaderboard != null)
			{
				leaderboard.ForEach(e => combinedBoard.AddEntry(new CustomDataLeaderboardEntry(LeaderboardEntryCategory.SaveGame, e.IconName, e.PlayerId, e.PlayerName, e.Score, null)));
			}

			foreach (Mission.DummyScore dummyScore in m_missionPrefab.dummyScores)
			{
				combinedBoard.AddEntry(new CustomDataLeaderboardEntry(LeaderboardEntryCategory.Dummy, dummyScore.iconName, string.Empty, GUIUtils.GetTermTranslation(dummyScore.displayName), dummyScore.score, null));
			}

			foreach (MissionMedal medal in m_missionPrefab.medals)
			{
				// Only unfinalised medals are added, as targets to beat.
				if (!medal.IsFinalised)
				{
					combinedBoard.AddEntry(new CustomDataLeaderboardEntry(LeaderboardEntryCategory.Medal, medal.IconName, string.Empty, GUIUtils.GetTermTranslation(medal.Description), medal.score, medal));
				}
			}

			// Entries are ranked, then cut to 10; for example 6 saved, 3 dummy and 2 medal entries
			// make 11, so the last one after sorting is dropped.
			combinedBoard.Sort();
			combinedBoard.Trim(10);

			return combinedBoard;
		}

		return leaderboard;
	}

	private void LoadNext()
	{
		// Advances one step from a loaded state; the Loading states fall through, so a call while
		// a request is pending does nothing.
		switch (m_loadState)
		{
			case LoadState.None:
			{
				m_loadState = LoadState.LoadingFriends;
				m_friendsLeaderboard.Load();
				break;
			}
			case LoadState.LoadedFriends:
			{
				m_loadState = LoadState.LoadingPredictedRank;
				LoadPredictedRank();
				break;
			}
			case LoadState.LoadedPredictedRank:
			{
				m_loadState = LoadState.LoadingGlobal;
				m_globalLeaderboard.Load();
				break;
			}
		}
	}

	private void OnFriendsLeaderboardLoaded(OnlineLeaderboard leaderboard, OnlineClient.Result result)
	{
		if (result == OnlineClient.Result.OK)
		{
			m_friendsLeaderboard = leaderboard;
			m_loadState = LoadState.LoadedFriends;

			// Without a personal best, the online manager's last player id is used to find the
			// player's row.
			string playerId = (m_personalBest != null) ? m_personalBest.PlayerId : OnlineManager.Instance.LastPlayerId;

			// Try loading personal best from save game leaderboard first
			SaveGameLeaderboard saveLeaderboard = SaveGameManager.GetLeaderboard(leaderboard.Id);

			// A save-game entry replaces the current personal best and supplies the id to search
			// for.
			if (saveLeaderboard != null && saveLeaderboard.EntryCount > 0)
			{
				m_personalBest = saveLeaderboard.GetEntry(0);
				playerId = m_personalBest.PlayerId;
			}

			ILeaderboardEntry entry = leaderboard.FindEntry(e => e.PlayerId == playerId);

			// If the online leaderboard has a better score (in case we wiped our save), update personal best
			if (entry != null)
			{
				// The online row wins only if it is better for this sorting; for example,
				// Descending with 900 saved and 1200 online picks the online row.
				if (m_personalBest == null || m_sorting.IsScoreBetter(entry.Score, m_personalBest.Score))
				{
					m_personalBest = entry;
				}
			}

			if (FriendsLeaderboardLoaded != null)
			{
				FriendsLeaderboardLoaded(leaderboard, m_personalBest, result);
			}

			// Continues the chain into rank prediction.
			LoadNext();
		}
		else
		{
			// HandleError runs while the state is still LoadingFriends, so the friends delegate is
			// also told of the failure.
			HandleError(result);
			m_loadState = LoadState.None;
		}
	}

	private void LoadPredictedRank()
	{
		// Calculate the predicted rank for the current player
		if (m_personalBest != null)
		{
			m_loadState = LoadState.LoadingPredictedRank;
			OnlineManager.Instance.AddTask(new OnlineTask_RankPrediction(MissionId, m_personalBest.Score, m_clearPredictedRankCache), OnRankPredictionTaskFinished);
		}
		else
		{
			m_loadState = LoadState.LoadedPredictedRank;
			LoadNext();
		}
	}

	private void OnRankPredictionTaskFinished(OnlineTask task)
	{
		OnlineTask_RankPrediction rankPredictionTask = (OnlineTask_RankPrediction)task;

		if (task.LastResult == OnlineClient.Result.OK)
		{
			m_loadState = LoadState.LoadedPredictedRank;
			// Rounded up, so a predicted 12.3 becomes rank 13.
			m_predictedRank = Mathf.CeilToInt(rankPredictionTask.Rank);
		}
		else
		{
			HandleError(task.LastResult);
			m_loadState = LoadState.LoadedFriends;
		}

		// Whatever the result, the chain moves on to the global load.
		m_loadState = LoadState.LoadedPredictedRank;
		LoadNext();
	}

	private void OnGlobalLeaderboardLoaded(OnlineLeaderboard leaderboard, OnlineClient.Result result)
	{
		if (result == OnlineClient.Result.OK)
		{
			m_globalLeaderboard = leaderboard;
			// Back to None, so the next friends request reloads from the start.
			m_loadState = LoadState.None;

			if (GlobalLeaderboardLoaded != null)
			{
				GlobalLeaderboardLoaded(m_globalLeaderboard, m_personalBest, m_predictedRank, result);
			}
		}
		else
		{
			HandleError(result);
			// Left at LoadedPredictedRank so the next global request retries only the global load.
			m_loadState = LoadState.LoadedPredictedRank;
		}
	}

	private void HandleError(OnlineClient.Result result)
	{
		// Friends listeners hear only of errors up to the friends stage; global listeners hear of
		// every error, including friends and rank failures.
		if (m_loadState <= LoadState.LoadingFriends && FriendsLeaderboardLoaded != null)
		{
			FriendsLeaderboardLoaded(m_friendsLeaderboard, m_personalBest, result);
		}

		if (GlobalLeaderboardLoaded != null)
		{
			GlobalLeaderboardLoaded(m_globalLeaderboard, m_personalBest, m_predictedRank, result);
		}
	}
}
