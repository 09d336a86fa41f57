// The ends of runs through the host: the dead screen and its relive, the results, the rank screen
// and the credits.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ResultsTests : GameTest
{
	// From the title, a run on the first mission that crashes at once, so the threat catches the tumbling rider
	static readonly string[] CaughtRun = { "tap button", "wait 5", "tap continueButton", "wait 4", "tap goButton", "wait 3", "hold", "wait 1.6", "release" };

	// Waits until the screen is current (and, with open, done opening)
	static void WaitFor<T>(float open = 0f) where T : GUIScreen
	{
		for (int i = 0; i < 60 && !(GUIScreenManager.CurrentScreen is T); i++)
			Program.Run("wait 0.5", TextWriter.Null);
		Assert.IsType<T>(GUIScreenManager.CurrentScreen);
		Run("wait " + open);
	}

	// Runs the commands and gives what the last `screen` printed
	static string Run(params string[] commands)
	{
		StringWriter output = new StringWriter();
		foreach (string command in commands)
		{
			if (command == "screen")
				output = new StringWriter();
			Program.Run(command, output);
		}
		return output.ToString();
	}

	[Fact]
	public void CreditsStartFromSettingsShowTheirEntriesAndHomeReturnsToTheHub()
	{
		MainScene.Build();
		try
		{
			Run(Intro);
			Run("tap noThanksButton", "wait 2");
			Run("tap button", "wait 5", "back", "wait 5");
			Assert.Contains("CREDITS_GAME(Clone): A downhill ski game", Run("tap SettingsButton", "wait 5", "tap creditsButton", "wait 10", "screen"));
			Assert.Contains("GUIScreen_GameCredits (current)", Run("wait 30", "screen"));
			Assert.Contains("GUIScreen_Hub (current)", Run("tap homeButton", "wait 10", "screen"));
		}
		finally
		{
			MainScene.Shutdown();
		}
	}

	[Fact]
	public void TheDeadScreenCountsDownAndATokenReliveGoesOnWithTheRun()
	{
		MainScene.Build();
		try
		{
			Run(Intro);
			Run("tap noThanksButton", "wait 2");
			SaveGameManager.AddTokens(10);
			Run(CaughtRun);
			WaitFor<GUIScreen_GameDead>();
			Run("wait 2");
			Assert.InRange(GUIScreen.Get<GUIScreen_GameDead>().fillSpriteAndroid.fillAmount, 0.1f, 0.9f);
			int distance = Mission.Instance.CurrentDistance;
			Run("tap tokenBooster/button", "wait 5");
			Assert.IsType<GUIScreen_Game>(GUIScreenManager.CurrentScreen);
			Assert.Equal(0, SaveGameManager.Tokens);
			Assert.IsNotType<Player_Dead>(Player.Instance);
			Assert.True(Mission.Instance.CurrentDistance > distance + 50);
		}
		finally
		{
			MainScene.Shutdown();
		}
	}

	[Fact]
	public void WithoutTokensTheRunEndsInResultsWithTheSubmittedEntryAndReplayStartsANewRun()
	{
		MainScene.Build();
		try
		{
			Run(Intro);
			Run("tap noThanksButton", "wait 2");
			Run(CaughtRun);
			WaitFor<GUIScreen_GameOver>(2);
			int score = Mission.Instance.Score;
			Assert.Contains("BestLabel: " + score, Run("screen"));
			// a top-10 score is submitted, then shown on the leaderboard, hidden till then
			Assert.False(GUIScreen.Get<GUIScreen_GameOver>().leaderboardTransition.IsShowing);
			// the photos wait for it too
			Assert.Contains("nothing active is named photosButton", Run("tap photosButton", "tap submitButton", "wait 3"));
			Assert.True(GUIScreen.Get<GUIScreen_GameOver>().leaderboardTransition.IsShowing);
			Assert.Contains(EngineLoop.AllGameObjects.Select(g => g.GetComponent<GUIElement_CommonLeaderboardEntry>()).Where(e => e && e.gameObject.activeInHierarchy),
				e => e.scoreLabel.text == GUIScreen.Get<GUIScreen_GameOver>().scoreLabel.text);
			// the friends board's error goes with it
			Assert.Contains("errorLabel: ", Run("tap friendsScopeButton", "wait 2", "screen"));
			Assert.DoesNotContain("errorLabel: ", Run("tap localScopeButton", "wait 2", "screen"));
			Run("tap nextButton", "wait 12", "tap restartButton", "wait 5");
			Assert.IsType<GUIScreen_Game>(GUIScreenManager.CurrentScreen);
			Assert.InRange(Mission.Instance.Score, 1, score - 1);
			// with no medal to play back, the submit offers home and restart, not next
			Run("hold", "wait 1.6", "release");
			WaitFor<GUIScreen_GameOver>(2);
			Assert.Contains("nothing active is named nextButton", Run("tap submitButton", "wait 3", "tap nextButton"));
			Run("tap homeButton", "wait 10");
			Assert.IsType<GUIScreen_Hub>(GUIScreenManager.CurrentScreen);
		}
		finally
		{
			MainScene.Shutdown();
		}
	}

	[Fact]
	public void FinishedMedalsGoThroughTheRankScreenWhichFinalisesThemAndCountsTheirStars()
	{
		MainScene.Build();
		try
		{
			Run(Intro);
			Run("tap noThanksButton", "wait 2");
			Run(CaughtRun);
			WaitFor<GUIScreen_GameOver>(2);
			// the submitted score reaches the bronze medal, which waits to be finalised
			Run("tap submitButton", "wait 3");
			Assert.False(GUIScreen_Rank.CanSkipScreen());
			Assert.Contains("nothing active is named homeButton", Run("tap homeButton"));
			int stars = RankManager.Instance.StarsForCurrentRank;
			Run("tap nextButton", "wait 12");
			Assert.IsType<GUIScreen_Rank>(GUIScreenManager.CurrentScreen);
			Assert.True(GUIScreen_Rank.CanSkipScreen());
			Assert.Equal(stars + 1, RankManager.Instance.StarsForCurrentRank);
		}
		finally
		{
			MainScene.Shutdown();
		}
	}
}
