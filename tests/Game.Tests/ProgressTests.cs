// Progress kept in the save game: local leaderboards, challenges counting up, ranks from stars.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests for progress kept in the save game, on a fresh save loaded through the inherited
/// LoadSaveGame. Each test builds missions, medals, challenges and items with Make, writes state
/// through SaveGameManager, then checks what the game code derives from that state: local
/// leaderboard order, medal completion, count challenge progress, ranks from stars and item
/// unlocks.
/// </summary>
public class ProgressTests : GameTest
{
	/// <summary>
	/// Builds a medal whose score is the threshold tested against the mission's best leaderboard
	/// score; its name also serves as its description.
	/// </summary>
	static MissionMedal Medal(Mission mission, string name, int score)
	{
		MissionMedal medal = Make<MissionMedal>(name);
		medal.mission = mission;
		medal.score = score;
		medal.description = name;
		return medal;
	}

	/// <summary>
	/// Builds a challenge that counts player deaths up to the given target, with the given
	/// persistent mode and an empty set of tip messages.
	/// </summary>
	static Challenge_Die DieChallenge(string name, int count, Challenge_Count.PersistentMode mode)
	{
		Challenge_Die challenge = Make<Challenge_Die>(name);
		challenge.countRequirements = new Challenge_Count.CountRequirements { count = count, persistentMode = mode };
		challenge.tipMessages = new Challenge.TipMessages();
		return challenge;
	}

	[Fact]
	public void LocalLeaderboardKeepsTheBestTenByTheMissionsSorting()
	{
		LoadSaveGame();
		SaveGameManager.CreateMission("timed", LeaderboardUnits.Second, LeaderboardSorting.Ascending);
		// Scores from 12 down to 1 are each better than every earlier one on an ascending board,
		// so every add is accepted. After ten adds the board holds 12 to 3; adding 2 drops 12, and
		// adding 1 drops 11, leaving 1 to 10.
		for (int score = 12; score >= 1; score--)
		{
			Assert.True(SaveGameManager.AddLeaderboardEntry("timed", SaveGameManager.GenerateLeaderboardEntry("yeti", "Sven", score)));
		}
		SaveGameLeaderboard board = SaveGameManager.GetLeaderboard("timed");
		Assert.Equal(SaveGameLeaderboard.MaxEntries, board.EntryCount);
		Assert.Equal(1, board.GetEntry(0).Score);
		Assert.Equal(10, board.GetEntry(9).Score);
		// Adding an entry to a mission never created is refused.
		Assert.False(SaveGameManager.AddLeaderboardEntry("unknown", SaveGameManager.GenerateLeaderboardEntry("yeti", "Sven", 1)));
	}

	[Fact]
	public void LeaderboardGroupRanksOwnScoresDummiesAndMedalsStillToEarn()
	{
		LoadSaveGame();
		Mission mission = Make<Mission_DistanceChallenge>("peaks");
		mission.dummyScores = new[] { new Mission.DummyScore { displayName = "Yeti", score = 500, iconName = "yeti" } };
		mission.medals = new List<MissionMedal> { Medal(mission, "gold", 800), Medal(mission, "silver", 300) };
		SaveGameManager.CreateMission("peaks", LeaderboardUnits.Metre, LeaderboardSorting.Descending);
		SaveGameManager.CreateMedal("peaks", "gold");
		SaveGameManager.SetMedalIsFinalised("peaks", "gold", true);
		SaveGameManager.AddLeaderboardEntry("peaks", SaveGameManager.GenerateLeaderboardEntry("penguin", "Sven", 200));
		// Own scores are 200 and 600. Gold is finalised; silver has no save record.
		SaveGameManager.AddLeaderboardEntry("peaks", SaveGameManager.GenerateLeaderboardEntry("penguin", "Sven", 600));

		// The group's local board merges the save game's entries, the mission's dummy scores and
		// its medals. Gold (800) is finalised and is left out, while silver (300) is listed even
		// though 600 beats it.
		LeaderboardGroup group = new LeaderboardGroup("peaks", mission, "Peaks", "icon", LeaderboardUnits.Metre, LeaderboardSorting.Descending);
		ILeaderboard board = group.GetLocalLeaderboard();

		// With descending sorting, the personal best is the higher of the two own scores.
		Assert.Equal(600, group.PersonalBestScore);
		var ranked = new List<string>();
		for (int i = 0; i < board.EntryCount; i++)
		{
			ILeaderboardEntry e = board.GetEntry(i);
			ranked.Add(e.Category + " " + e.PlayerName + " " + e.Score);
		}
		Assert.Equal(new[] { "SaveGame Sven 600", "Dummy Yeti 500", "Medal silver 300", "SaveGame Sven 200" }, ranked);
	}

