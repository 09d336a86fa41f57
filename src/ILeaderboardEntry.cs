/// <summary>
/// One score on a leaderboard.
/// </summary>
public interface ILeaderboardEntry
{
	LeaderboardEntryCategory Category { get; }
	string IconName { get; }
	string PlayerId { get; }
	string PlayerName { get; }
	int Score { get; }
	// Only medal entries carry a medal; all others give null.
	MissionMedal Medal { get; }
}
