/*
 * Renders one row of a friends list for an online player. Setup copies the name, avatar, rank,
 * star count and medal counts into labels. It adds one icon element per linked account and toggles
 * controls that share the same screen space. IsSelected swaps between a selected overlay and the
 * stats view. CompareTo hands ordering to the players themselves, so rows can be sorted.
 */
using UnityEngine;

public class GUIElement_HubFriendsPlayer : GUIElement_Base, System.IComparable<GUIElement_HubFriendsPlayer>
{
	public Color			normalPlayerNameColour = Color.white;
	public Color			localPlayerNameColour = Color.yellow;
	
	public GUIButton		selectToggleButton;
	public GUIButton		removeButton;
	public UISprite			iconSprite;
	public UILabel			playerNameLabel;
	public GUITransition	statsTransition;
	public UILabel			rankLabel;
	public UILabel			starCountLabel;
	public UILabel			goldMedalCountLabel;
	public UILabel			silverMedalCountLabel;
	public UILabel			bronzeMedalCountLabel;
	public GUITransition	selectedTransition;
	public GameObject		accountsObject;
	public GUIElementList	accountList;
	public UILabel			accountsConnectedByLabel;
	
	/// <summary>
	/// Assigned by Setup. Player and CompareTo read it, so they rely on Setup having run first.
	/// </summary>
	private OnlinePlayer	m_player;

	//----------------------------------------------
	// Properties
	//----------------------------------------------
	
	public OnlinePlayer	Player
	{
		get { return m_player; }
	}
	
	public bool	IsSelected
	{
		get { return selectedTransition.IsShowing; }
		// The two views are exclusive: selecting shows the selected overlay and hides the stats,
		// and deselecting does the reverse.
		set { selectedTransition.SetVisible(value, false); statsTransition.SetVisible(!value, false); }
	}
	
	//----------------------------------------------
	// Methods
	//----------------------------------------------
	
	public void	Setup(OnlinePlayer player)
	{
		m_player = player;
		
		// Player Name.
		bool isLocalPlayer = (player.id == OnlineManager.Instance.LastPlayerId);
		playerNameLabel.color = (isLocalPlayer == true ? localPlayerNameColour : normalPlayerNameColour);
		
		// Select Toggle / Remove Buttons.  NOTE: Uses Same Space/GameObject.
		selectToggleButton.gameObject.SetActive(!isLocalPlayer);
		
		// Avatar.
		Item avatar = ItemManager.Instance.GetItem("avatar", m_player.avatar);
		
		if (avatar == null) 
		{
			// An unknown avatar id falls back to the default item of the "avatar"/"IOS" item set,
			// so an icon name is still assigned.
			avatar = ItemManager.Instance.GetItemSet("avatar", "IOS").DefaultItem;
		}
		
		iconSprite.spriteName = avatar.iconName;
		
		// Stats.
		statsTransition.SnapShow();
		rankLabel.text = m_player.rank.ToString();
		// The "D0" format prints the integer with no zero padding, e.g. 7 becomes "7".
		starCountLabel.text = m_player.stars.ToString("D0");
		playerNameLabel.text = (string.IsNullOrEmpty(m_player.name) == false ? m_player.name : SaveGameManager.DefaultPlayerName);
		goldMedalCountLabel.text = m_player.goldMedals.ToString();
		silverMedalCountLabel.text = m_player.silverMedals.ToString();
		bronzeMedalCountLabel.text = m_player.bronzeMedals.ToString();
		
		// Accounts.
		foreach(OnlinePlayer.AccountInfo accountInfo in m_player.accounts)
		{
			GUIElement_HubFriendsPlayerAccount accountElement = accountList.FindElement<GUIElement_HubFriendsPlayerAccount>(
				delegate(GUIElement_HubFriendsPlayerAccount a) { return a.Account == accountInfo.account; } );
			
			if (accountElement == null)
			{
				accountElement = accountList.AddElement<GUIElement_HubFriendsPlayerAccount>();
				accountElement.Account = accountInfo.account;
			}
		}
		
		// The account strip appears only when at least one account element exists. When there are
		// none, the remove button takes the shared slot instead.
		accountsObject.SetActive(accountList.ElementCount > 0);
		
		// Account Connected By / Remove Buttons.  NOTE: Uses Same Space/GameObject.
		removeButton.gameObject.SetActive(accountList.ElementCount == 0);
		
		if (accountList.ElementCount > 0)
		{
			accountList.UpdateElementPositions();
			// Places the connected-by label left of the account icons, one spacing step per
			// element. E.g. spacing 40 with 3 accounts shifts it 120 units left of the list
			// origin.
			accountsConnectedByLabel.transform.localPosition = accountList.transform.localPosition + new Vector3(-accountList.spacing * accountList.ElementCount, 0.0f);
		}
	}
	
	//----------------------------------------------
	// IComparable Interface
	//----------------------------------------------
	
	public int	CompareTo(GUIElement_HubFriendsPlayer other)
	{
		// Row order follows the players' own comparison, so sorting the rows sorts by player.
		return m_player.CompareTo(other.m_player);
	}
}
