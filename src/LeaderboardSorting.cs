public enum LeaderboardSorting
{
	Descending,	// Higher scores are better
	Ascending	// Lower scores are better, e.g. times
}
