/*
 * Holds one player's profile as read from or written to the server's hashtable format, including
 * the external accounts linked to that player. FromHashtable fills every field, puts the default
 * player name in place of an empty one, and rebuilds the account list from the known account
 * types. ToHashtable writes back only the name and the numeric stats, leaving out the id and the
 * accounts. CompareTo orders players for ranking.
 */
using System.Collections;
using System.Collections.Generic;

// --------------------------------------------------------------
// Model object for online player
// --------------------------------------------------------------
public class OnlinePlayer : System.IComparable<OnlinePlayer> {
	/// <summary>
	/// One external account linked to the player: the account type it belongs to, and the player's
	/// id and name there.
	/// </summary>
	public class AccountInfo {
		public OnlineAccount account;
		public string id;
		public string name;
	}

	public string id;
	public string name;
	public int rank;
	public string avatar;
	public int stars;
	public int coins;
	public int goldMedals;
	public int silverMedals;
	public int bronzeMedals;
	public List<AccountInfo> accounts = new List<AccountInfo>();
	
	// Constructors
	public OnlinePlayer() {}
	
	public OnlinePlayer(Hashtable data) {
		FromHashtable(data);
	}

	// Convert to server format
	public Hashtable ToHashtable() {
		Hashtable data = new Hashtable();
		data["player_name"] = name;
		data["player_rank"] = rank;
		data["player_avatar"] = avatar;
		data["player_stars"] = stars;
		data["player_coins"] = coins;
		data["player_medals_gold"] = goldMedals;
		data["player_medals_silver"] = silverMedals;
		data["player_medals_bronze"] = bronzeMedals;
		return data;
	}

	// Convert from server format
	public void FromHashtable(Hashtable data) {
		id = HashtableUtils.GetString(data, "player_id");
		name = HashtableUtils.GetString(data, "player_name");
		rank = HashtableUtils.GetInt(data, "player_rank");
		avatar = HashtableUtils.GetString(data, "player_avatar");
		stars = HashtableUtils.GetInt(data, "player_stars");
		coins = HashtableUtils.GetInt(data, "player_coins");
		goldMedals = HashtableUtils.GetInt(data, "player_medals_gold");
		silverMedals = HashtableUtils.GetInt(data, "player_medals_silver");
		bronzeMedals = HashtableUtils.GetInt(data, "player_medals_bronze");

		if (string.IsNullOrEmpty(name)) {
			name = SaveGameManager.DefaultPlayerName;
		}

		// The list is cleared first, so calling FromHashtable again replaces the accounts instead
		// of adding to them. Keys come from the lowercased account type: a type "Email" reads
		// "acc_email_id" and "acc_email_name", and only types with a non-empty id are added.
		accounts.Clear();
		foreach (var account in OnlineAccount.Instances) {
			var accType = account.accountType.ToLower();
			var accId = HashtableUtils.GetString(data, "acc_" + accType + "_id");
			if (!string.IsNullOrEmpty(accId)) {
				var accountInfo = new AccountInfo() {
					account = account,
					id = accId,
					name = HashtableUtils.GetString(data, "acc_" + accType + "_name")
				};
				accounts.Add(accountInfo);
			}
		}
	}

	// Compare players by rank
	public int CompareTo(OnlinePlayer other) {
		// Higher star count player first
		if (this.stars > other.stars) return -1;
		// Medal counts below sort in descending order, so when stars are equal the player with
		// more gold medals comes first. Stars sort the same way.
		if (this.stars < other.stars) return 1;
		// Medal count is next criterion ordering
		if (this.goldMedals > other.goldMedals) return -1;
		if (this.goldMedals < other.goldMedals) return 1;
		// Example: with both players at 10 stars and 3 gold, the one with 2 silver returns -1
		// against the one with 1 silver and sorts first.
		if (this.silverMedals > other.silverMedals) return -1;
		if (this.silverMedals < other.silverMedals) return 1;
		if (this.bronzeMedals > other.bronzeMedals) return -1;
		if (this.bronzeMedals < other.bronzeMedals) return 1;
		// Names decide only when stars and all three medal counts are equal, using the string's
		// default comparison.
		return this.name.CompareTo(other.name);
	}
}
