// Online: save sync, login retry, events, scores and friends, against a game server of the test's own.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class OnlineTests : GameTest
{
	readonly GameServer m_server = new GameServer();

	// A start of the game (a new process) with its data folder, against the server at url
	void Start(string url, string folder)
	{
		MainScene.Shutdown();
		Environment.SetEnvironmentVariable("ONLINE_SERVER_URL", url);
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Directory.CreateDirectory(Path.Combine(m_dataPath, folder)).FullName);
		EngineLoop.Reset();
		MainScene.Build();
	}

	// The mission's global board as the game loads it
	static OnlineLeaderboard GlobalBoard(string mission)
	{
		OnlineLeaderboard board = null;
		LeaderboardGroup group = LeaderboardManager.Instance.GetLeaderboardGroup(mission);
		group.GlobalLeaderboardLoaded += (b, best, rank, result) => board = b;
		group.LoadLeaderboard(LeaderboardScope.Global);
		return board;
	}

	void Run(Action test)
	{
		m_server.Start(0);
		try
		{
			test();
		}
		finally
		{
			MainScene.Shutdown();
			Environment.SetEnvironmentVariable("ONLINE_SERVER_URL", null);
			m_server.Stop();
		}
	}

	[Fact]
	public void ARunUploadsSaveAndProfileAndAFreshFolderGetsTheSaveBack()
	{
		Run(() =>
		{
			Start(m_server.Url, "first");
			Play(Intro);
			Play("tap notNowButton", "back", "wait 3");
			// on to the map: the hub syncs
			Play("tap button", "wait 5", "back", "wait 3");
			// the server holds the save as the run left it, and the profile
			GameServer.Player player = m_server.Players[0];
			SaveGame held = new SaveGame();
			Assert.True(held.Load(player.Save));
			Assert.Equal(1, held.GetProperty("has_shown_intro"));
			Assert.Equal(RankManager.Instance.CurrentRank, player.Rank);

			Start(m_server.Url, "second");
			Play("wait 8");
			// the save came back: its id and its progress, so the intro is not played again
			Assert.Equal(player.Id, SaveGameManager.CurrentSaveGame.Id);
			Assert.Equal(1, SaveGameManager.GetProperty("has_shown_intro"));
			Assert.IsNotType<GUIScreen_Tutorials>(GUIScreenManager.CurrentScreen);
		});
	}

	[Fact]
	public void ALocalSaveOfAnotherIdShowsTheConflictAndTakesTheServersSave()
	{
		Run(() =>
		{
			Start(m_server.Url, "device");
			Play(Intro);
			Play("tap notNowButton", "back", "wait 3");
			// the save on disk becomes another player's
			string path = Path.Combine(m_dataPath, "device", "default.savegame");
			SaveGame other = new SaveGame();
			other.Load(path);
			other.SetId("someone-else");
			other.Save(path);

			Start(m_server.Url, "device");
			bool shown = false;
			for (int i = 0; i < 15; i++)
			{
				Play("wait 1");
				shown |= GUIScreenManager.IsScreenInStack(GUIScreen.Get<GUIScreen_SaveGameConflict>());
			}
			Assert.True(shown);
			// the screen offers no choice: it keeps the server's save, on disk too
			Assert.Equal(m_server.Players[0].Id, SaveGameManager.CurrentSaveGame.Id);
			other.Load(path);
			Assert.Equal(m_server.Players[0].Id, other.Id);
		});
	}

	[Fact]
	public void WithTheServerDownTheTitleComesUpAndLoginIsRetriedOnceItIsUp()
	{
		Run(() =>
		{
			string url = m_server.Url;
			m_server.Stop();
			Start(url, "device");
			List<OnlineClient.Result> failures = new List<OnlineClient.Result>();
			OnlineManager.Instance.LoginFailed += failures.Add;
			// the launcher gives the login its time first
			Play("wait 10");
			Play(Intro);
			Play("tap notNowButton", "back", "wait 3");
			Assert.IsType<GUIScreen_Title>(GUIScreenManager.CurrentScreen);
			Assert.False(OnlineManager.Instance.IsLoggedIn);
			Assert.Contains(OnlineClient.Result.CouldNotConnect, failures);

			m_server.Start(new Uri(url).Port);
			Play("wait 6");
			Assert.True(OnlineManager.Instance.IsLoggedIn);
		});
	}

	[Fact]
	public void AfterAServerErrorTheLoginIsTriedAgainOnceTheBlockEnds()
	{
		Run(() =>
		{
			m_server.Maintenance = true;
			Start(m_server.Url, "device");
			List<OnlineClient.Result> failures = new List<OnlineClient.Result>();
			OnlineManager.Instance.LoginFailed += failures.Add;
			Play(Intro);
			Play("tap notNowButton", "back", "wait 3");
			Assert.Equal(new[] { OnlineClient.Result.Maintenance }, failures);
			Assert.False(OnlineManager.Instance.IsLoggedIn);

			// the block (60 s) ends: the login, then the save and the profile
			m_server.Maintenance = false;
			Play("wait 20");
			Assert.True(OnlineManager.Instance.IsLoggedIn);
			Assert.NotNull(m_server.Players[0].Save);
			Assert.Equal(RankManager.Instance.CurrentRank, m_server.Players[0].Rank);
		});
	}

	[Fact]
	public void AStartWithTheSameDataFolderMeetsTheSameServerAndBoards()
	{
		// the host's own server stand-in
		MainScene.Build();
		try
		{
			Play(Intro);
			// on to the map: the hub syncs the save and the profile
			Play("tap notNowButton", "back", "wait 3", "tap button", "wait 5", "back", "wait 3");
			const string mission = "Mission_Event_YetiRun";
			SaveGameManager.AddLeaderboardEntry(mission, SaveGameManager.GenerateLeaderboardEntry("yeti", "Sven", 900));
			string id = OnlineManager.Instance.Player.id;

			// a new start: the same player, with the profile it sent, and its best on the board
			MainScene.Shutdown();
			EngineLoop.Reset();
			MainScene.Build();
			Play("wait 8");
			Assert.Equal(id, OnlineManager.Instance.Player.id);
			Assert.Equal(RankManager.Instance.CurrentRank, OnlineManager.Instance.Player.rank);
			OnlineLeaderboard board = GlobalBoard(mission);
			Assert.Equal(1, board.EntryCount);
			Assert.Equal(900, board.GetEntry(0).Score);
		}
		finally
		{
			MainScene.Shutdown();
		}
	}

	[Fact]
	public void TheHubAfterARunLoadsTheServersEventsAndNews()
	{
		// the host's own server stand-in, with its event
		MainScene.Build();
		try
		{
			List<OnlineEvent> loaded = null;
			OnlineClient.Result eventsResult = OnlineClient.Result.Unknown, newsResult = OnlineClient.Result.Unknown;
			MissionManager.Instance.EventsLoaded += (events, result) => { loaded = events; eventsResult = result; };
			OnlineManager.Instance.NewsItemsLoaded += result => newsResult = result;
			Play(Intro);
			Play("tap notNowButton", "back", "wait 3");
			// a run's start left online requests open
			Assert.Equal(OnlineClient.Result.OK, newsResult);
			Assert.Equal(OnlineClient.Result.OK, eventsResult);
			OnlineEvent evt = Assert.Single(loaded);
			Assert.True(evt.IsOpen);
			Assert.Equal("Mission_Event_YetiRun", evt.Mission.name);
		}
		finally
		{
			MainScene.Shutdown();
		}
	}

	[Fact]
	public void ABestScoreReachesTheGlobalBoardBestFirstAndIsMarkedSubmitted()
	{
		Run(() =>
		{
			Start(m_server.Url, "device");
			Play("wait 8");
			const string mission = "Mission_Event_YetiRun";
			// another device's best
			KTPlayLeaderboard.KTPlayLeaderboard.ReportScore(GameTools.GetKTLeaderBoardID(mission), 5000, "rival", "Rival", null, e => { });
			// as a run's end enters its scores
			SaveGameManager.AddLeaderboardEntry(mission, SaveGameManager.GenerateLeaderboardEntry("yeti", "Sven", 600));
			SaveGameManager.AddLeaderboardEntry(mission, SaveGameManager.GenerateLeaderboardEntry("yeti", "Sven", 900));
			Assert.True(((SaveGameLeaderboardEntry)SaveGameManager.GetLeaderboard(mission).GetEntry(0)).IsSubmitted);

			OnlineLeaderboard board = GlobalBoard(mission);
			Assert.Equal(2, board.EntryCount);
			Assert.Equal(5000, board.GetEntry(0).Score);
			Assert.Equal(OnlineManager.Instance.Player.id, board.GetEntry(1).PlayerId);
			Assert.Equal(900, board.GetEntry(1).Score);
		});
	}

	[Fact]
	public void AFriendFoundThroughTwoAccountsIsListedOnce()
	{
		Run(() =>
		{
			GameServer.Player friend = new GameServer.Player { Id = "friend" };
			friend.Accounts["facebook"] = new GameServer.Account { Id = "fb-friend" };
			friend.Accounts["google"] = new GameServer.Account { Id = "g-friend" };
			m_server.Players.Add(friend);
			Start(m_server.Url, "device");
			Play("wait 8");
			foreach (string[] a in new[] { new[] { "facebook", "fb-friend" }, new[] { "google", "g-friend" } })
			{
				OnlineAccount account = new GameObject(a[0]).AddComponent<OnlineAccount>();
				account.accountType = a[0];
				account.AccountId = "me-" + a[0];
				account.FriendAccountIds.Add(a[1]);
				account.Link(false);
			}
			Play("wait 2");
			OnlinePlayer found = Assert.Single(OnlineManager.Instance.FriendPlayers);
			Assert.Equal("friend", found.id);
		});
	}

	[Fact]
	public void AMergeThatOnlyAddsEntriesCountsAsAChange()
	{
		SaveGame remote = new SaveGame();
		SaveGame local = new SaveGame();
		local.SetChallengeValue("die_three_times", 2);
		local.CreateMission("level_1", LeaderboardUnits.Point, LeaderboardSorting.Descending);
		local.CreateMedal("level_1", "gold");
		local.AddLeaderboardEntry("level_1", new SaveGameLeaderboardEntry("icon", "Bob", 500));
		remote.ClearIsModified();
		remote.ApplyLocalChanges(local);
		Assert.True(remote.IsModified);
		Assert.Equal(2, remote.GetChallengeValue("die_three_times"));
		// the added mission is the remote's own: its medal and entry change there alone
		remote.SetMedalIsFinalised("level_1", "gold", true);
		remote.SetHighScoreSubmitted("level_1", 500);
		Assert.False(local.GetMedalIsFinalised("level_1", "gold"));
		Assert.False(((SaveGameLeaderboardEntry)local.GetLeaderboard("level_1").GetEntry(0)).IsSubmitted);
	}
}
