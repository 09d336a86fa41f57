// The start: the host's scene boots the game against the server stand-in.
using System.IO;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void FirstStartPlaysTheIntroThenReachesTheTitleLoggedIn()
	{
		MainScene.Build();
		try
		{
			// A first start: the language, the tutorial pages, costume and equipment, then the first
			// run, left from its pause screen for the hub (or the rating prompt, once its runs are
			// counted), and back to the title
			foreach (string command in new[] { "wait 8", "tap EnglishButton", "wait 2", "tap nextButton", "wait 2", "tap nextButton", "wait 2", "tap continueButton", "wait 3",
				"tap maleButton", "wait 3", "tap skisButton", "wait 8", "back", "back", "wait 2", "tap homeButton", "wait 1", "tap SureButton", "wait 10", "tap notNowButton", "back", "wait 3" })
			{
				Program.Run(command, TextWriter.Null);
			}
			Assert.True(OnlineManager.Instance.IsLoggedIn);
			Assert.IsType<GUIScreen_Title>(GUIScreenManager.CurrentScreen);
		}
		finally
		{
			MainScene.Shutdown();
		}
	}
}
