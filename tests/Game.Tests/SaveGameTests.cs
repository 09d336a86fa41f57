// The save game on disk through SaveGameManager, and the wallet rules its transactions keep.
using System.IO;
using Xunit;

/// <summary>
/// Writes a save game to disk through SaveGameManager and loads it back, checking that each kind of
/// stored value returns unchanged and that Save clears the modified flag. Damaged files make
/// SaveGame.Load report failure and leave a fresh empty save, which a later Save writes over. The
/// wallet test shows that spends larger than what is held are refused and that a repeated grant id
/// counts once, both after a reload and after a merge.
/// </summary>
public class SaveGameTests : GameTest
{
	[Fact]
	public void SaveGameWrittenToDiskLoadsBackEqual()
	{
		LoadSaveGame();
		SaveGameManager.AddCoins(120, "grant-1");
		SaveGameManager.AddTokens(7);
		// 120 granted, less the 20 paid for the hat, leaves the 100 checked after the reload.
		SaveGameManager.BuyItem(20, "hat");
		SaveGameManager.SetProperty("mission_run_count", 4);
		SaveGameManager.SetString("current_mission", "peaks");
		SaveGameManager.SetChallengeValue("die_three_times", 2);
		SaveGameManager.CreateMission("peaks", LeaderboardUnits.Metre, LeaderboardSorting.Descending);
		SaveGameManager.AddLeaderboardEntry("peaks", SaveGameManager.GenerateLeaderboardEntry("yeti", "Sven", 950));
		SaveGameManager.RemoveAd = true;
		SaveGameManager.Save();
		Assert.True(File.Exists(SaveGamePath));
		Assert.False(SaveGameManager.IsModified);

		LoadSaveGame();
		Assert.Equal(100, SaveGameManager.Coins);
		Assert.Equal(7, SaveGameManager.Tokens);
		Assert.True(SaveGameManager.HasTransaction("grant-1"));
		// item counts are not stored but replayed from the transactions
		Assert.Equal(1, SaveGameManager.GetItem("hat").Count);
		Assert.Equal(4, SaveGameManager.GetProperty("mission_run_count"));
		Assert.Equal("peaks", SaveGameManager.GetString("current_mission"));
		Assert.Equal(2, SaveGameManager.GetChallengeValue("die_three_times"));
		Assert.Equal(950, SaveGameManager.GetLeaderboard("peaks").GetEntry(0).Score);
		Assert.Equal("Sven", SaveGameManager.GetLeaderboard("peaks").GetEntry(0).PlayerName);
		Assert.True(SaveGameManager.RemoveAd);
	}

	[Fact]
	public void CorruptSaveFileStartsAFreshSaveGame()
	{
		LoadSaveGame();
		SaveGameManager.AddCoins(50);
		SaveGameManager.Save();
		byte[] good = File.ReadAllBytes(SaveGamePath);
		byte[] truncated = new byte[good.Length / 2];
		System.Array.Copy(good, truncated, truncated.Length);

		foreach (byte[] bad in new[] { truncated, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17 } })
		{
			File.WriteAllBytes(SaveGamePath, bad);
			// A bare SaveGame's Load reports the failure. The LoadSaveGame that follows must still
			// give an empty save, with no coins and no missions.
			Assert.False(new SaveGame().Load(SaveGamePath));
			LoadSaveGame();
			Assert.Equal(0, SaveGameManager.Coins);
			Assert.Empty(SaveGameManager.Missions);
		}

		// the fresh save game writes over the bad file
		SaveGameManager.AddCoins(5);
		SaveGameManager.Save();
		LoadSaveGame();
		Assert.Equal(5, SaveGameManager.Coins);
	}

	[Fact]
	public void WalletRefusesSpendingBelowZeroAndRepeatedGrants()
	{
		LoadSaveGame();
		SaveGameManager.AddCoins(100);

		// 150 is more than the 100 held, so the buy is refused and neither the coins nor the hat
		// count change.
		SaveGameManager.BuyItem(150, "hat");
		Assert.Equal(100, SaveGameManager.Coins);
		Assert.Equal(0, SaveGameManager.GetItem("hat").Count);

		SaveGameManager.BuyItem(60, "hat");
		// From 40 coins, removing 50 is refused, and consuming 2 hats when only 1 is held is
		// refused too, so 40 and 1 stay.
		SaveGameManager.RemoveCoins(50);
		SaveGameManager.ConsumeItem("hat", 2);
		Assert.Equal(40, SaveGameManager.Coins);
		Assert.Equal(1, SaveGameManager.GetItem("hat").Count);

		// a grant is applied once per transaction id
		SaveGameManager.AddCoins(30, "daily-1");
		SaveGameManager.AddCoins(30, "daily-1");
		// 40 plus a single 30 is 70.
		Assert.Equal(70, SaveGameManager.Coins);

		// replayed on load, the refused spends stay refused
		SaveGameManager.Save();
		LoadSaveGame();
		Assert.Equal(70, SaveGameManager.Coins);
		Assert.Equal(1, SaveGameManager.GetItem("hat").Count);

		// merged into a save that can pay, a refused buy stays refused and a held-back one is paid once
		SaveGame local = new SaveGame();
		local.BuyItem(10, "hat", 1, null);
		local.AddCoins(100, "grant");
		local.BuyItem(60, "scarf", 1, null);
		local.AddCoins(200, "bonus");
		SaveGame remote = new SaveGame();
		remote.AddCoins(100, "grant");
		remote.BuyItem(80, "boots", 1, null);
		remote.ApplyLocalChanges(local);
		Assert.Equal(0, remote.GetItem("hat").Count);
		Assert.Equal(1, remote.GetItem("scarf").Count);
		// Traced: the shared grant counts once, 100 less the boots' 80 is 20, plus the 200 bonus
		// is 220, less the scarf's 60 is 160. The hat, bought at zero coins, stays at 0.
		Assert.Equal(160, remote.Coins);
	}
}
