/*
 * Fills one leaderboard row from an entry: rank, name, score and an icon, with the name theme and
 * extra sprites chosen by the entry's category. Medal entries show a medal sprite and, while the
 * medal is not finalised, a reward sprite. Other entries show an icon, which on the signed-in
 * player's own row comes from the chosen avatar item. Highlighted rows show a highlight sprite and
 * enlarge the icon.
 */
using UnityEngine;

public class GUIElement_CommonLeaderboardEntry : GUIElement_Base
{
    public UILabel rankLabel;

    public UISprite iconSprite;

    public UISprite medalSprite;

    public UILabel playerNameLabel;

    public UILabel scoreLabel;

    public GUILabelTheme normalPlayerNameTheme;

    public GUILabelTheme medalPlayerNameTheme;

    public GUILabelTheme medalCompletePlayerNameTheme;

    public GUILabelTheme dummyPlayerNameTheme;

    public UISprite rewardSprite;

    public string customRewardSpriteName;

    public string customCompleteRewardSpriteName;

    public string starRewardSpriteName;

    public string starCompleteRewardSpriteName;

    public UISprite highlightSprite;

    public int rewardSpriteNamePadding = 140;

    public int highlightIconSize = 128;

    public void Setup(int rank, ILeaderboardEntry entry, LeaderboardUnits units, string playerName, bool highlight)
    {
        // Rank 3 becomes "3.".
        rankLabel.text = rank.ToString() + ".";
        playerNameLabel.text = playerName;
        playerNameLabel.ApplyTheme(GetPlayerNameTheme(entry));
        // Hidden first, so only the medal branch below can show it.
        rewardSprite.enabled = false;
        if (entry.Category == LeaderboardEntryCategory.Medal)
        {
            if (!entry.Medal.IsFinalised)
            {
                // A custom reward takes precedence over a star reward; each one picks the complete
                // or incomplete sprite name.
                if (entry.Medal.reward != null)
                {
                    rewardSprite.spriteName = (entry.Medal.IsComplete ? customCompleteRewardSpriteName : customRewardSpriteName);
                    rewardSprite.enabled = true;
                }
                else if (entry.Medal.rewardStars != 0)
                {
                    rewardSprite.spriteName = (entry.Medal.IsComplete ? starCompleteRewardSpriteName : starRewardSpriteName);
                    rewardSprite.enabled = true;
                }
                if (rewardSprite.enabled)
                {
                    playerNameLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
                }
            }
            medalSprite.enabled = true;
            medalSprite.spriteName = entry.IconName;
            iconSprite.enabled = false;
        }
        else
        {
            medalSprite.enabled = false;
            iconSprite.enabled = true;
            // With an empty icon name the sprite keeps whatever name it already had.
            if (!string.IsNullOrEmpty(entry.IconName))
            {
                if (KTAccountManager.IsLoggedIn())
                {
                    KTUser currentAccount = KTAccountManager.CurrentAccount();
                    // The player's own row ignores the entry's icon and uses the avatar item named
                    // by the online manager, falling back to the set's default index when no item
                    // matches.
                    if (entry.PlayerId == currentAccount.userId)
                    {
                        string playerAvatar = OnlineManager.Instance.PlayerAvatar;
                        Item item = null;
                        ItemSet itemSet = ItemManager.Instance.GetItemSet("avatar", "IOS");
                        foreach (Item candidate in itemSet.items)
                        {
                            if (candidate.name == playerAvatar)
                            {
                                item = candidate;
                                break;
                            }
                        }
                        if (!item)
                        {
                            item = itemSet.items[itemSet.defaultIndex];
                        }
                        iconSprite.spriteName = item.iconName;
                    }
                    else
                    {
                        iconSprite.spriteName = entry.IconName;
                    }
                }
                else
                {
                    iconSprite.spriteName = entry.IconName;
                }
            }
        }
        scoreLabel.text = units.FormatScore(entry.Score);
        if (highlight)
        {
            highlightSprite.enabled = true;
            // Highlighting sets both icon dimensions to highlightIconSize, 128 by default; a row
            // without highlight leaves the icon size as it is.
            iconSprite.width = highlightIconSize;
            iconSprite.height = highlightIconSize;
        }
        else
        {
            highlightSprite.enabled = false;
        }
    }

    /// <summary>
    /// Finalised medals share the dummy theme, other medals use the complete or plain medal theme,
    /// and any category other than Medal and Dummy gets the normal theme.
    /// </summary>
    private GUILabelTheme GetPlayerNameTheme(ILeaderboardEntry entry)
    {
        switch (entry.Category)
        {
            case LeaderboardEntryCategory.Medal:
                if (entry.Medal.IsFinalised)
                {
                    return dummyPlayerNameTheme;
                }
                return entry.Medal.IsComplete ? medalCompletePlayerNameTheme : medalPlayerNameTheme;
            case LeaderboardEntryCategory.Dummy:
                return dummyPlayerNameTheme;
            default:
                return normalPlayerNameTheme;
        }
    }
}
