/*
 * Builds one leaderboard row from a score hashtable. It resolves the avatar id to an icon name,
 * with fallbacks, and replaces an empty player name with the save game default.
 */
using System.Collections;

public class OnlineLeaderboardEntry : ILeaderboardEntry
{
    private string m_iconName;
    private string m_playerId;
    private string m_playerName;
    private int m_score;

    public OnlineLeaderboardEntry(Hashtable data)
    {
        Item avatarItem = ItemManager.Instance.GetItem("avatar", HashtableUtils.GetString(data, "player_avatar"));
        // If no avatar item matches the id, or the match has no icon name, the default item of the
        // "IOS" avatar set is used instead.
        if (!avatarItem || string.IsNullOrEmpty(avatarItem.iconName))
        {
            avatarItem = ItemManager.Instance.GetItemSet("avatar", "IOS").DefaultItem;
        }
        // If the fallback item is also missing, the icon name is an empty string rather than null.
        m_iconName = avatarItem ? avatarItem.iconName : string.Empty;

        m_playerId = HashtableUtils.GetString(data, "player_id");
        m_playerName = HashtableUtils.GetString(data, "player_name");
        if (string.IsNullOrEmpty(m_playerName))
        {
            m_playerName = SaveGameManager.DefaultPlayerName;
        }
        // OnlineLeaderboard stores the score as a double, and here it is read back as an int.
        m_score = HashtableUtils.GetInt(data, "score");
    }

    public LeaderboardEntryCategory Category { get { return LeaderboardEntryCategory.Online; } }
    public string IconName { get { return m_iconName; } }
    public string PlayerId { get { return m_playerId; } }
    public string PlayerName { get { return m_playerName; } }
    public int Score { get { return m_score; } }
    /// <summary>
    /// Online rows carry no medal, so this is always null.
    /// </summary>
    public MissionMedal Medal { get { return null; } }
}
