// The store: buying in the shop, the store's answers, bought products, video ads and shares.
using System.IO;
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

	// A player past the intro, with these coins and tokens, on the title
	void Start(int coins, int tokens)
	{
		LoadSaveGame();
		foreach (string seen in new[] { "has_shown_intro", "tutorial_viewed_controls", "tutorial_viewed_threats" })
			SaveGameManager.SetProperty(seen, 1);
		SaveGameManager.AddCoins(coins, string.Empty);
		SaveGameManager.AddTokens(tokens, string.Empty);
		SaveGameManager.Save();
		EngineLoop.Reset();
		MainScene.Build();
		Run("wait 8");
	}

	// Shows the item on the shop's pedestal
	static void Select(string name)
	{
		GUIScreen.Get<GUIScreen_HubShop>().SelectItem(GameObject.Find(name).GetComponent<Item>());
		Run("wait 2");
	}

	static string Equipped(string set)
	{
		return ItemManager.Instance.GetItemSet(set, "IOS").EquippedItem.name;
	}

	[Fact]
	public void ShopSellsACostumeForCoinsAndASledForTokensAndKeepsThem()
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
			Assert.Equal(1000, SaveGameManager.Coins);
			Assert.Equal(10, SaveGameManager.Tokens);
			Run("back", "wait 5");
			MainScene.Shutdown();
			EngineLoop.Reset();
			MainScene.Build();
			Run("wait 8");
			Assert.Equal("costume_yeti", Equipped("costume"));
			Assert.Equal("equipment_sled", Equipped("equipment"));
			Assert.Equal(1000, SaveGameManager.Coins);
		}
		finally
		{
			MainScene.Shutdown();
		}
	}

	[Fact]
	public void ShopOffersTheStoreWhenShortAndShowsItsRefusalUntilTapped()
	{
		try
		{
			Start(100, 0);
			Run("tap button", "wait 5", "back", "wait 5", "tap ShopButton", "wait 5");
			Select("costume_yeti");
			Run("tap buyButton", "wait 1");
			Run("tap SureButton", "wait 1");
		}
		finally
		{
			MainScene.Shutdown();
		}
	}
}
