/// <summary>
/// Formats a score: Second units are divided by 1000 with two decimals (1500 becomes 1.50), others
/// are whole numbers.
/// </summary>
public static class LeaderboardUnitsExtensions
{
	public static string FormatScore(this LeaderboardUnits units, int value)
	{
		if (units == LeaderboardUnits.Second)
		{
			return (value / 1000.0f).ToString("N2");
		}
		else
		{
			return value.ToString("N0");
		}
	}
}
