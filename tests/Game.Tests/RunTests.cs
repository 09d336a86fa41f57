// The run: from the map's Go to the results, through the host's own start and commands.
using System.IO;
using Xunit;

public class RunTests : GameTest
{
	[Fact]
	public void ARunFromTheMapSkisJumpsDoesTricksAndEndsWhenTheThreatCatchesThePlayer()
	{
		MainScene.Build();
		try
		{
			Play(Intro);
			Play("tap notNowButton", "back", "wait 3",
				"tap button", "wait 5", "tap continueButton", "wait 4", "tap goButton", "wait 3");
			Assert.IsType<GUIScreen_Game>(GUIScreenManager.CurrentScreen);
			Assert.True(Player.Instance.Actor.OnGround);

			// a held press jumps and turns a backflip; a swipe in the air is a trick; both score
			Play("hold", "wait 1.1", "release", "wait 5", "hold", "wait 0.1", "release", "wait 0.3", "swipe left", "wait 6");
			Assert.True(Mission.Instance.CurrentDistance > 200);
			Assert.True(Mission.Instance.Score >= Mission.Instance.CurrentDistance * 10 + 750);
			// past 500 metres the distance challenge completes, as the backflip one has
			Play("wait 6");
			Assert.True(Mission.Instance.challenges.TrueForAll(c => c.IsComplete));

			// held too long, the landing crashes; the tumbling rider is caught and the run ends
			Play("hold", "wait 1.6", "release");
			for (int i = 0; i < 60 && !(GUIScreenManager.CurrentScreen is GUIScreen_GameDead); i++)
				Play("wait 0.5");
			Assert.IsType<Player_Dead>(Player.Instance);
			Assert.IsType<GUIScreen_GameDead>(GUIScreenManager.CurrentScreen);
			Play("wait 10");
			Assert.IsType<GUIScreen_GameOver>(GUIScreenManager.CurrentScreen);
			StringWriter screen = new StringWriter();
			Program.PrintScreen(screen);
			Assert.Contains("Beyond [FFBD30]", screen.ToString());
		}
		finally
		{
			MainScene.Shutdown();
		}
	}

	[Fact]
	public void BackOnTheRunsBuyPanelClosesItAndTheRunGoesOn()
	{
		MainScene.Build();
		try
		{
			Play(Intro);
			SaveGameManager.AddRewardItem("Mission_Main_JurassicLark", 1, string.Empty);
			Play("tap notNowButton", "back", "wait 3", "tap button", "wait 5", "tap continueButton", "wait 4", "tap rightButton", "wait 3", "tap goButton", "wait 8");
			// the blue boost, none held: its buy panel stops the run; back closes it and the run goes on
			Play("tap boosterList/elementPrefab(Clone)/button", "wait 1");
			Assert.True(GUIPiece.Get<GUIPiece_BuyProp>().IsShowing);
			int distance = Mission.Instance.CurrentDistance;
			Play("back", "wait 2");
			Assert.False(GUIPiece.Get<GUIPiece_BuyProp>().IsShowing);
			Assert.True(Mission.Instance.CurrentDistance > distance + 10);
		}
		finally
		{
			MainScene.Shutdown();
		}
	}
}
