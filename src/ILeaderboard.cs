/// <summary>
/// A list of scores, local or online, sorted best first.
/// </summary>
public interface ILeaderboard
{
	int EntryCount { get; }
	LeaderboardUnits Units { get; }
	LeaderboardSorting Sorting { get; }
	ILeaderboardEntry GetEntry(int index);
}
