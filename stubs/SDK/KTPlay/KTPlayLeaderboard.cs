// Stands in for KTPlay's leaderboards: it keeps each player's best reported score per board (in a file in the data folder, across starts) and answers the global board from them, best first; the friends board needs a KTPlay sign-in, so it answers that the service is not available.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

// One page of a leaderboard: KTPlayLeaderboard.KTUser entries
public class KTLeaderboardPaginator
{
	public ArrayList items = new ArrayList();
}

namespace KTPlayLeaderboard
{
	public delegate void Callback(KTLeaderboardPaginator leaderboard, KTError error);
	public delegate void ReportCallback(KTError error);

	public class KTUser
	{
		public string userId;
		public string nickname;
		public string headerUrl;
		public string score;
		public long rank;
	}

	public static class KTPlayLeaderboard
	{
		static readonly JsonSerializerOptions s_json = new JsonSerializerOptions() { IncludeFields = true };

		static string BoardsPath { get { return Path.Combine(Application.persistentDataPath, "KTPlayLeaderboards.json"); } }

		// Board id -> user id -> that user's best score and details, as the file keeps them
		static Dictionary<string, Dictionary<string, KTUser>> Boards()
		{
			return File.Exists(BoardsPath) ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, KTUser>>>(File.ReadAllText(BoardsPath), s_json) : new Dictionary<string, Dictionary<string, KTUser>>();
		}

		public static void FriendsLeaderboard(string leaderboardId, int startIndex, int count, MonoBehaviour obj, Callback callback)
		{
			callback(new KTLeaderboardPaginator(), new KTError { description = "KTPlay service is not available" });
		}

		// A page of the board's best scores, highest first
		public static void GlobalLeaderboard(string leaderboardId, int startIndex, int count, MonoBehaviour obj, Callback callback)
		{
			Dictionary<string, KTUser> board;
			KTLeaderboardPaginator page = new KTLeaderboardPaginator();
			if (Boards().TryGetValue(leaderboardId, out board))
			{
				List<KTUser> rows = board.Values.OrderByDescending(u => long.Parse(u.score)).ToList();
				for (int i = startIndex; i < rows.Count && i < startIndex + count; i++)
				{
					rows[i].rank = i + 1;
					page.items.Add(rows[i]);
				}
			}
			callback(page, null);
		}

		// Keeps the score if it is the user's best on that board
		public static void ReportScore(string leaderboardId, long score, string userId, string nickname, string headerUrl, ReportCallback callback)
		{
			Dictionary<string, Dictionary<string, KTUser>> boards = Boards();
			Dictionary<string, KTUser> board;
			if (!boards.TryGetValue(leaderboardId, out board))
			{
				board = boards[leaderboardId] = new Dictionary<string, KTUser>();
			}
			KTUser user;
			if (!board.TryGetValue(userId, out user) || long.Parse(user.score) < score)
			{
				board[userId] = new KTUser { userId = userId, nickname = nickname, headerUrl = headerUrl, score = score.ToString() };
				File.WriteAllText(BoardsPath, JsonSerializer.Serialize(boards, s_json));
			}
			callback(null);
		}
	}
}