	[Fact]
	public void CountChallengeCompletesAtItsTargetFromTheEventsItHears()
	{
		LoadSaveGame();
		Challenge_Die challenge = DieChallenge("die_three_times", 3, Challenge_Count.PersistentMode.MultipleRuns);
		int completions = 0;
		// Counts completion callbacks, so the test can check the challenge completes exactly once.
		challenge.OnChallengeComplete = c => completions++;
		// Mission.PlayerKilled is a static delegate that the test invokes directly to simulate
		// deaths.
		challenge.gameObject.SetActive(true);
		challenge.Load();

		Mission.PlayerKilled();
		Mission.PlayerKilled();
		Assert.False(challenge.IsComplete);
		// Progress is written to the save under the challenge's name after each death, so the
		// count stands at 2 of 3 here.
		Assert.Equal(2, SaveGameManager.GetChallengeValue("die_three_times"));
		Assert.False(challenge.IsNew);

		Mission.PlayerKilled();
		Assert.True(challenge.IsComplete);
		Assert.Equal(1, completions);
		// On completion the challenge deactivates its own GameObject.
		Assert.False(challenge.gameObject.activeSelf);
		// once complete it stops listening
		Assert.Null(Mission.PlayerKilled);
	}

	[Fact]
	public void CountChallengeResumesSavedProgressOnlyAcrossMultipleRuns()
	{
		LoadSaveGame();
		// Both challenges start with a saved value of 2.
		SaveGameManager.SetChallengeValue("die_across_runs", 2);
		SaveGameManager.SetChallengeValue("die_in_one_run", 2);
		Challenge_Die across = DieChallenge("die_across_runs", 3, Challenge_Count.PersistentMode.MultipleRuns);
		Challenge_Die single = DieChallenge("die_in_one_run", 3, Challenge_Count.PersistentMode.SingleRun);
		across.Load();
		single.Load();

		// Only the MultipleRuns challenge resumes from the saved value; the SingleRun one starts
		// its count at 0.
		Assert.Equal(2, across.Count);
		Assert.Equal(0, single.Count);
		// The SingleRun challenge still reports its saved best, 2 of 3, as a ratio of about
		// 0.6667, compared to four decimal places.
		Assert.Equal(2f / 3f, single.BestCompletionRatio, 4);

		// one more death completes the resumed count, not the single-run one
		across.gameObject.SetActive(true);
		single.gameObject.SetActive(true);
		Mission.PlayerKilled();
		Assert.True(across.IsComplete);
		Assert.False(single.IsComplete);
		// The SingleRun count reaches only 1 this run, and its saved value stays at 2.
		Assert.Equal(2, SaveGameManager.GetChallengeValue("die_in_one_run"));
	}

	[Fact]
	public void RankManagerCountsFinalisedStarsIntoRanksAndReappliesKeys()
	{
		LoadSaveGame();
		Mission mission = Make<Mission_DistanceChallenge>("peaks");
		mission.medals = new List<MissionMedal> { Medal(mission, "gold", 800), Medal(mission, "silver", 300) };
		Challenge_Die twoStars = DieChallenge("die_twice", 2, Challenge_Count.PersistentMode.SingleRun);
		twoStars.rewardStars = 2;
		mission.challenges = new List<Challenge> { twoStars, DieChallenge("die_once", 1, Challenge_Count.PersistentMode.SingleRun) };
		Item hat = Make<Item>("hat");
		hat.challenges = new List<Challenge> { DieChallenge("die_in_hat", 1, Challenge_Count.PersistentMode.SingleRun) };
		ItemSet hats = Make<ItemSet>("hats");
		hats.items.Add(hat);

		// ChallengeManager counts challenges from missions and from items in item sets, so
		// die_in_hat is counted through the hat item.
		new GameObject("ItemManager").AddComponent<ItemManager>().itemSets.Add(hats);
		new GameObject("MissionManager").AddComponent<MissionManager>().mainMissions = new List<Mission> { mission };
		new GameObject("ChallengeManager").AddComponent<ChallengeManager>();
		RankManager ranks = new GameObject("RankManager").AddComponent<RankManager>();
		Reward_Key key2 = Make<Reward_Key>("key2");
		key2.keyName = "rank2_key";
		Reward_Key key3 = Make<Reward_Key>("key3");
		key3.keyName = "rank3_key";
		ranks.rankDescriptors = new[] {
			new RankManager.RankDescriptor { rewards = new Reward[0] },
			new RankManager.RankDescriptor { rewards = new Reward[] { key2 } },
			new RankManager.RankDescriptor { rewards = new Reward[] { key3 } },
		};

		// stars: gold 1, die_twice 2, die_in_hat 1; silver and die_once not finalised
		SaveGameManager.CreateMission("peaks", LeaderboardUnits.Metre, LeaderboardSorting.Descending);
		SaveGameManager.CreateMedal("peaks", "gold");
		SaveGameManager.SetMedalIsFinalised("peaks", "gold", true);
		SaveGameManager.SetChallengeIsFinalised("die_twice", true);
		SaveGameManager.SetChallengeIsFinalised("die_in_hat", true);
		int loaded = 0;
		// OnLoaded is static, so the finally block clears it to stop the handler outliving this
		// test.
		RankManager.OnLoaded = () => loaded++;
		try
		{
			ranks.Load();
		}
		finally
		{
			RankManager.OnLoaded = null;
		}

		// Maximum stars: the two medals at 1 each, die_twice at 2, and die_once and die_in_hat at
		// 1 each, for 6. Current stars: gold 1, die_twice 2 and die_in_hat 1, for 4.
		Assert.Equal(6, ChallengeManager.Instance.TotalMaxStars);
		Assert.Equal(4, ChallengeManager.Instance.TotalCurrentStars);
		// three stars make rank 2, one carries over
		Assert.Equal(2, ranks.CurrentRank);
		Assert.Equal(1, ranks.StarsForCurrentRank);
		// Reaching rank 2 applies rank 2's key reward as a save property with value 1; rank 3 is
		// not reached, so its key is never set.
		Assert.Equal(1, SaveGameManager.GetProperty("rank2_key"));
		Assert.False(SaveGameManager.HasProperty("rank3_key"));
		Assert.Equal(1, loaded);
	}

