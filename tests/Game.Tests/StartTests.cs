// The start: the host's scene boots the game against the server stand-in.
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void FirstStartPlaysTheIntroThenReachesTheTitleLoggedIn()
	{
		MainScene.Build();
		try
		{
			// A first start's intro, then the rating prompt (once its runs are counted) and back to the title
			Play(Intro);
			Play("tap notNowButton", "back", "wait 3");
			Assert.True(OnlineManager.Instance.IsLoggedIn);
			Assert.IsType<GUIScreen_Title>(GUIScreenManager.CurrentScreen);
		}
		finally
		{
			MainScene.Shutdown();
		}
	}
}
