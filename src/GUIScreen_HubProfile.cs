/*
 * A hub profile screen with tabs that share one switching path: a tab's button click goes to
 * SelectTab, which hides the old tab and runs its Deselected callback, then runs the new tab's
 * Selected callback, which fills that tab's widgets from the rank, challenge, stunt, online and
 * item managers. Awake decides which tabs are live and wires their callbacks, so it must run
 * before OnOpening, which subscribes tab buttons and online events that OnClosing later
 * unsubscribes. The friends list is rebuilt in place by matching player ids, so a friend's element
 * and selection survive a refresh.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class GUIScreen_HubProfile : GUIScreen
{
	/// <summary>
	/// Per-tab settings; Selected must be set before the tab is passed to SelectTab, because it is
	/// called without a null check, while Deselected may stay null.
	/// </summary>
	[System.Serializable]
	public class Tab
	{
		public string title;
		public GUIButton tabButton;
		public GUITransition transition;
		public Vector3 modelPosition;
		public Vector3 modelRotation;
		public float modelScale;
		public Action Selected = null;
		public Action Deselected = null;
	}
	
	[System.Serializable]
	public class ProfileTab : Tab
	{
		public UIWidget window;
		public UILabel playerRankLabel;
		public UILabel playerRankNameLabel;
		/// <summary>
		/// Added after the rank name label's right edge to get the window's minimum width.
		/// </summary>
		public int windowNamePadding = 100;
		public GameObject starsObject;
		public GUIElementList starsList;
		public GameObject allRanksCompleteObject;
		public int allRanksCompleteWindowMinWidth = 1148;
		public GUIElementList challengesList;
		public GameObject noChallengesObject;
		public GameObject allChallengesCompleteObject;
		public GUITransition comboTransition;
		public UILabel comboMaxLabel;
		public Renderer[] comboFillRenderers;
		/// <summary>
		/// Lowest max combo that shows the combo panel; it is also the combo that lights the first
		/// fill renderer.
		/// </summary>
		public int minCombo = 2;
	}
	
	[System.Serializable]
	public class FriendsTab : Tab
	{
		public GUITransition loadingTransition;
		public UIScrollView scrollView;
		public GUITransition friendListTransition;
		public GUIElementList friendList;
		public UIWidget friendListBackground;
		public int friendListBackgroundPadding = 40;
		public GUITransition errorTransition;
		public UILabel errorReasonLabel;
		/// <summary>
		/// Localization term whose parameter receives the translated error message.
		/// </summary>
		public string errorReasonText = "ERROR_CODE";
		public GUITransition noFriendsTransition;
		public GUIButton noFriendsAccountsButton;
	}

	[System.Serializable]
	public class ChallengesTab : Tab
	{
		public GUIElementList itemList;
		public UIWidget itemListBackground;
		/// <summary>
		/// Height of the background when the list adds no offset; the list's y offset is subtracted
		/// from it.
		/// </summary>
		public int itemListBackgroundBaseHeight;
		public PrefabReference starRef;
	}

	public override bool ShouldLookAtUICamera 	{ get {	return true; } }
	
	[Header("General")]
	public bool modelLookAtEnabled = false;
	public GUITouchInteraction touchInteraction;
	public GUITransition playerModelTransition;
	public ModelRenderer playerModel;
	public Transform playerModelPivot;
	public float playerModelOffsetTransitionDuration = 0.5f;
	public GoEaseType playerModelOffsetTransitionEaseType = GoEaseType.QuintOut;
	
	public ProfileTab profileTab;
	public FriendsTab friendsTab;
	public ChallengesTab challengesTab;

	[Header("Camera")]
	public CameraTargetSettings cameraTargetSettings;
	public GoEaseType cameraEaseType = GoEaseType.CubicOut;
	public float cameraEaseDuration = 0.5f;

	/// <summary>
	/// Holds only the tabs that take part in switching, as filled in Awake.
	/// </summary>
	private List<Tab> m_tabs;
	private Tab m_currentTab;
	/// <summary>
	/// At most one friend element is selected; it is cleared on close, on deselecting the friends
	/// tab and on removal.
	/// </summary>
	private GUIElement_HubFriendsPlayer m_selectedFriend;

	public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
    {
        // The stored pose is copied first, and only its position is moved to the mission start,
        // before easing toward the screen's settings; the duration is floored at 0.1 seconds.
        currentTarget.Copy(initialTarget);
        currentTarget.pos = Mission.Instance.StartPos;
        currentTarget.EaseToSettings(cameraTargetSettings, cameraEaseType, elapsedTime, Mathf.Max(0.1f, cameraEaseDuration));
        return true;
    }

	public void SetCurrentTab(Tab tab)
	{
		m_currentTab = tab;
	}

	public override bool OnBack()
	{
		return GUIScreenManager.PopScreen();
	}

	public override void OnUpdate()
	{
		base.OnUpdate();

		// Shows the player model the first time it is not showing and turns on the animator flag
		// that belongs to the equipped item.
		if(!playerModelTransition.IsShowing)
		{
			playerModelTransition.Show();
			Item_Equipment item = ItemManager.Instance.GetItemSet("equipment", "IOS").EquippedItem as Item_Equipment;
			playerModel.SetBool(item.modelBooleanName, true);
		}

		if(touchInteraction.IsHeld)
		{
			Vector3 pos = touchInteraction.LastTouchCenter;
            // ScreenToWorldPoint takes z as depth from the camera, so a camera at z = -10 gets
            // depth 10, which puts the point on the z = 0 plane for a camera looking along +z.
            pos.z = -UICamera.mainCamera.transform.position.z;
			MainCamera.Instance.EnableModelLookAt = true;
      		MainCamera.Instance.SetModelLookAtFixed(UICamera.mainCamera.ScreenToWorldPoint(pos));
		}
        else
        {
            MainCamera.Instance.EnableModelLookAt = false;
            MainCamera.Instance.ClearModelLookAtFixed();
        }
	}

	public override void OnOpening()
	{
		base.OnOpening();

		MainCamera.Instance.EnableModelLookAt = modelLookAtEnabled;

		// The first opening starts on the profile tab; later openings keep whatever tab was last
		// selected or set through SetCurrentTab.
		if(m_currentTab == null)
		{
			m_currentTab = profileTab;
		}

		foreach(Tab tab in m_tabs)
		{
			// Subscribed here and removed in OnClosing, so each opening adds exactly one handler
			// per button.
			tab.tabButton.Clicked += OnTabButtonClicked;
			tab.tabButton.IsSelected = (m_currentTab == tab);
		}

		OnlineManager.Instance.LoggedIn += OnLoggedIn;
		OnlineManager.Instance.FriendPlayersChanged += OnFriendPlayersChanged;

		// Finds the item whose name matches the stored avatar; if none matches, the set's default
		// item is used and its name is written back as the player's avatar.
		string avatar = OnlineManager.Instance.PlayerAvatar;
		Item item = null;
		ItemSet set = ItemManager.Instance.GetItemSet("avatar", "IOS");
		foreach(Item i in set.items)
		{
			if(i.name == avatar)
			{
				item = i;
				break;
			}
		}
		if(!item)
		{
			item = set.items[set.defaultIndex];
			avatar = item.name;
			OnlineManager.Instance.PlayerAvatar = avatar;
		}

		// Forced because m_currentTab already equals this tab, and its content still has to be
		// built on every opening.
		SelectTab(m_currentTab, true);
	}

	public override void OnOpened()
	{
		base.OnOpened();
	}

	public override void OnClosing()
	{
		base.OnClosing();

		MainCamera.Instance.EnableModelLookAt = false;
		MainCamera.Instance.ClearModelLookAtFixed();

		foreach(Tab tab in m_tabs)
		{
			tab.tabButton.Clicked -= OnTabButtonClicked;
		}

		m_selectedFriend = null;

		OnlineManager.Instance.LoggedIn -= OnLoggedIn;
		OnlineManager.Instance.FriendPlayersChanged -= OnFriendPlayersChanged;
	}
	
	private void OnTabButtonClicked(GUIButton button)
	{
		// Clicking the active tab does nothing; for other tabs, Find returns null when the button
		// belongs to no tab in m_tabs.
		if(button != m_currentTab.tabButton)
		{
			Tab tab = m_tabs.Find(t => t.tabButton == button);
			SelectTab(tab);
		}
	}

	private void OnLoggedIn()
	{
		RefreshFriendsTab();
	}

	private void OnFriendPlayersChanged()
	{
		RefreshFriendsTab();
	}

	/// <summary>
	/// Opens the settings screen on its online settings tab through the shared transition screen.
	/// </summary>
	private void OnNoFriendsAccountsButtonClicked(GUIButton button)
	{
		GUIScreen_HubSettings screen = Get<GUIScreen_HubSettings>();
		screen.SetCurrentTab(screen.onlineSettingsTab);
		Get<GUIScreen_HubScreenTransition>().TransitionTo(screen, "settings");
	}
	
	private void OnFriendSelectToggleButtonClicked(GUIButton button)
	{
		GUIElement_HubFriendsPlayer element = friendsTab.friendList.FindElement<GUIElement_HubFriendsPlayer>(f => f.selectToggleButton == button);

		// Keeps a single selection: clicking another friend deselects the previous one, and
		// clicking the selected friend toggles it off.
		if(element != m_selectedFriend && m_selectedFriend != null)
		{
			m_selectedFriend.IsSelected = false;
		}
		element.IsSelected = !element.IsSelected;
		if(element.IsSelected)
		{
			m_selectedFriend = element;
		}
		else
		{
			m_selectedFriend = null;
		}
	}

	void OnFriendRemoveButtonClicked(GUIButton button)
	{
		GUIElement_HubFriendsPlayer friendElement = friendsTab.friendList.FindElement<GUIElement_HubFriendsPlayer>(f => f.removeButton == button);
		// The element is removed from the list, the saved friends and the live friend list, and
		// the selection is cleared because it may have been this element.
		friendsTab.friendList.RemoveElement<GUIElement_HubFriendsPlayer>(f => f == friendElement);
		m_selectedFriend = null;
		SaveGameManager.RemoveFriend(friendElement.Player.id);
		OnlineManager.Instance.FriendPlayers.Remove(friendElement.Player);
		friendsTab.friendList.UpdateElementPositions();
	}

	void OnHubItemProgressButtonClicked(GUIButton button)
	{
		GUIElement_HubItemProgress element = challengesTab.itemList.FindElement<GUIElement_HubItemProgress>(i => i.button == button);

		// Missions lead to the map screen with that mission selected; any other item leads to the
		// shop with that item selected.
		if(element.Item is Mission)
		{
			GUIScreen_HubMainMissions screen = Get<GUIScreen_HubMainMissions>();
			Get<GUIScreen_HubScreenTransition>().TransitionTo(screen, "map");
			screen.SelectMission(element.Item as Mission);
		}
		else
		{
			GUIScreen_HubShop screen = Get<GUIScreen_HubShop>();
			Get<GUIScreen_HubScreenTransition>().TransitionTo(screen, "shop");
			screen.SelectItem(element.Item);
		}
	}
	
	private void RefreshFriendsTab()
	{
		// Online events only rebuild the list while the friends tab is showing, and then they keep
		// the scroll position and skip the loading state.
		if(m_currentTab == friendsTab)
		{
			UpdateFriendsTab(false, true);
		}
	}
	
	private void SelectTab(Tab tab, bool force = false)
	{
		if(tab != m_currentTab || force)
		{
			// On the first call m_currentTab may be null, so there is nothing to hide.
			if(m_currentTab != null)
			{
				m_currentTab.transition.Hide();
				m_currentTab.tabButton.IsSelected = false;
				if(m_currentTab.Deselected != null) m_currentTab.Deselected();
			}

			m_currentTab = tab;
			m_currentTab.tabButton.IsSelected = true;
			m_currentTab.Selected();
			m_currentTab.transition.Show();
			GUIPiece.Get<GUIPiece_HubScreenTitle>().SetTitleText(m_currentTab.title);
		}
	}

	private void OnProfileTabSelected()
	{
		profileTab.playerRankLabel.text = RankManager.Instance.CurrentRank.ToString();
		GUIUtils.SetTerm(profileTab.playerRankNameLabel, RankManager.Instance.CurrentRankDescriptor.name);
		profileTab.starsList.ClearElements();
		// When the rank's stars are all earned, numStars becomes 0 and the all-ranks-complete
		// panel shows instead of stars. Example: 3 stars to complete and 1 earned gives three
		// stars with only the first filled (i < 1).
		int numStars = RankManager.Instance.CurrentRankDescriptor.starsToComplete;
		int spawnedStars = RankManager.Instance.StarsForCurrentRank;
		if(spawnedStars == numStars)
		{
			numStars = 0;
		}
		// Example: label x 200, width 300, padding 100 gives 600; the width then grows to the end
		// of the star row or to allRanksCompleteWindowMinWidth, whichever branch runs.
		float windowMinWidth = profileTab.playerRankNameLabel.transform.localPosition.x + profileTab.playerRankNameLabel.width + profileTab.windowNamePadding;
		if(numStars > 0)
		{
			for(int i = 0; i < numStars; i++)
			{
				GUIElement_CommonStar star = profileTab.starsList.AddElement<GUIElement_CommonStar>();
				star.Setup(i < spawnedStars, true);
			}
			profileTab.starsList.UpdateElementPositions();
			profileTab.starsObject.SetActive(true);
			profileTab.allRanksCompleteObject.SetActive(false);
			windowMinWidth = Mathf.Max(windowMinWidth, profileTab.starsList.transform.localPosition.x + profileTab.starsList.AccumulatedSizeOffset.x);
		}
		else
		{
			profileTab.allRanksCompleteObject.SetActive(true);
			profileTab.starsObject.SetActive(false);
			windowMinWidth = Mathf.Max(windowMinWidth, profileTab.allRanksCompleteWindowMinWidth);
		}
		profileTab.window.width = (int)windowMinWidth;

		profileTab.challengesList.ClearElements();
		List<Challenge> list = Mission.Instance.GenerateChallengeList();
		for(int i = 0; i < list.Count; i++)
		{
			GUIElement_HubChallenge challengeElement = profileTab.challengesList.AddElement<GUIElement_HubChallenge>();
			challengeElement.Challenge = list[i];
		}
		// With no challenges, the empty message or the all-complete message shows, depending on
		// whether every star is held.
		if(profileTab.challengesList.ElementCount == 0)
		{
			bool hasAllStars = ChallengeManager.Instance.HasAllStars;
			profileTab.noChallengesObject.SetActive(!hasAllStars);
			profileTab.allChallengesCompleteObject.SetActive(hasAllStars);
		}
		else
		{
			profileTab.noChallengesObject.SetActive(false);
			profileTab.allChallengesCompleteObject.SetActive(false);
			profileTab.challengesList.UpdateElementPositions();
		}

		int combo = StuntManager.Instance.MaxCombo;
		if(combo >= profileTab.minCombo)
		{
			profileTab.comboMaxLabel.text = combo.ToString();
			// Only one fill renderer is on. Example: minCombo 2 with 4 renderers: combo 5 gives
			// index 3, and combo 9 is clamped to index 3 as well.
			int fillIndex = Mathf.Clamp(combo - profileTab.minCombo, 0, profileTab.comboFillRenderers.Length - 1);
			for(int i = 0; i < profileTab.comboFillRenderers.Length; i++)
			{
				profileTab.comboFillRenderers[i].enabled = (i == fillIndex);
			}
			profileTab.comboTransition.Show();
		}
	}

	void OnProfileTabDeselected()
	{
		profileTab.comboTransition.Hide();
	}
	
	private void OnFriendsTabSelected()
	{
		// Starts a friend lookup, then draws the current list right away; the result arrives later
		// through OnFriendPlayersChanged.
		OnlineManager.Instance.LookupFriends();
		UpdateFriendsTab(true, false);
	}

	void OnFriendsTabDeselected()
	{
		m_selectedFriend = null;
	}

	private void UpdateFriendsTab(bool resetScroll, bool hasLoaded)
	{
		List<OnlinePlayer> friends = new List<OnlinePlayer>();
		// The local player is always the first entry, so a list with a single element means there
		// are no friends.
		friends.Add(OnlineManager.Instance.Player);
		friends.AddRange(OnlineManager.Instance.FriendPlayers);
		foreach(OnlinePlayer friend in friends)
		{
			// An existing element is reused when its player id matches, so refreshes do not
			// duplicate rows and button handlers are assigned only once per element.
			GUIElement_HubFriendsPlayer element = friendsTab.friendList.FindElement<GUIElement_HubFriendsPlayer>(f => f.Player.id == friend.id);
			if(!element)
			{
				element = friendsTab.friendList.AddElement<GUIElement_HubFriendsPlayer>();
				element.selectToggleButton.Clicked = OnFriendSelectToggleButtonClicked;
				element.removeButton.Clicked = OnFriendRemoveButtonClicked;
			}
			element.Setup(friend);
			element.IsSelected = false;
		}

		// Removes rows whose player is no longer in the list, and then clears the selection if the
		// selected row was among those removed.
		int numRemoved = friendsTab.friendList.RemoveAllElements<GUIElement_HubFriendsPlayer>(e => (friends.Find(f => f.id == e.Player.id) == null));

		if(numRemoved > 0)
		{
			if(m_selectedFriend != null)
			{
				if(friendsTab.friendList.FindElement<GUIElement_HubFriendsPlayer>(f => f == m_selectedFriend) == null)
				{
					m_selectedFriend = null;
				}
			}
		}

		if(m_selectedFriend)
		{
			m_selectedFriend.IsSelected = true;
		}

		friendsTab.friendList.SortElements<GUIElement_HubFriendsPlayer>((a, b) => a.CompareTo(b));
		friendsTab.friendList.UpdateElementPositions();
		// Example: spacing 100 with 3 players and padding 40 gives a height of 340.
		friendsTab.friendListBackground.height = (int)(friendsTab.friendList.spacing * friends.Count) + friendsTab.friendListBackgroundPadding;

		// Loading only applies when the caller has not reported a finished load and a login or a
		// friend lookup task is still pending.
		bool isLoading = !hasLoaded && (OnlineManager.Instance.IsLoggingIn || 
		                                OnlineManager.Instance.FindTask<OnlineTask_LookupAccountFriends>() != null ||
		                                OnlineManager.Instance.FindTask<OnlineTask_LookupFriendsById>() != null);

		if(friendsTab.friendList.ElementCount > 1)
		{
			friendsTab.friendListTransition.SetVisible(true);
			friendsTab.loadingTransition.SetVisible(false);
			friendsTab.errorTransition.SetVisible(false);
			friendsTab.noFriendsTransition.SetVisible(false);
		}
		else
		{
			// The error shown comes from the friend lookup when logged in and from the login
			// otherwise; Success and InProgress do not count as errors.
			OnlineClient.Result error = OnlineManager.Instance.IsLoggedIn ? OnlineManager.Instance.LastFriendLookupError : OnlineManager.Instance.LastLoginError;
			bool isError = error != OnlineClient.Result.Success && error != OnlineClient.Result.InProgress;
			friendsTab.friendListTransition.SetVisible(false);
			friendsTab.loadingTransition.SetVisible(isLoading);
			friendsTab.errorTransition.SetVisible(!isLoading && isError);
			friendsTab.noFriendsTransition.SetVisible(!isLoading && !isError);
			if(isError)
			{
				string errorAsString = GUIUtils.GetTermTranslation(OnlineClient.GetDisplayErrorMessage(error));
				GUIUtils.SetTerm(friendsTab.errorReasonLabel, friendsTab.errorReasonText, errorAsString);
			}
		}

		if(resetScroll)
		{
			friendsTab.scrollView.SetDragAmount(0f, 0f, false);
			friendsTab.scrollView.SetDragAmount(0f, 0f, true);
			friendsTab.scrollView.RestrictWithinBounds(true);
		}
		else
		{
			friendsTab.scrollView.RestrictWithinBounds(true);
		}
	}

	private void OnChallengesTabSelected()
	{
		// Totals are counted from zero on each selection, while rows are reused by matching their
		// Item, so selecting the tab again updates rows instead of adding new ones.
		int currentTotalStars = 0;
		int maxTotalStars = 0;

		foreach(Mission mission in MissionManager.Instance.mainMissions)
		{
			int missionTotalStars = mission.MaxStars;
			// Missions with no stars to earn get no row and add nothing to the totals.
			if(missionTotalStars > 0)
			{
				GUIElement_HubItemProgress element = challengesTab.itemList.FindElement<GUIElement_HubItemProgress>(i => i.Item == mission);
				if(element == null)
				{
					element = challengesTab.itemList.AddElement<GUIElement_HubItemProgress>();
					element.button.Clicked = OnHubItemProgressButtonClicked;
				}
				element.Item = mission;
				currentTotalStars += mission.CurrentStars;
				maxTotalStars += mission.MaxStars;
			}
		}

		GUIScreen_HubShop shopScreen = Get<GUIScreen_HubShop>();

		// Every item set named by the shop's tabs adds its items, so the same set can be counted
		// more than once if several tabs name it.
		foreach(GUIScreen_HubShop.Tab tab in shopScreen.tabs)
		{
			foreach(string itemSetName in tab.itemSetNames)
			{
				ItemSet set = ItemManager.Instance.GetItemSet(itemSetName, "IOS");
				AddItemSetItems(set, ref currentTotalStars, ref maxTotalStars);
			}
		}

		challengesTab.itemList.UpdateElementPositions();
		// Example: base 200 with an accumulated y offset of -500 gives a height of 700.
		challengesTab.itemListBackground.height = challengesTab.itemListBackgroundBaseHeight - (int)challengesTab.itemList.AccumulatedSizeOffset.y;
		challengesTab.starRef.GetInstance<GUIElement_CommonStar>().Setup(currentTotalStars, maxTotalStars);
	}

	void AddItemSetItems(ItemSet itemSet, ref int currentTotalStars, ref int maxTotalStars)
	{
		foreach(Item sbItem in itemSet.items)
		{
			Item item = sbItem;
			// Hidden items and items without stars are skipped.
			if(item.hidden == false)
			{
				int itemTotalStars = item.MaxStars;
				if(itemTotalStars > 0)
				{
					GUIElement_HubItemProgress element = challengesTab.itemList.FindElement<GUIElement_HubItemProgress>(i => i.Item == item);
					if(element == null)
					{
						element = challengesTab.itemList.AddElement<GUIElement_HubItemProgress>();
						element.button.Clicked = OnHubItemProgressButtonClicked;
					}
					element.Item = item;
					currentTotalStars += item.CurrentStars;
					maxTotalStars += item.MaxStars;
				}
			}
		}
	}


	protected override void Awake()
	{
		base.Awake();

		// Only the profile and challenges tabs switch. The challenges button takes the friends
		// button's place, and the friends button is hidden.
		m_tabs = new List<Tab>(5);
		m_tabs.Add(profileTab);
		m_tabs.Add(challengesTab);
		
		profileTab.Selected = OnProfileTabSelected;
		profileTab.Deselected = OnProfileTabDeselected;

		challengesTab.tabButton.gameObject.transform.position = friendsTab.tabButton.gameObject.transform.position;
		friendsTab.tabButton.gameObject.SetActive(false);

		challengesTab.Selected = OnChallengesTabSelected;
	}
}
