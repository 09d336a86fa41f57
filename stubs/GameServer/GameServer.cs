// Stands in for the game's online server: an HTTP server on loopback that answers the online tasks from what it holds, kept in a file when given one.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;

/// <summary>
/// Answers one request at a time on its own thread. A login sets a session cookie that names the
/// device; later requests act for the player on that device. Failures answer an HTTP error with
/// the result's name in an "error" field. Lock SyncRoot to touch the public state while it runs.
/// </summary>
public partial class GameServer
{
	// Given by the host: news and events (times in UTC), maintenance mode, seconds GETs may be cached
	public List<NewsItem> News = new List<NewsItem>();
	public List<Event> Events = new List<Event>();
	public bool Maintenance;
	public int CacheSeconds = 60;
	// The file that keeps what the game made or sent across starts: read at Start, written after each request; none when null
	public string RecordsPath;

	// Made or sent by the game
	public List<Player> Players = new List<Player>();
	public Dictionary<string, Leaderboard> Leaderboards = new Dictionary<string, Leaderboard>();
	public List<Ticket> Tickets = new List<Ticket>();
	public List<Rating> Ratings = new List<Rating>();
	public readonly object SyncRoot = new object();

	HttpListener m_listener;
	Thread m_thread;
	// Session cookie -> device id
	Dictionary<string, string> m_sessions = new Dictionary<string, string>();
	int m_lastId;

	public string Url { get; private set; }

	// A failure answered with an HTTP status and a result name
	class Refusal : Exception
	{
		public int Status;
		public Refusal(int status, string result) : base(result) { Status = status; }
	}

	// Port 0 takes a free port
	public void Start(int port)
	{
		if (RecordsPath != null && File.Exists(RecordsPath))
		{
			Records records = JsonSerializer.Deserialize<Records>(File.ReadAllText(RecordsPath), Records.Options);
			Players = records.Players;
			Leaderboards = records.Leaderboards;
			Tickets = records.Tickets;
			Ratings = records.Ratings;
			m_lastId = records.LastId;
		}
		if (port == 0)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		Url = "http://127.0.0.1:" + port + "/";
		m_listener = new HttpListener();
		m_listener.Prefixes.Add(Url);
		m_listener.Start();
		m_thread = new Thread(Serve) { IsBackground = true };
		m_thread.Start();
	}

	public void Stop()
	{
		m_listener.Close();
		m_thread.Join();
	}

	void Serve()
	{
		while (true)
		{
			HttpListenerContext context;
			try
			{
				context = m_listener.GetContext();
			}
			catch (Exception)
			{
				// The listener was closed
				return;
			}
			lock (SyncRoot)
			{
				Handle(context);
				if (RecordsPath != null)
				{
					File.WriteAllText(RecordsPath, JsonSerializer.Serialize(new Records() { Players = Players, Leaderboards = Leaderboards, Tickets = Tickets, Ratings = Ratings, LastId = m_lastId }, Records.Options));
				}
			}
		}
	}

