// Stands in for KTPlay's leaderboards: it keeps each player's best reported score per board and answers the global board from them, best first; the friends board needs a KTPlay sign-in, so it answers that the service is not available.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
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
		// Board id -> user id -> that user's best score and details
		static Dictionary<string, Dictionary<string, KTUser>> s_boards = new Dictionary<string, Dictionary<string, KTUser>>();

		public static void FriendsLeaderboard(string leaderboardId, int startIndex, int count, MonoBehaviour obj, Callback callback)
		{
			callback(new KTLeaderboardPaginator(), new KTError { description = "KTPlay service is not available" });
		}

		// A page of the board's best scores, highest first
		public static void GlobalLeaderboard(string leaderboardId, int startIndex, int count, MonoBehaviour obj, Callback callback)
		{
			Dictionary<string, KTUser> board;
			KTLeaderboardPaginator page = new KTLeaderboardPaginator();
			if (s_boards.TryGetValue(leaderboardId, out board))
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
			Dictionary<string, KTUser> board;
			if (!s_boards.TryGetValue(leaderboardId, out board))
			{
				board = s_boards[leaderboardId] = new Dictionary<string, KTUser>();
			}
			KTUser user;
			if (!board.TryGetValue(userId, out user) || long.Parse(user.score) < score)
			{
				board[userId] = new KTUser { userId = userId, nickname = nickname, headerUrl = headerUrl, score = score.ToString() };
			}
			callback(null);
		}
	}
}
