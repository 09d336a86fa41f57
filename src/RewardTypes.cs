using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Rewards the player with boosters.
/// </summary>
public class Reward_Booster : Reward
{
	#region Serialized Data
	public Item_Booster boosterItem;
	public int boosterCount = 1;
	public GUIModel model;
    public Bundle[] bundles;
	#endregion

	public override GUIModel Model { get { return model; } }
	public override IList<Bundle> Bundles { get { return bundles; } }

	public override void GiveToPlayer(string transactionId)
	{
		// The booster is identified by the item asset's name, so renaming that asset changes what
		// gets granted.
		SaveGameManager.BuyItem(0,boosterItem.name,boosterCount,transactionId);
	}
}


/// <summary>
/// Rewards the player with coin currency.
/// </summary>
public class Reward_Coins : Reward
{
	#region Serialized Data
	public int coins = 100;
	public GUIModel model;
    public Bundle[] bundles;
	#endregion

	public override GUIModel Model { get { return model; } }
	public override IList<Bundle> Bundles { get { return bundles; } }

	public override void GiveToPlayer(string transactionId)
	{
		// The transaction id is passed through unchanged. RankManager passes an empty string.
		SaveGameManager.AddCoins(coins, transactionId);
	}
}

/// <summary>
/// Rewards the player with a key value set in SaveGameManager's provided key.
/// </summary>
public class Reward_Key : Reward
{
	#region Serialized Data
	public string title = "Tricks";
	public string keyName = "key_name_goes_here";
	public int keyValue = 1;
	public GUIModel model;
    public Bundle[] bundles;
	#endregion

	public override GUIModel Model { get { return model; } }
	public override IList<Bundle> Bundles { get { return bundles; } }

	public override void GiveToPlayer(string transactionId)
	{
		// Overwrites rather than adds, and ignores transactionId. Granting the same key twice
		// leaves the same value, which is why Load can reapply it.
		SaveGameManager.SetProperty(keyName, keyValue);
	}
}

/// <summary>
/// Rewards the player with a higher max combo consistent across all sessions.
/// </summary>
public class Reward_MaxCombo : Reward
{
	#region Serialized Data
	public int maxCombo = 2;
	public GUIModel model;
    public Bundle[] bundles;
	#endregion

	public override GUIModel Model { get { return model; } }
	public override IList<Bundle> Bundles { get { return bundles; } }

	public override void GiveToPlayer(string transactionId)
	{
		// Max keeps an already higher combo limit, so a lower reward never reduces it and a
		// repeated grant changes nothing.
		StuntManager.Instance.MaxCombo = Mathf.Max(StuntManager.Instance.MaxCombo, maxCombo);
	}
}

/// <summary>
/// Rewards the player with pay-tokens.
/// </summary>
public class Reward_Tokens : Reward
{
	#region Serialized Data
	public int tokens = 10;
	public GUIModel model;
    public Bundle[] bundles;
	#endregion

	public override GUIModel Model { get { return model; } }
	public override IList<Bundle> Bundles { get { return bundles; } }

	public override void GiveToPlayer(string transactionId)
	{
		// Same pass-through of transactionId as coins.
		SaveGameManager.AddTokens(tokens,transactionId);
	}
}