	[Fact]
	public void MedalIsEarnedWhenTheBestScoreBeatsItByTheBoardsSorting()
	{
		LoadSaveGame();
		Mission peaks = Make<Mission_DistanceChallenge>("peaks");
		MissionMedal gold = Medal(peaks, "gold", 800);
		MissionMedal silver = Medal(peaks, "silver", 300);
		// Before the mission has a leaderboard, the medal is not complete.
		Assert.False(silver.IsComplete);
		SaveGameManager.CreateMission("peaks", LeaderboardUnits.Metre, LeaderboardSorting.Descending);
		SaveGameManager.AddLeaderboardEntry("peaks", SaveGameManager.GenerateLeaderboardEntry("penguin", "Sven", 600));
		// On a descending board the best score, 600, beats silver's 300 but not gold's 800.
		Assert.False(gold.IsComplete);
		Assert.True(silver.IsComplete);

		// on a timed board the lower score is the better one
		Mission timed = Make<Mission_DistanceChallenge>("timed");
		SaveGameManager.CreateMission("timed", LeaderboardUnits.Second, LeaderboardSorting.Ascending);
		SaveGameManager.AddLeaderboardEntry("timed", SaveGameManager.GenerateLeaderboardEntry("penguin", "Sven", 45));
		// The best time of 45 beats bronze's 60 but not gold's 30.
		Assert.True(Medal(timed, "bronze", 60).IsComplete);
		Assert.False(Medal(timed, "gold", 30).IsComplete);
	}

	[Fact]
	public void ItemUnlocksByRankAndRequiredItemOrByPurchase()
	{
		LoadSaveGame();
		new GameObject("ItemManager").AddComponent<ItemManager>();
		new GameObject("MissionManager").AddComponent<MissionManager>().mainMissions = new List<Mission>();
		new GameObject("ChallengeManager").AddComponent<ChallengeManager>();
		RankManager ranks = new GameObject("RankManager").AddComponent<RankManager>();
		ranks.rankDescriptors = new[] {
			new RankManager.RankDescriptor { starsToComplete = 0, rewards = new Reward[0] },
			new RankManager.RankDescriptor { rewards = new Reward[0] },
		};
		ranks.Load();
		// The first rank needs no stars, so loading with no stars at all already moves the player
		// to rank 2.
		Assert.Equal(2, ranks.CurrentRank);

		Item scarf = Make<Item>("scarf");
		scarf.requirements.rank = 2;
		Item goggles = Make<Item>("goggles");
		goggles.requirements.rank = 3;
		Item helmet = Make<Item>("helmet");
		helmet.requirements.item = goggles;
		Item sled = Make<Item>("sled");
		sled.coinCost = 50;
		// The scarf needs rank 2, which is the current rank. The goggles need rank 3. The helmet
		// requires the goggles, which are still locked. The sled has a coin cost and stays locked
		// until it is bought.
		Assert.True(scarf.Unlocked);
		Assert.False(goggles.Unlocked);
		Assert.False(helmet.Unlocked);
		Assert.False(sled.Unlocked);

		SaveGameManager.AddCoins(50);
		// The purchase is recorded by cost and item name, which is what the sled's Unlocked check
		// then reads.
		SaveGameManager.BuyItem(sled.coinCost, sled.name);
		Assert.True(sled.Unlocked);
	}
}
