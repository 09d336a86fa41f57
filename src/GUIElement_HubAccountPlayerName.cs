/// <summary>
/// A linked account offered as the player's name in the settings.
/// </summary>
public class GUIElement_HubAccountPlayerName : GUIElement_Base
{
	public GUIButton button;
	public UISprite iconSprite;
	public UILabel nameLabel;

	private OnlineAccount m_account;

	public OnlineAccount Account
	{
		get { return m_account; }
	}

	// Only a linked account with a name can name the player
	public bool IsAccountNameValid
	{
		get { return m_account.IsLinked && !string.IsNullOrEmpty(m_account.AccountName); }
	}

	public bool IsSelected
	{
		get { return button.IsSelected; }
		set { button.IsSelected = value; }
	}

	public void Setup(OnlineAccount account)
	{
		m_account = account;
		iconSprite.spriteName = account.iconName;
		nameLabel.text = IsAccountNameValid ? account.AccountName : GUIUtils.GetTermTranslation(account.displayName);
	}
}
