// Stands in for the game server's records: players, their saves and linked accounts, scores, news, events, tickets and ratings, and the file that keeps them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

public partial class GameServer
{
	// A platform account linked to a player
	public class Account
	{
		public string Id;
		public string Name;
	}

	public class Player
	{
		public string Id;
		public string Name;
		public int Rank;
		public string Avatar;
		public int Stars;
		public int Coins;
		public int GoldMedals;
		public int SilverMedals;
		public int BronzeMedals;
		// Devices that log in as this player
		public List<string> DeviceIds = new List<string>();
		// Linked accounts by lower-case account type
		public Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
		// The last uploaded save and the token that names it
		public byte[] Save;
		public string SaveToken;

		// The player in the game's format
		public Dictionary<string, object> ToJson()
		{
			Dictionary<string, object> data = new Dictionary<string, object>
			{
				["player_id"] = Id,
				["player_name"] = Name,
				["player_rank"] = Rank,
				["player_avatar"] = Avatar,
				["player_stars"] = Stars,
				["player_coins"] = Coins,
				["player_medals_gold"] = GoldMedals,
				["player_medals_silver"] = SilverMedals,
				["player_medals_bronze"] = BronzeMedals
			};
			foreach (KeyValuePair<string, Account> account in Accounts)
			{
				data["acc_" + account.Key + "_id"] = account.Value.Id;
				data["acc_" + account.Key + "_name"] = account.Value.Name;
			}
			return data;
		}
	}

	public class Leaderboard
	{
		// Lower scores rank first
		public bool Ascending;
		// Best score by player id
		public Dictionary<string, int> Scores = new Dictionary<string, int>();

		public bool Beats(int score, int other)
		{
			return Ascending ? score < other : score > other;
		}

		// Keeps the score if it is the player's best
		public void Submit(string playerId, int score)
		{
			int best;
			if (!Scores.TryGetValue(playerId, out best) || Beats(score, best))
			{
				Scores[playerId] = score;
			}
		}
	}

	// A news item; one with a PlayerId is shown to that player only
	public class NewsItem
	{
		public string Id;
		public string PlayerId;
		public DateTime Posted;
		public string Title;
		public string Message;
		public string ImageUrl;
		public string LinkName;
		public string LinkUrl;
		// Only builds whose version starts with this / on this platform show it, when set
		public string Version;
		public string Platform;

		public Dictionary<string, object> ToJson()
		{
			return new Dictionary<string, object>
			{
				["news_id"] = Id,
				["is_personal"] = PlayerId != null,
				["posted_date"] = Posted.ToString("o", CultureInfo.InvariantCulture),
				["title"] = Title,
				["message"] = Message,
				["image_url"] = ImageUrl,
				["link_name"] = LinkName,
				["link_url"] = LinkUrl,
				["ver"] = Version,
				["platform"] = Platform
			};
		}
	}

	// A timed event; its id names the event mission
	public class Event
	{
		public string Id;
		public DateTime Opens;
		public DateTime Closes;
	}

	public class Ticket
	{
		public string Id;
		public string PlayerId;
		public string Category;
		public List<string> Messages = new List<string>();
	}

	public class Rating
	{
		public string PlayerId;
		public string MissionId;
		public int Value;
	}

	// What the records file keeps
	class Records
	{
		public static readonly JsonSerializerOptions Options = new JsonSerializerOptions() { IncludeFields = true };
		public List<Player> Players;
		public Dictionary<string, Leaderboard> Leaderboards;
		public List<Ticket> Tickets;
		public List<Rating> Ratings;
		public int LastId;
	}
}