	void Handle(HttpListenerContext context)
	{
		HttpListenerResponse response = context.Response;
		object reply;
		try
		{
			reply = Route(context.Request, response);
		}
		catch (Refusal refusal)
		{
			response.StatusCode = refusal.Status;
			reply = Field("error", refusal.Message);
		}
		catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is KeyNotFoundException || e is FormatException || e is ArgumentException)
		{
			// The request lacked a field or held a wrong one
			response.StatusCode = 400;
			reply = Field("error", "ValidationFailed");
		}
		catch (Exception)
		{
			response.StatusCode = 500;
			reply = Field("error", "ServerError");
		}
		// A save goes out as raw bytes, everything else as JSON
		byte[] body = reply as byte[] ?? JsonSerializer.SerializeToUtf8Bytes(reply);
		response.ContentType = reply is byte[] ? "application/octet-stream" : "application/json";
		response.ContentLength64 = body.Length;
		response.OutputStream.Write(body, 0, body.Length);
		response.Close();
	}

	object Route(HttpListenerRequest request, HttpListenerResponse response)
	{
		string path = request.Url.AbsolutePath.TrimEnd('/');
		JsonElement body = request.HasEntityBody ? JsonDocument.Parse(request.InputStream).RootElement : default(JsonElement);
		string device = null;
		Cookie cookie = request.Cookies["session"];
		if (cookie != null)
		{
			m_sessions.TryGetValue(cookie.Value, out device);
		}
		Player player = PlayerOnDevice(device);

		if (path == "/serverstatus")
		{
			return Field("status", Maintenance ? "maintenance" : "online");
		}
		if (Maintenance)
		{
			throw new Refusal(503, "Maintenance");
		}
		switch (path)
		{
		case "/login":
			return Login(body, response);
		case "/news/combined":
			Cache(response);
			return CombinedNews(player);
		case "/events/current":
			Cache(response);
			return CurrentEvents();
		}

		if (player == null)
		{
			throw new Refusal(401, "NotLoggedIn");
		}
		switch (path)
		{
		case "/savegame/load":
			response.Headers.Add("x-game-save-token", player.SaveToken ?? "");
			return player.Save ?? new byte[0];
		case "/savegame/save":
			return UploadSave(body, player, response);
		case "/players/update":
			return UpdateProfile(body, player);
		case "/players/lookupid":
			return LookupIds(body);
		case "/players/lookupacc":
			return LookupAccounts(body);
		case "/linkaccount":
			return LinkAccount(body, player, device);
		case "/scores/predictrank":
			Cache(response);
			return PredictRank(request, player);
		case "/scores/list/global":
			Cache(response);
			return ListScores(request, null);
		case "/scores/list/friends":
			// The friends and the player
			HashSet<string> ids = new HashSet<string>(body.GetProperty("player_ids").EnumerateArray().Select(e => e.GetString()));
			ids.Add(player.Id);
			return ListScores(request, ids);
		case "/missions/rate":
			return RateMission(body, player);
		case "/support/submit":
			return SubmitTicket(body, player);
		}
		throw new Refusal(404, "DataUnavailable");
	}

	/// <summary>
	/// A device logs in as the player it belongs to. A new device id takes over the player of the
	/// last id it logged in with; an unknown device gets a new player.
	/// </summary>
	object Login(JsonElement body, HttpListenerResponse response)
	{
		string device = Str(body, "dev_id");
		if (string.IsNullOrEmpty(device))
		{
			throw new Refusal(400, "ValidationFailed");
		}
		Player player = PlayerOnDevice(device);
		if (player == null)
		{
			player = PlayerOnDevice(Str(body, "last_dev_id"));
			if (player == null)
			{
				player = new Player() { Id = NewId("P") };
				Players.Add(player);
			}
			player.DeviceIds.Add(device);
		}
		string session = Guid.NewGuid().ToString("N");
		m_sessions[session] = device;
		response.Headers.Add("Set-Cookie", "session=" + session + "; Path=/");
		return Field("player", player.ToJson());
	}

	// A save based on an older copy than the one held is refused
	object UploadSave(JsonElement body, Player player, HttpListenerResponse response)
	{
		if (player.Save != null && Str(body, "token") != player.SaveToken)
		{
			throw new Refusal(409, "DataConflict");
		}
		byte[] save = Convert.FromBase64String(Str(body, "savegame"));
		if (save.Length == 0)
		{
			throw new Refusal(400, "ValidationFailed");
		}
		player.Save = save;
		player.SaveToken = NewId("S");
		response.Headers.Add("x-game-save-token", player.SaveToken);
		return Field("token", player.SaveToken);
	}

	object UpdateProfile(JsonElement body, Player player)
	{
		player.Name = Str(body, "player_name");
		player.Avatar = Str(body, "player_avatar");
		player.Rank = Int(body, "player_rank");
		player.Stars = Int(body, "player_stars");
		player.Coins = Int(body, "player_coins");
		player.GoldMedals = Int(body, "player_medals_gold");
		player.SilverMedals = Int(body, "player_medals_silver");
		player.BronzeMedals = Int(body, "player_medals_bronze");
		return Field("player", player.ToJson());
	}

	// One result per id: the player or an error
	object LookupIds(JsonElement body)
	{
		List<object> results = new List<object>();
		foreach (JsonElement element in body.GetProperty("player_ids").EnumerateArray())
		{
			string id = element.GetString();
			Player found = Players.Find(p => p.Id == id);
			Dictionary<string, object> result = found != null ? Field("player", found.ToJson()) : Field("error", "PlayerNotFound");
			result["player_id"] = id;
			results.Add(result);
		}
		return results;
	}

	// One result per account: the player it is linked to or an error
	object LookupAccounts(JsonElement body)
	{
		List<object> results = new List<object>();
		foreach (JsonElement entry in body.GetProperty("players").EnumerateArray())
		{
			string type = Str(entry, "acc_type");
			string id = Str(entry, "acc_id");
			Player found = PlayerWithAccount(type, id);
			Dictionary<string, object> result = found != null ? Field("player", found.ToJson()) : Field("error", "AccountNotFound");
			result["acc_type"] = type;
			result["acc_id"] = id;
			results.Add(result);
		}
		return results;
	}

	/// <summary>
	/// An account linked to another player is a conflict: the reply names both players until the
	/// request says which to keep. Keeping the other player moves this device over to it.
	/// </summary>
	object LinkAccount(JsonElement body, Player player, string device)
	{
		string type = Str(body, "acc_type");
		string id = Str(body, "acc_id");
		if (string.IsNullOrEmpty(type) || string.IsNullOrEmpty(id))
		{
			throw new Refusal(400, "ValidationFailed");
		}
		type = type.ToLowerInvariant();
		Player other = PlayerWithAccount(type, id);
		if (other != null && other != player)
		{
			if (Bool(body, "resolve_use_other"))
			{
				player.DeviceIds.Remove(device);
				other.DeviceIds.Add(device);
				player = other;
			}
			else if (Bool(body, "resolve_use_mine"))
			{
				other.Accounts.Remove(type);
			}
			else
			{
				Dictionary<string, object> conflict = Field("error", "ResolveLinkConflict");
				conflict["player"] = player.ToJson();
				conflict["other_player"] = other.ToJson();
				return conflict;
			}
		}
		player.Accounts[type] = new Account() { Id = id, Name = Str(body, "acc_name") };
		return Field("player", player.ToJson());
	}

	// Keeps the score as the player's best if it is, and answers its rank among the other players' bests
	object PredictRank(HttpListenerRequest request, Player player)
	{
		Leaderboard board = Board(request.QueryString["lb_id"]);
		int score = int.Parse(request.QueryString["score"], CultureInfo.InvariantCulture);
		board.Submit(player.Id, score);
		int better = board.Scores.Count(s => s.Key != player.Id && board.Beats(s.Value, score));
		Dictionary<string, object> result = Field("rank", better + 1);
		result["lb_id"] = request.QueryString["lb_id"];
		result["score"] = score;
		return result;
	}

	// The best scores of the given players (all when null), best first
	object ListScores(HttpListenerRequest request, HashSet<string> playerIds)
	{
		Leaderboard board = Board(request.QueryString["lb_id"]);
		List<KeyValuePair<string, int>> rows = board.Scores.Where(s => playerIds == null || playerIds.Contains(s.Key))
			.OrderBy(s => board.Ascending ? s.Value : -s.Value).ToList();
		List<object> scores = new List<object>();
		for (int i = 0; i < rows.Count; i++)
		{
			Dictionary<string, object> row = Players.Find(p => p.Id == rows[i].Key).ToJson();
			row["score"] = rows[i].Value;
			row["rank"] = i + 1;
			scores.Add(row);
		}
		Dictionary<string, object> result = Field("scores", scores);
		result["lb_sorting"] = board.Ascending ? "ASC" : "DESC";
		return result;
	}

	// The news for everyone and for this player, newest first
	object CombinedNews(Player player)
	{
		return News.Where(n => n.PlayerId == null || (player != null && n.PlayerId == player.Id))
			.OrderByDescending(n => n.Posted).Select(n => (object)n.ToJson()).ToList();
	}

	// The events not yet closed
	object CurrentEvents()
	{
		DateTime now = DateTime.UtcNow;
		return Events.Where(e => e.Closes > now).Select(e => (object)new Dictionary<string, object>
		{
			["id"] = e.Id,
			["is_open"] = e.Opens <= now,
			["hours_until_open"] = Hours(e.Opens - now),
			["hours_until_close"] = Hours(e.Closes - now)
		}).ToList();
	}

	// A player's new rating of a mission replaces the old one; the reply gives the mission's average
	object RateMission(JsonElement body, Player player)
	{
		string mission = Str(body, "mission_id");
		Ratings.RemoveAll(r => r.PlayerId == player.Id && r.MissionId == mission);
		Ratings.Add(new Rating() { PlayerId = player.Id, MissionId = mission, Value = Int(body, "rating") });
		List<Rating> all = Ratings.FindAll(r => r.MissionId == mission);
		Dictionary<string, object> result = Field("mission_id", mission);
		result["rating_count"] = all.Count;
		result["rating_average"] = all.Average(r => r.Value);
		return result;
	}

	// An empty ticket id opens a ticket; otherwise the message joins the player's ticket of that id
	object SubmitTicket(JsonElement body, Player player)
	{
		string id = Str(body, "ticket_id");
		Ticket ticket;
		if (string.IsNullOrEmpty(id))
		{
			ticket = new Ticket() { Id = NewId("T"), PlayerId = player.Id, Category = Str(body, "category") };
			Tickets.Add(ticket);
		}
		else
		{
			ticket = Tickets.Find(t => t.Id == id && t.PlayerId == player.Id);
			if (ticket == null)
			{
				throw new Refusal(404, "DataUnavailable");
			}
		}
		ticket.Messages.Add(Str(body, "body"));
		Dictionary<string, object> result = Field("ticket_id", ticket.Id);
		result["message_count"] = ticket.Messages.Count;
		return result;
	}

	Player PlayerOnDevice(string device)
	{
		return string.IsNullOrEmpty(device) ? null : Players.Find(p => p.DeviceIds.Contains(device));
	}

	Player PlayerWithAccount(string type, string id)
	{
		Account account;
		return Players.Find(p => p.Accounts.TryGetValue(type.ToLowerInvariant(), out account) && account.Id == id);
	}

	// A board is made with its first score
	Leaderboard Board(string id)
	{
		Leaderboard board;
		if (!Leaderboards.TryGetValue(id, out board))
		{
			board = Leaderboards[id] = new Leaderboard();
		}
		return board;
	}

	string NewId(string prefix)
	{
		return prefix + (++m_lastId);
	}

	void Cache(HttpListenerResponse response)
	{
		response.Headers.Add("Cache-Control", "max-age=" + CacheSeconds);
	}

	static int Hours(TimeSpan span)
	{
		return Math.Max(0, (int)Math.Ceiling(span.TotalHours));
	}

	static Dictionary<string, object> Field(string key, object value)
	{
		return new Dictionary<string, object>() { [key] = value };
	}

	// A field as text, whatever JSON type it came as; null when missing
	static string Str(JsonElement data, string key)
	{
		JsonElement value;
		if (!data.TryGetProperty(key, out value) || value.ValueKind == JsonValueKind.Null)
		{
			return null;
		}
		return value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
	}

	static int Int(JsonElement data, string key)
	{
		string text = Str(data, key);
		return text == null ? 0 : (int)double.Parse(text, CultureInfo.InvariantCulture);
	}

	static bool Bool(JsonElement data, string key)
	{
		JsonElement value;
		return data.TryGetProperty(key, out value) && value.ValueKind == JsonValueKind.True;
	}
}
