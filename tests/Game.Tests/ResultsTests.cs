// The ends of runs through the host: the dead screen and its relive, the results, the rank screen
// and the credits.
using System.IO;
using System.Linq;
using Xunit;

public class ResultsTests : GameTest
{
	// A first start's intro, left for the title, then the hub
	static readonly string[] ToHub = { "wait 8", "tap EnglishButton", "wait 2", "tap nextButton", "wait 2", "tap nextButton", "wait 2", "tap continueButton", "wait 3",
		"tap maleButton", "wait 3", "tap skisButton", "wait 8", "back", "wait 2", "tap homeButton", "wait 1", "tap SureButton", "wait 10", "tap noThanksButton", "wait 2", "tap button", "wait 5", "back", "wait 5" };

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
			Run(ToHub);
			Assert.Contains("CREDITS_GAME", Run("tap SettingsButton", "wait 5", "tap creditsButton", "wait 10", "screen"));
			Assert.Contains("GUIScreen_GameCredits (current)", Run("wait 30", "screen"));
			Assert.Contains("GUIScreen_Hub (current)", Run("tap homeButton", "wait 10", "screen"));
		}
		finally
		{
			MainScene.Shutdown();
		}
	}
}
