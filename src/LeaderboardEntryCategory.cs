/// <summary>
/// Where a leaderboard entry came from.
/// </summary>
public enum LeaderboardEntryCategory
{
	SaveGame,
	Personal,
	Online,
	Dummy,
	Medal
}
