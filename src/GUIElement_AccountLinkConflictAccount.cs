/*
 * Shows one account in an account-link conflict row: its name, an icon chosen by sprite name and
 * an optional strikeout sprite.
 */
using UnityEngine;

public class GUIElement_AccountLinkConflictAccount : GUIElement_Base
{
    public UILabel nameLabel;

    public UISprite iconSprite;

    public UISprite strikeoutSprite;

    public void Setup(string accountName, string accountSpriteName, bool strikeout)
    {
        nameLabel.text = accountName;
        iconSprite.spriteName = accountSpriteName;
        strikeoutSprite.enabled = strikeout;
    }
}
