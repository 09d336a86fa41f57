// Stands in for KTPlay's leaderboards: the service is not available, so every request answers with no users and an error.
using System.Collections;
using UnityEngine;

// One page of a leaderboard: KTPlayLeaderboard.KTUser entries
public class KTLeaderboardPaginator
{
	public ArrayList items = new ArrayList();
}

namespace KTPlayLeaderboard
{
	public delegate void Callback(KTLeaderboardPaginator leaderboard, KTError error);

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
		public static void FriendsLeaderboard(string leaderboardId, int startIndex, int count, MonoBehaviour obj, Callback callback)
		{
			Unavailable(callback);
		}

		public static void GlobalLeaderboard(string leaderboardId, int startIndex, int count, MonoBehaviour obj, Callback callback)
		{
			Unavailable(callback);
		}

		static void Unavailable(Callback callback)
		{
			callback(new KTLeaderboardPaginator(), new KTError { description = "KTPlay service is not available" });
		}
	}
}
