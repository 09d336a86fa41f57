// The title, settings, tutorials, rating, support, news and photos' share, through the host.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using I2.Loc;
using UnityEngine;
using Xunit;

public class TitleTests : GameTest
{
	GameServer m_server;

	// What the commands print
	// The scene, against a server of the test's own when it asks for one
	void Start(bool ownServer = false)
	{
		if (ownServer)
		{
			m_server = new GameServer();
			m_server.Start(0);
			Environment.SetEnvironmentVariable("ONLINE_SERVER_URL", m_server.Url);
		}
		MainScene.Build();
	}

	void Stop()
	{
		MainScene.Shutdown();
		if (m_server != null)
		{
			m_server.Stop();
			Environment.SetEnvironmentVariable("ONLINE_SERVER_URL", null);
		}
	}

	void Restart()
	{
		MainScene.Shutdown();
		EngineLoop.Reset();
		MainScene.Build();
	}

	// The intro, then the hub (through the title and the map when the rating prompt came instead)
	static void ToHub()
	{
		Play(Intro);
		if (GUIScreenManager.CurrentScreen is GUIScreen_Rating)
			Play("tap notNowButton", "wait 3", "tap button", "wait 5", "back", "wait 5");
		Assert.IsType<GUIScreen_Hub>(GUIScreenManager.CurrentScreen);
	}

	[Fact]
	public void TheTitlesButtonsTakeNoTapUnderTheLauncher()
	{
		Start();
		try
		{
			Assert.Contains("nothing active is named shop_Button", Play("wait 1", "tap shop_Button"));
			Play("wait 8");
			Assert.IsType<GUIScreen_Tutorials>(GUIScreenManager.CurrentScreen);
		}
		finally { Stop(); }
	}

	[Fact]
	public void MusicAndSoundSwitchOffAndOnAndStaySoAcrossStarts()
	{
		Start();
		try
		{
			ToHub();
			// the general tab offers the redemption code, as the online switch has it
			Assert.DoesNotContain("nothing active", Play("tap SettingsButton", "wait 5", "tap redemptionButton", "tap musicButton"));
			Assert.False(SoundManager.Instance.MusicEnabled);
			Play("tap musicButton", "tap sfxButton");
			Assert.True(SoundManager.Instance.MusicEnabled);
			Assert.False(SoundManager.Instance.SFXEnabled);
			Restart();
			Play("wait 1");
			Assert.True(SoundManager.Instance.MusicEnabled);
			Assert.False(SoundManager.Instance.SFXEnabled);
		}
		finally { Stop(); }
	}

	[Fact]
	public void AFirstStartOffersTheLanguagesAndTheChoiceStaysUntilTheSettingsChangeIt()
	{
		Start();
		try
		{
			Play("wait 8");
			Assert.True(GUIScreen.Get<GUIScreen_Tutorials>().chooseLanguageTransition.IsShowing);
			Play("tap ChineseButton", "wait 2");
			Assert.Equal("点击跳跃", GUIScreen.Get<GUIScreen_Tutorials>().pageDescriptionLabel.text);
			UI_Title title = GUIPiece.Get<UI_Title>();
			Assert.Same(title.atlas_Text_CN, title.atlas_Text.replacement);

			Restart();
			Play("wait 1");
			title = GUIPiece.Get<UI_Title>();
			Assert.Same(title.atlas_Text_CN, title.atlas_Text.replacement);
			Assert.Equal("商店", title.GetComponentsInChildren<Title_Button>(true).Single(b => b.name == "shop_Button").iconName.text);

			ToHub();
			// the language buttons answer on their own tab only
			Assert.Contains("nothing active", Play("tap SettingsButton", "wait 5", "tap transition/ChineseButton"));
			Play("tap languageSettingsTab/tabButton", "wait 2", "tap transition/ChineseButton");
			Assert.Equal("Chinese (PRC)", LocalizationManager.CurrentLanguage);
			Play("tap transition/EnglishButton");
			Assert.Equal("English", LocalizationManager.CurrentLanguage);
			Assert.Same(title.atlas_Text_EN, title.atlas_Text.replacement);
			// the title's buttons read the new language when the title shows again
			Assert.Contains("iconName: Shop", Play("back", "wait 5", "back", "wait 5", "screen"));
		}
		finally { Stop(); }
	}

	[Fact]
	public void ANameTypedAtTheGameOverIsKeptAndReachesTheServersProfile()
	{
		Start(true);
		try
		{
			ToHub();
			// the settings' online tab, whose name editor this is, can't be chosen
			Assert.Contains("nothing active", Play("tap SettingsButton", "wait 5", "tap playerNameEditButton"));
			// a run to the game over, whose high score asks for a name
			Play("back", "wait 5", "back", "wait 5", "tap button", "wait 5", "tap continueButton", "wait 4", "tap goButton", "wait 3", "hold", "wait 1.6", "release", "wait 25",
				"tap nameEditButton", "type nameInput Bob", "tap nameEditButton");
			// an erased name falls back to the default
			Play("tap nameEditButton", "type nameInput", "tap nameEditButton");
			Assert.Equal(SaveGameManager.DefaultPlayerName, SaveGameManager.LocalPlayerName);
			// a listed word is starred and the editor stays open, left through the avatar button or the name's
			GUIPlayerName name = GUIScreen.Get<GUIScreen_GameOver>().playerName;
			Play("tap nameEditButton", "type nameInput Theadmin", "tap avatarEditButton");
			Assert.Equal("The*", name.nameInput.value);
			Assert.True(name.IsEditing);
			Play("type nameInput Theadmin", "tap nameEditButton");
			Assert.Equal("The*", name.nameInput.value);
			Assert.True(name.IsEditing);
			Play("type nameInput Bob", "tap submitButton", "wait 3");
			Assert.Equal("Bob", SaveGameManager.LocalPlayerName);
			Assert.Contains("playerNameLabel: Bob", Play("screen"));
			Assert.Equal("Bob", m_server.Players[0].Name);
		}
		finally { Stop(); }
	}

