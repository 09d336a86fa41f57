public enum LeaderboardScope
{
	Local,		// This device's save game
	Friends,
	Global,
	Custom		// Built in code from several sources
}
