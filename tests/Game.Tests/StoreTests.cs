// The store: buying in the shop, the store's answers, bought products, video ads and shares.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StoreTests : GameTest
{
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
		Play("wait 8");
	}

	// Shows the item on the shop's pedestal
	static void Select(string name)
	{
		GUIScreen.Get<GUIScreen_HubShop>().SelectItem(ItemManager.Instance.itemSets.SelectMany(s => s.items).First(i => i.name == name));
		Play("wait 2");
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
			Play("tap button", "wait 5", "back", "wait 5", "tap ShopButton", "wait 5");
			Select("costume_yeti");
			Play("tap buyButton", "wait 8");
			Assert.Equal("costume_yeti", Equipped("costume"));
			// an owned item offers no buy, and the next item shows its own price only
			Assert.Contains("nothing active is named buyButton", Play("tap buyButton"));
			Select("equipment_sled");
			Assert.DoesNotContain("costLabel: ", Screen());
			Play("tap tokenBuyButton", "wait 8");
			Assert.Equal("equipment_sled", Equipped("equipment"));
			Assert.Equal(10, SaveGameManager.Tokens);
			Select("Item_Booster_CoinMagnet");
			Play("tap buyButton", "wait 1");
			Assert.Equal(500, SaveGameManager.Coins);
			Play("back", "wait 5");
			MainScene.Shutdown();
			EngineLoop.Reset();
			MainScene.Build();
			Play("wait 8");
			Assert.Equal("costume_yeti", Equipped("costume"));
			Assert.Equal("equipment_sled", Equipped("equipment"));
			Assert.Equal(500, SaveGameManager.Coins);
			// an owned booster keeps its price
			Assert.Equal(500, ItemManager.Instance.itemSets.SelectMany(s => s.items).First(i => i.name == "Item_Booster_CoinMagnet").CurrentCost);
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
			Play("tap button", "wait 5", "back", "wait 5", "tap ShopButton", "wait 5");
			Select("costume_yeti");
			GUIPiece_Tip tip = GUIPiece.Get<GUIPiece_Tip>();
			Play("tap buyButton", "wait 1");
			Assert.True(tip.IsShown);
			Assert.Equal("Not enough coins", tip.titleLabel.text);
			// the shop itself shows no refusal; it takes input again and nothing is granted
			Play("tap SureButton", "wait 1");
			Assert.False(tip.IsShown);
			Assert.False(GUIScreen.Get<GUIScreen_HubShop>().itemPedestal.LockUserInput);
			Assert.Equal(100, SaveGameManager.Coins);
			Assert.Equal(0, SaveGameManager.GetItem("costume_yeti").Count);
			// versus, short of tokens, shows the store's refusal until it is tapped
			Play("back", "wait 5", "back", "wait 5");
			GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(GUIScreen.Get<GUIScreen_HubVersus>(), "versus", false);
			Play("wait 5", "tap phoneButton", "wait 1");
			Assert.Equal("Not enough tokens", tip.titleLabel.text);
			Play("tap SureButton", "wait 3");
			Assert.True(tip.IsShown);
			Assert.Equal("The purchase did not go through", tip.desLabel.text);
			Play("tap doButton", "wait 1");
			Assert.False(tip.IsShown);
			Assert.Equal(0, SaveGameManager.Tokens);
			// paid, the token pack is granted once
			Yodo1AndroidManager.TestAnswerPaid = true;
			Play("tap phoneButton", "wait 1", "tap SureButton", "wait 1");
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
			Play("wait 1", "tap buyButton", "wait 1");
			Assert.True(tip.IsShown);
			Assert.Equal("The gift could not be bought", tip.desLabel.text);
			Assert.Equal(0, SaveGameManager.Tokens);
			Yodo1AndroidManager.TestAnswerPaid = true;
			Play("tap doButton", "wait 1", "tap buyButton", "wait 1");
			Assert.True(SaveGameManager.IsNobilityGift);
			Assert.Equal(new[] { 1000, 10000 }, new[] { SaveGameManager.Tokens, SaveGameManager.Coins });
			UICamera.Tap(GUIPiece.Get<GiftBag_Button>().GetButton(GiftBag.GiftType.QGiftBag).gameObject);
			Play("wait 1", "tap buttonBuy", "wait 1");
			Assert.True(SaveGameManager.QGiftBag);
			Assert.Equal(new[] { 1030, 11000 }, new[] { SaveGameManager.Tokens, SaveGameManager.Coins });
			Play("tap button", "wait 5", "back", "wait 5", "tap ShopButton", "wait 5");
			// the store tab sells the packs, not what other screens sell
			string store = Play("tap elementPrefab(Clone)/button 4", "wait 3", "screen");
			Assert.Contains("nameLabel: Bag of coins", store);
			Assert.DoesNotContain("Luxury gift bag", store);
			Select("token_pack_1");
			Play("tap buyProductButton", "wait 1");
			Select("coin_pack_1");
			Play("tap buyProductButton", "wait 1");
			Assert.Equal(new[] { 1040, 19000 }, new[] { SaveGameManager.Tokens, SaveGameManager.Coins });
			// the unlocked first map offers no purchase; the next, locked, bills its product
			// Go, the tab bar and the info tab's buy wait for the map's intro to show a mission
			string intro = Play("back", "wait 5", "tap MapButton", "wait 5", "tap goButton", "tap infoTab/button", "tap m_BuyButton");
			Assert.Contains("nothing active is named goButton", intro);
			Assert.Contains("nothing active is named infoTab/button", intro);
			Assert.Contains("nothing active is named m_BuyButton", intro);
			Assert.Contains("nothing active is named m_BuyButton", Play("tap continueButton", "wait 3", "tap m_BuyButton"));
			// Go on the locked map brings back its info tab with the buy; the intro's continue is gone
			Assert.Contains("nothing active is named continueButton", Play("tap rightButton", "wait 3", "tap continueButton", "tap leaderboardsTab/button", "wait 1", "tap goButton", "wait 1", "tap m_BuyButton", "wait 1"));
			Assert.True(GameObject.Find("Mission_Main_JurassicLark").GetComponent<Mission>().Unlocked);
		}
		finally
		{
			Yodo1AndroidManager.TestAnswerPaid = false;
			MainScene.Shutdown();
		}
	}

	[Fact]
	public void ABoughtLuxuryGiftBagStaysBoughtAfterAQuickQuitAndTheNextLogins()
	{
		try
		{
			Start(0, 0);
			Yodo1AndroidManager.TestAnswerPaid = true;
			UICamera.Tap(GUIPiece.Get<GiftBag_Button>().GetButton(GiftBag.GiftType.LuxuryGiftBag).gameObject);
			Play("wait 1", "tap buyButton", "wait 0.1");
			Yodo1AndroidManager.TestAnswerPaid = false;
			// quit at once, then two starts that log in and merge the server's save
			for (int i = 0; i < 2; i++)
			{
				MainScene.Shutdown();
				EngineLoop.Reset();
				MainScene.Build();
				Play("wait 8");
			}
			Assert.True(SaveGameManager.IsNobilityGift);
			Assert.Null(GUIPiece.Get<GiftBag_Button>().GetButton(GiftBag.GiftType.LuxuryGiftBag));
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
			Play("tap button", "wait 5", "back", "wait 5");
			GUIPiece.Get<GUIPiece_HubScreenTitle>().OnAdverButtonClicked(null);
			Play("wait 1");
			Assert.Equal(Yodo1AndroidManager.videoAwards, SaveGameManager.Coins);
			Play("back", "wait 3", "tap button", "wait 5", "tap continueButton", "wait 3", "tap goButton", "wait 8");
			Mission.Instance.AddCoins(40);
			// the avalanche catches the rider
			Threat.Instance.transform.position = Player.Instance.transform.position + new Vector3(5f, 0f);
			Play("wait 15");
			int coins = SaveGameManager.Coins;
			Play("tap rewardButton", "wait 1", "tap rewardButton", "wait 1");
			Assert.True(SaveGameManager.CurrentMissionTotalCoins >= 40);
			Assert.Equal(coins + SaveGameManager.CurrentMissionTotalCoins, SaveGameManager.Coins);
			// and is not offered again after the photos and back
			Assert.Contains("nothing active is named rewardButton", Play("tap submitButton", "wait 3", "tap photosButton", "wait 3", "back", "wait 3", "tap rewardButton"));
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
			Play("tap button", "wait 5", "tap continueButton", "wait 3", "tap rightButton", "wait 3", "tap goButton", "wait 8");
			GUIElementList boosters = GUIPiece.Get<GUIPiece_GameProp>().boosterList;
			GUIPiece_Tip tip = GUIPiece.Get<GUIPiece_Tip>();
			// the run offers the blue boost and never the magnet
			Assert.Equal(1, boosters.ElementCount);
			// short of coins for the blue boost: the store is offered, refuses, and the run waits for a tap
			UICamera.Tap(boosters.GetElementAt<GUIElement_GameBooster>(0).button.gameObject);
			Play("wait 1", "tap Buy", "wait 1", "tap SureButton", "wait 3");
			Assert.Equal("The purchase did not go through", tip.desLabel.text);
			Assert.True(tip.IsShown);
			Assert.Equal(0f, Time.timeScale);
			Play("tap doButton", "wait 1");
			Assert.Equal(1f, Time.timeScale);
			Assert.True(Mission.Instance.IsRunningOrStopped);
			// with coins enough, the blue boost is bought, then used
			SaveGameManager.AddCoins(500);
			UICamera.Tap(boosters.GetElementAt<GUIElement_GameBooster>(0).button.gameObject);
			Play("wait 1", "tap Buy", "wait 1");
			Assert.Equal(100, SaveGameManager.Coins);
			Assert.Equal(1, SaveGameManager.GetItem("Item_Booster_SuperBlueBoost").Count);
			UICamera.Tap(boosters.GetElementAt<GUIElement_GameBooster>(0).button.gameObject);
			Play("wait 1");
			Assert.Equal(0, SaveGameManager.GetItem("Item_Booster_SuperBlueBoost").Count);
			Assert.Equal("Item_Booster_SuperBlueBoost(Clone)", Item_Booster.Instance.name);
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
			Play("tap button", "wait 5", "tap continueButton", "wait 3", "tap goButton", "wait 8");
			Threat.Instance.transform.position = Player.Instance.transform.position + new Vector3(5f, 0f);
			Play("wait 2");
			Assert.IsType<GUIScreen_GameDead>(GUIScreenManager.CurrentScreen);
			UICamera.Tap(GUIScreen.Get<GUIScreen_GameDead>().adBooster.button.gameObject);
			Play("wait 2");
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
			Play("tap button", "wait 5", "back", "wait 5", "tap PhotosButton", "wait 5");
			foreach (string button in new[] { "shareQqButton", "shareWeichatContactButton", "shareSinaButton", "ShareWechatMomentButton" })
			{
				Play("tap " + button, "wait 1");
				Assert.Equal(100, SaveGameManager.Tokens);
			}
			Assert.Equal("wechat_moments", Yodo1AndroidManager.lastShare[2]);
			Assert.DoesNotContain("SHARE_TEXT", Yodo1AndroidManager.lastShare[1]);
			// the reward popup shows the count of its own reward only
			Play("tap collectButton", "wait 1");
			GUIPiece.Get<GUIPiece_HubScreenTitle>().OnAdverButtonClicked(null);
			string coins = Play("wait 1", "screen");
			Assert.Contains("coinsCount:", coins);
			Assert.DoesNotContain("tokenCount:", coins);
			// the delete asks first
			Assert.Contains("nothing active", Play("tap deleteConfirmButton"));
			Play("tap deleteButton", "wait 1", "tap deleteConfirmButton", "wait 1");
			Assert.Equal(0, GUIScreen.Get<GUIScreen_HubPhotos>().photoList.ElementCount);
		}
		finally
		{
			MainScene.Shutdown();
		}
	}
}