	[Fact]
	public void TheTitleLoadShowsTheRatingPromptAfterTheCountedRunsAndEachButtonDoesItsPart()
	{
		Start();
		try
		{
			Play("wait 1");
			GUIScreen_Rating rating = GUIScreen.Get<GUIScreen_Rating>();
			int runs = (int)typeof(GUIScreen_Rating).GetField("MinRunsSinceLastRating", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(rating);
			// all but the last of the runs the online parameter asks for; the intro's run is the last
			SaveGameManager.SetProperty("runs_until_next_rating", Math.Max(runs - 1, 0));
			Play(Intro);
			Assert.Same(rating, GUIScreenManager.CurrentScreen);

			Play("tap notNowButton", "wait 2");
			Assert.Equal(0, SaveGameManager.GetProperty("runs_until_next_rating"));
			Assert.IsType<GUIScreen_Title>(GUIScreenManager.CurrentScreen);

			// shown again as the title load shows it
			SaveGameManager.SetProperty("runs_until_next_rating", runs);
			GUIScreenManager.SetScreens(new GUIScreen[] { rating, GUIScreen.Get<GUIScreen_Title>() });
			Application.OpenedURL = null;
			Play("wait 2", "tap okayButton", "wait 2");
			Assert.Equal(StoreManager.Instance.RatingURL, Application.OpenedURL);
			Assert.Equal(rating.currentVersion, SaveGameManager.GetProperty("last_rated_version"));
			Assert.Equal(0, SaveGameManager.GetProperty("runs_until_next_rating"));
			Assert.False(rating.ShouldShow);

			SaveGameManager.SetProperty("last_rated_version", 0);
			SaveGameManager.SetProperty("runs_until_next_rating", runs);
			GUIScreenManager.SetScreens(new GUIScreen[] { rating, GUIScreen.Get<GUIScreen_Title>() });
			Play("wait 2", "tap noThanksButton", "wait 2");
			Assert.Equal(rating.currentVersion, SaveGameManager.GetProperty("last_rated_version"));
			Assert.Equal(runs, SaveGameManager.GetProperty("runs_until_next_rating"));
			Assert.IsType<GUIScreen_Title>(GUIScreenManager.CurrentScreen);
		}
		finally { Stop(); }
	}

	[Fact]
	public void ASupportTicketReachesTheServerAndAnEmptyBodyKeepsSendDisabled()
	{
		Start(true);
		try
		{
			ToHub();
			// past any block an earlier failed request left
			// a body typed then erased can't be sent
			Play("wait 60", "tap SupportButton", "wait 3", "type bodyInput Oops", "type bodyInput", "tap sendButton", "wait 3");
			lock (m_server.SyncRoot)
				Assert.Empty(m_server.Tickets);
			Play("type bodyInput My skis are stuck", "tap sendButton", "wait 5");
			lock (m_server.SyncRoot)
				Assert.Equal("My skis are stuck", m_server.Tickets.Single().Messages.Single());
		}
		finally { Stop(); }
	}

	[Fact]
	public void NewsWithLinksShowWholeAGiftIsClaimedOnceAndAScreenLinkOpensItsScreen()
	{
		Start(true);
		try
		{
			m_server.News.Add(new GameServer.NewsItem { Id = "1", Posted = DateTime.UtcNow.AddDays(-2), Title = "Plain", Message = "Hello" });
			m_server.News.Add(new GameServer.NewsItem { Id = "2", Posted = DateTime.UtcNow.AddDays(-1), Title = "Gift", Message = "Coins", LinkName = "NEWS_CLAIM", LinkUrl = "gift://welcome/coins/100" });
			m_server.News.Add(new GameServer.NewsItem { Id = "3", Posted = DateTime.UtcNow, Title = "Settings", Message = "Look", LinkName = "NEWS_OPEN", LinkUrl = "screen://GUIScreen_HubSettings" });
			ToHub();
			Play("wait 60", "tap NewsButton", "wait 5");
			GUIElementList list = GUIScreen.Get<GUIScreen_HubNews>().newsItemList;
			Assert.Equal(3, list.ElementCount);
			GUIElement_HubNewsItem gift = list.FindElement<GUIElement_HubNewsItem>(n => n.NewsItem.Id == "2");
			Assert.Equal("NEWS_CLAIM", gift.linkButtonLabels[0].text);

			int coins = SaveGameManager.Coins;
			// the links of the newest first: the settings', then the gift's
			Play("tap linkButton 2", "tap linkButton 2");
			Assert.Equal(coins + 100, SaveGameManager.Coins);
			Assert.Equal("Claimed", gift.linkButtonLabels[0].text);

			Play("tap linkButton 1", "wait 2");
			Assert.IsType<GUIScreen_HubSettings>(GUIScreenManager.CurrentScreen);
		}
		finally { Stop(); }
	}
}
