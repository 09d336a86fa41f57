// The store: buying in the shop, the store's answers, bought products, video ads and shares.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StoreTests : GameTest
{
	static void Run(params string[] commands)
	{
		foreach (string command in commands)
			Program.Run(command, TextWriter.Null);
	}

	static string Screen()
	{
		StringWriter output = new StringWriter();
		Program.PrintScreen(output);
		return output.ToString();
	}

	// A player past the intro, with these coins, tokens and items, on the title
	void Start(int coins, int tokens, params string[] owned)
	{
		LoadSaveGame();
		foreach (string seen in new[] { "has_shown_intro", "tutorial_viewed_controls", "tutorial_viewed_threats" })
			SaveGameManager.SetProperty(seen, 1);
		SaveGameManager.AddCoins(coins, string.Empty);
		SaveGameManager.AddTokens(tokens, string.Empty);
		foreach (string item in owned)
			SaveGameManager.AddRewardItem(item, 1, string.Empty);
		SaveGameManager.Save();
		EngineLoop.Reset();
		MainScene.Build();
		Run("wait 8");
	}

	// Shows the item on the shop's pedestal
	static void Select(string name)
	{
		GUIScreen.Get<GUIScreen_HubShop>().SelectItem(ItemManager.Instance.itemSets.SelectMany(s => s.items).First(i => i.name == name));
		Run("wait 2");
	}

	static string Equipped(string set)
	{
		return ItemManager.Instance.GetItemSet(set, "IOS").EquippedItem.name;
	}

	[Fact]
	public void ShopSellsACostumeForCoinsASledForTokensAndABoosterAndKeepsThem()
	{
		try
		{
			Start(3000, 30);
			Run("tap button", "wait 5", "back", "wait 5", "tap ShopButton", "wait 5");
			Select("costume_yeti");
			Run("tap buyButton", "wait 8");
			Assert.Equal("costume_yeti", Equipped("costume"));
			Select("equipment_sled");
			Run("tap tokenBuyButton", "wait 8");
			Assert.Equal("equipment_sled", Equipped("equipment"));
			Assert.Equal(10, SaveGameManager.Tokens);
			Select("booster_magnet");
			Run("tap buyButton", "wait 1");
			Assert.Equal(500, SaveGameManager.Coins);
			Run("back", "wait 5");
			MainScene.Shutdown();
			EngineLoop.Reset();
			MainScene.Build();
			Run("wait 8");
			Assert.Equal("costume_yeti", Equipped("costume"));
			Assert.Equal("equipment_sled", Equipped("equipment"));
			Assert.Equal(500, SaveGameManager.Coins);
			// an owned booster keeps its price
			Assert.Equal(500, ItemManager.Instance.itemSets.SelectMany(s => s.items).First(i => i.name == "booster_magnet").CurrentCost);
		}
		finally
		{
			MainScene.Shutdown();
		}
	}

	[Fact]
	public void ShortOfCoinsOrTokensOffersTheStoreWhoseRefusalStaysUntilTapped()
	{
		try
		{
			Start(100, 0);
			Run("tap button", "wait 5", "back", "wait 5", "tap ShopButton", "wait 5");
			Select("costume_yeti");
			GUIPiece_Tip tip = GUIPiece.Get<GUIPiece_Tip>();
			Run("tap buyButton", "wait 1");
			Assert.True(tip.IsShown);
			Assert.Equal("COIN_NOT_ENOUGH", tip.titleLabel.text);
			// the shop itself shows no refusal; it takes input again and nothing is granted
			Run("tap SureButton", "wait 1");
			Assert.False(tip.IsShown);
			Assert.False(GUIScreen.Get<GUIScreen_HubShop>().itemPedestal.LockUserInput);
			Assert.Equal(100, SaveGameManager.Coins);
			Assert.Equal(0, SaveGameManager.GetItem("costume_yeti").Count);
			// versus, short of tokens, shows the store's refusal until it is tapped
			Run("back", "wait 5", "back", "wait 5");
			GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(GUIScreen.Get<GUIScreen_HubVersus>(), "versus", false);
			Run("wait 5", "tap phoneButton", "wait 1");
			Assert.Equal("COIN2_NOT_ENOUGH", tip.titleLabel.text);
			Run("tap SureButton", "wait 3");
			Assert.True(tip.IsShown);
			Assert.Equal("DES_TOKEN_BUY_FAILED", tip.desLabel.text);
			Run("tap doButton", "wait 1");
			Assert.False(tip.IsShown);
			Assert.Equal(0, SaveGameManager.Tokens);
			// paid, the token pack is granted once
			Yodo1AndroidManager.TestAnswerPaid = true;
			Run("tap phoneButton", "wait 1", "tap SureButton", "wait 1");
			Assert.Equal(10, SaveGameManager.Tokens);
		}
		finally
		{
			Yodo1AndroidManager.TestAnswerPaid = false;
			MainScene.Shutdown();
		}
	}

	[Fact]
	public void StoreRefusesAnUnpaidProductWithItsMessageAndGrantsAPaidOneOnce()
	{
		try
		{
			Start(0, 0);
			GUIPiece_Tip tip = GUIPiece.Get<GUIPiece_Tip>();
			UICamera.Tap(GUIPiece.Get<GiftBag_Button>().GetButton(GiftBag.GiftType.LuxuryGiftBag).gameObject);
			Run("wait 1", "tap buyButton", "wait 1");
			Assert.True(tip.IsShown);
			Assert.Equal("GIFT_FAIL_DES", tip.desLabel.text);
			Assert.Equal(0, SaveGameManager.Tokens);
			Yodo1AndroidManager.TestAnswerPaid = true;
			Run("tap doButton", "wait 1", "tap buyButton", "wait 1");
			Assert.True(SaveGameManager.IsNobilityGift);
			Assert.Equal(new[] { 1000, 10000 }, new[] { SaveGameManager.Tokens, SaveGameManager.Coins });
			UICamera.Tap(GUIPiece.Get<GiftBag_Button>().GetButton(GiftBag.GiftType.QGiftBag).gameObject);
			Run("wait 1", "tap buttonBuy", "wait 1");
			Assert.True(SaveGameManager.QGiftBag);
			Assert.Equal(new[] { 1030, 11000 }, new[] { SaveGameManager.Tokens, SaveGameManager.Coins });
			Run("tap button", "wait 5", "back", "wait 5", "tap ShopButton", "wait 5");
			Select("token_pack_1");
			Run("tap buyProductButton", "wait 1");
			Select("coin_pack_1");
			Run("tap buyProductButton", "wait 1");
			Assert.Equal(new[] { 1040, 19000 }, new[] { SaveGameManager.Tokens, SaveGameManager.Coins });
			Run("back", "wait 5", "tap MapButton", "wait 5", "tap continueButton", "wait 3", "tap rightButton", "wait 3", "tap m_BuyButton", "wait 1");
			Assert.True(GameObject.Find("Mission_Main_JurassicLark").GetComponent<Mission>().Unlocked);
		}
		finally
		{
			Yodo1AndroidManager.TestAnswerPaid = false;
			MainScene.Shutdown();
		}
	}

	[Fact]
	public void WatchedVideosGiveTheHubTitlesRewardAndDoubleARunsCoins()
	{
		try
		{
			Start(0, 0);
			Run("tap button", "wait 5", "back", "wait 5");
			GUIPiece.Get<GUIPiece_HubScreenTitle>().OnAdverButtonClicked(null);
			Run("wait 1");
			Assert.Equal(Yodo1AndroidManager.videoAwards, SaveGameManager.Coins);
			Run("back", "wait 3", "tap button", "wait 5", "tap continueButton", "wait 3", "tap goButton", "wait 8");
			Mission.Instance.AddCoins(40);
			// the avalanche catches the rider
			Threat.Instance.transform.position = Player.Instance.transform.position + new Vector3(5f, 0f);
			Run("wait 15");
			int coins = SaveGameManager.Coins;
			Run("tap rewardButton", "wait 1");
			Assert.True(SaveGameManager.CurrentMissionTotalCoins >= 40);
			Assert.Equal(coins + SaveGameManager.CurrentMissionTotalCoins, SaveGameManager.Coins);
		}
		finally
		{
			MainScene.Shutdown();
		}
	}

	[Fact]
	public void ABoosterBoughtInARunIsUsedAndTheRunGoesOnAfterARefusal()
	{
		try
		{
			Start(600, 0, "Mission_Main_JurassicLark");
			Run("tap button", "wait 5", "tap continueButton", "wait 3", "tap rightButton", "wait 3", "tap goButton", "wait 8");
			GUIElementList boosters = GUIPiece.Get<GUIPiece_GameProp>().boosterList;
			GUIPiece_Tip tip = GUIPiece.Get<GUIPiece_Tip>();
			// short of coins for the blue boost: the store is offered, refuses, and the run waits for a tap
			UICamera.Tap(boosters.GetElementAt<GUIElement_GameBooster>(1).button.gameObject);
			Run("wait 1", "tap Buy", "wait 1", "tap SureButton", "wait 3");
			Assert.Equal("DES_TOKEN_BUY_FAILED", tip.desLabel.text);
			Assert.True(tip.IsShown);
			Assert.Equal(0f, Time.timeScale);
			Run("tap doButton", "wait 1");
			Assert.Equal(1f, Time.timeScale);
			Assert.True(Mission.Instance.IsRunningOrStopped);
			// the magnet is bought with coins, then used
			UICamera.Tap(boosters.GetElementAt<GUIElement_GameBooster>(0).button.gameObject);
			Run("wait 1", "tap Buy", "wait 1");
			Assert.Equal(100, SaveGameManager.Coins);
			Assert.Equal(1, SaveGameManager.GetItem("booster_magnet").Count);
			UICamera.Tap(boosters.GetElementAt<GUIElement_GameBooster>(0).button.gameObject);
			Run("wait 1");
			Assert.Equal(0, SaveGameManager.GetItem("booster_magnet").Count);
			Assert.Equal("booster_magnet(Clone)", Item_Booster.Instance.name);
		}
		finally
		{
			MainScene.Shutdown();
		}
	}

	[Fact]
	public void WatchingAVideoRelivesOnTheDeadScreen()
	{
		try
		{
			Start(0, 0);
			Run("tap button", "wait 5", "tap continueButton", "wait 3", "tap goButton", "wait 8");
			Threat.Instance.transform.position = Player.Instance.transform.position + new Vector3(5f, 0f);
			Run("wait 2");
			Assert.IsType<GUIScreen_GameDead>(GUIScreenManager.CurrentScreen);
			UICamera.Tap(GUIScreen.Get<GUIScreen_GameDead>().adBooster.button.gameObject);
			Run("wait 2");
			Assert.IsType<GUIScreen_Game>(GUIScreenManager.CurrentScreen);
			Assert.True(Mission.Instance.HasUsedAdvertRevice);
			Assert.Equal(1f, Time.timeScale);
		}
		finally
		{
			MainScene.Shutdown();
		}
	}

	[Fact]
	public void SharingAPhotoThroughEachButtonGivesTheFirstShareRewardOnce()
	{
		try
		{
			Start(0, 0);
			ScreenshotManager.Instance.TakeScreenshot(id => { }, 0f, 1f, null);
			Run("tap button", "wait 5", "back", "wait 5", "tap PhotosButton", "wait 5");
			foreach (string button in new[] { "shareQqButton", "shareWeichatContactButton", "shareSinaButton", "ShareWechatMomentButton" })
			{
				Run("tap " + button, "wait 1");
				Assert.Equal(100, SaveGameManager.Tokens);
			}
			Assert.Equal("wechat_moments", Yodo1AndroidManager.lastShare[2]);
		}
		finally
		{
			MainScene.Shutdown();
		}
	}
}
