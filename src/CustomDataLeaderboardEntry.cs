/// <summary>
/// An entry of a CustomDataLeaderboard, holding the values given when it was made.
/// </summary>
public class CustomDataLeaderboardEntry : ILeaderboardEntry
{
	/// <summary>
	/// Only the constructor assigns these fields, so an entry keeps the values it was made with.
	/// </summary>
	private LeaderboardEntryCategory m_category;
	private string m_iconName;
	private string m_playerId;
	private string m_playerName;
	private int m_score;
	private MissionMedal m_medal;

	/// <summary>
	/// Stores each argument as given, with no checks: a null name or id stays null and is handed
	/// back unchanged by its property.
	/// </summary>
	public CustomDataLeaderboardEntry(LeaderboardEntryCategory category, string iconName, string playerId, string playerName, int score, MissionMedal medal)
	{
		m_category = category;
		m_iconName = iconName;
		m_playerId = playerId;
		m_playerName = playerName;
		m_score = score;
		m_medal = medal;
	}

	/// <summary>
	/// Each property just returns its field.
	/// </summary>
	public LeaderboardEntryCategory Category { get { return m_category; } }
	public string IconName { get { return m_iconName; } }
	public string PlayerId { get { return m_playerId; } }
	public string PlayerName { get { return m_playerName; } }
	public int Score { get { return m_score; } }
	public MissionMedal Medal { get { return m_medal; } }
}
