/*
 * Fills one side of an account-link conflict with a player's avatar, name, rank, star and coin
 * counts and linked accounts, and marks the given account as struck out.
 */
using UnityEngine;

public class GUILinkConflictPlayer : MonoBehaviour
{
    public UISprite iconSprite;
    public UILabel nameLabel;
    public UILabel rankLabel;
    public UILabel starCountLabel;
    public UILabel coinCountLabel;
    public GUIButton button;
    public GUIElementList accountList;
    
    public void Setup(OnlinePlayer player, OnlineAccount strikeoutAccount)
    {
        Item avatarItem = ItemManager.Instance.GetItem("avatar", player.avatar);
        
        // Without a matching avatar item, the icon keeps whatever sprite it already had.
        if (avatarItem)
        {
            iconSprite.spriteName = avatarItem.iconName;
        }

        nameLabel.text = string.IsNullOrEmpty(player.name) ? SaveGameManager.DefaultPlayerName : player.name;
        rankLabel.text = player.rank.ToString();
        starCountLabel.text = player.stars.ToString();
        // N0 adds group separators, so 12345 shows as 12,345 in English cultures.
        coinCountLabel.text = player.coins.ToString("N0");

        // The account list is rebuilt from scratch on each call, and only the account equal to
        // strikeoutAccount gets the strikeout flag.
        accountList.ClearElements();
        foreach (OnlinePlayer.AccountInfo accountInfo in player.accounts)
        {
            GUIElement_AccountLinkConflictAccount element = accountList.AddElement<GUIElement_AccountLinkConflictAccount>();
            element.Setup(accountInfo.name, accountInfo.account.iconName, (accountInfo.account == strikeoutAccount));
        }
        accountList.UpdateElementPositions();
    }
}
