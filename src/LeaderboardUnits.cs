public enum LeaderboardUnits
{
	Point,
	Metre,
	Second		// Stored as milliseconds
}
