/*
 * Drives the hub settings screen, which has three tabs: general audio and info buttons, online
 * player name, avatar and accounts, and language choice. Awake builds the tab list and wires the
 * permanent button handlers. OnOpening attaches the tab handlers and the language listener, fills
 * the name, avatar and account widgets from OnlineManager, ItemManager and SoundManager, and then
 * force-selects the current tab. OnClosing detaches those same handlers, so each opening is paired
 * with exactly one closing. Inside the online tab, the sub-panels swap with the tab's main
 * transition: when one is shown, the main view is hidden, and going back restores it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using I2.Loc;

public class GUIScreen_HubSettings : GUIScreen {

	[Serializable]
	public class Tab {
		public string title;
		public GUIButton tabButton;
		public GUITransition transition;

		public Action Selected;
		public Action Deselected;
	}
	[Serializable]
	public class GeneralSettingsTab : Tab{
        public GUITransition redemptionTransition;
		public GUIButton creditsButton;
		public GUIButton supportButton;
		public GUIButton newsButton;
		public GUIButton tutorialsButton;
        public GUIButton redemptionButton;
        public GUIButton ContactYodo1Button;
		public GUIButton musicButton;
		public UILabel musicLabel;
		public GUIButton sfxButton;
		public UILabel sfxLabel;
		public Color audioDisabledLabelColour = Color.white;
		public Color audioEnabledLabelColour = new Color(255f, 228f, 75f, 255f);
	}
	[Serializable]
	public class OnlineSettingsTab : Tab{
		public UILabel playerNameLabel;
		public GUIButton playerNameEditButton;
		public GUIElementList accountList;
		public GUIButton showAccountFinePrintButton;
		public GUITransition serverErrorTransition;
		public UILabel serverErrorReasonLabel;
		public GUIButton hideServerErrorButton;

		public GUITransition accountFinePrintTransition;
		public GUIButton hideAccountFinePrintButton;

		public GUITransition playerNameTransition;
		public GUIElementList accountPlayerNameList;
		public GUIButton customPlayerNameButton;
		public UIInput customPlayerNameInput;
		public GUITransition customPlayerNameHintTransition;
		public GUIButton playerNameBackButton;
		public GUIButton playerAvatarEditButton;
		public UISprite playerAvatarSprite;
		public GUITransition playerAvatarTransition;
		public UIGrid playerAvatarGrid;
		public GUIElement_HubPlayerAvatar playerAvatarPrefab;
		public GUIButton playerAvatarBackButton;

		public string authFailedString = "ACCOUNT_AUTH_FAILED_REASON";
	}
	[Serializable]
	public class LanguageButtonData {
		public string languageName;
		public GUIButton languageButton;
	}
	[Serializable]
	public class LanguageSettingsTab : Tab{
		/// <summary>
		/// Each entry maps one button to the language name passed to LocManager.
		/// OnLanguageButtonClicked matches them by button reference.
		/// </summary>
		public LanguageButtonData[] languageButtons;
		/// <summary>
		/// Labels whose terms are set again in OnLanguageChanged so that they pick up the new
		/// language.
		/// </summary>
		public Localize[] refreshOnLanguageChanged;
	}

	[Header("General")]
	public GeneralSettingsTab generalSettingsTab;
	public OnlineSettingsTab onlineSettingsTab;
	public LanguageSettingsTab languageSettingsTab;
	[Header("Camera")]
	public CameraTargetSettings cameraTargetSettings;
	public GoEaseType cameraEaseType = GoEaseType.CubicOut;
	public float cameraEaseDuration = 0.5f;
    public UITexture AboutBackground;
	/// <summary>
	/// Filled once in Awake. OnOpening, OnClosing and OnTabButtonClicked iterate or search it, so
	/// Awake must run before the screen opens.
	/// </summary>
	private List<Tab> m_tabs;
	/// <summary>
	/// Remembered across openings, so reopening the screen returns to the last tab; it falls back
	/// to the general tab only when still null.
	/// </summary>
	private Tab m_currentTab;


	/// <summary>
	/// Index of the chosen account name in the player-name list, or -1 when the custom typed name
	/// is in use.
	/// </summary>
	private int m_selectedAccountPlayerNameIndex = -1;

	/// <summary>
	/// Avatar widgets survive between openings; OnOpening adds only avatars not already present, so
	/// repeated openings create no duplicates.
	/// </summary>
	private List<GUIElement_HubPlayerAvatar> m_playerAvatars = new List<GUIElement_HubPlayerAvatar>();

	// GUIScreen
	public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget) {
		// Starts from the initial target and moves the position to the mission start, then eases
		// towards cameraTargetSettings. The duration is floored at 0.1, so a setting of 0 eases
		// over 0.1 seconds instead of dividing by zero.
		currentTarget.Copy(initialTarget);
		currentTarget.pos = Mission.Instance.StartPos;
		currentTarget.EaseToSettings(cameraTargetSettings, cameraEaseType, elapsedTime, Mathf.Max(0.1f, cameraEaseDuration));
		return true;
	}
	public void SetCurrentTab(Tab tab) {
		m_currentTab = tab;
    }
	public override bool OnBack() {
		// Back pops this screen off the manager's stack and reports whether that succeeded.
		return GUIScreenManager.PopScreen();
	}
	public override void OnUpdate() {
		base.OnUpdate();

		// Checked every frame in priority order: an account-link conflict wins over a save
		// conflict, which wins over unread news, and only one of the three is acted on per update.
		if (GUIScreen.Get<GUIScreen_AccountLinkConflict>().ShouldShow) {
			GUIScreenManager.PushScreen<GUIScreen_AccountLinkConflict>();
		} else if (GUIScreen.Get<GUIScreen_SaveGameConflict>().ShouldShow) {
			GUIScreenManager.PushScreen<GUIScreen_SaveGameConflict>();
		} else if (GUIScreen.Get<GUIScreen_HubNews>().HasNewNews) {
			GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(GUIScreen.Get<GUIScreen_HubNews>(), "news", false);
		}
	}
	public override void OnOpening() {
		base.OnOpening();
		// The first opening defaults to the general tab; later openings keep whatever tab was last
		// selected.
		if (m_currentTab == null) {
			m_currentTab = generalSettingsTab;
		}

		// setup buttons
		foreach (Tab tab in m_tabs) {
			// Added on every opening and removed in OnClosing, keeping one subscription per open
			// screen.
			tab.tabButton.Clicked += OnTabButtonClicked;
			tab.tabButton.IsSelected = (m_currentTab == tab);
		}
		// listen for language change event
		LocManager.LanguageChanged += OnLanguageChanged;

        // The online tab's header button is deactivated on every opening, so that tab cannot be
        // reached through the tab bar.
        onlineSettingsTab.tabButton.gameObject.SetActive(false);

		// online settings
		onlineSettingsTab.playerNameLabel.text = OnlineManager.Instance.PlayerName;
		string avatarName = OnlineManager.Instance.PlayerAvatar;
		Item avatarItem = null;
		ItemSet avatarItemSet = ItemManager.Instance.GetItemSet("avatar", "IOS");
		// Looks up the stored avatar by name in the avatar item set. If it is not found, the set's
		// default item is used and written back to OnlineManager, so the stored value always names
		// a real item.
		foreach (Item item in avatarItemSet.items) {
            if (item.name == avatarName) {
				avatarItem = item;
				break;
			}
		}
		if (avatarItem == null) {
			avatarItem = avatarItemSet.items[avatarItemSet.defaultIndex];
			avatarName = avatarItem.name;
			OnlineManager.Instance.PlayerAvatar = avatarName;
		}
		onlineSettingsTab.playerAvatarSprite.spriteName = avatarItem.iconName;

		// player avatars
		foreach (Item item in avatarItemSet.items) {
			Item avatarItem1 = item;
			// Hidden avatars appear only once unlocked; visible but locked ones still get a
			// widget, and clicking them does nothing.
			if (avatarItem1.hidden && !avatarItem1.Unlocked) { continue; }
			// The loop variable is copied so the lambda compares against this item. The Find guard
			// skips avatars that already have a widget from an earlier opening.
			if (m_playerAvatars.Find((GUIElement_HubPlayerAvatar a) => a.Avatar == avatarItem1) == null) {
				GameObject obj = NGUITools.AddChild(onlineSettingsTab.playerAvatarGrid.gameObject, onlineSettingsTab.playerAvatarPrefab.gameObject);
				GUIElement_HubPlayerAvatar avatar = obj.GetComponent<GUIElement_HubPlayerAvatar>();
				m_playerAvatars.Add(avatar);
				avatar.Setup(avatarItem1);
				avatar.button.Clicked += OnPlayerAvatarButtonClicked;
			}
		}
		// Lays out the grid after children are added so that new avatars get positions.
		onlineSettingsTab.playerAvatarGrid.Reposition();

		// general settings
		generalSettingsTab.musicButton.IsSelected = SoundManager.Instance.MusicEnabled;
		generalSettingsTab.sfxButton.IsSelected = SoundManager.Instance.SFXEnabled;
		UpdateAudioLabels();
		
		// accounts
		SetupAccounts();

		// select what tab to be on
		SelectTab(m_currentTab, true);
        // The redemption panel is shown only when the Android manager reports code entry as open
        // and no code has been redeemed in the save.
        if (Yodo1AndroidManager.isActCodeOpen()&&!SaveGameManager.HasUsedRedemptionCode)
        {
            generalSettingsTab.redemptionTransition.Show();
        }
        else
        {
            generalSettingsTab.redemptionTransition.Hide();
        }

	}
	public override void OnOpened() {
		base.OnOpened();
	}
	public override void OnClosing() {
		base.OnClosing();
		// Mirrors the subscriptions made in OnOpening; skipping this would stack duplicate tab
		// handlers on the next opening.
		foreach (Tab tab in m_tabs) {
			tab.tabButton.Clicked -= OnTabButtonClicked;
		}
		LocManager.LanguageChanged -= OnLanguageChanged;
	}

	// Button callbacks
	private void OnTabButtonClicked(GUIButton button) {
		// Clicking the tab that is already active does nothing. Otherwise the tab owning the
		// clicked button is found and selected.
		if (button != m_currentTab.tabButton) {
			Tab tab = m_tabs.Find((Tab t) => t.tabButton == button);
			SelectTab(tab);
		}
	}
	private bool HasLoginError() {
        OnlineClient.Result result = OnlineManager.Instance.LastLoginError;
		// Anything other than Success or InProgress counts as an error, so an attempt that is
		// still running shows no message.
		return (result != OnlineClient.Result.Success && result != OnlineClient.Result.InProgress);
	}
	private void ShowLoginError() {
		// Hide while showing
		onlineSettingsTab.transition.Hide();
		// Add server error
		onlineSettingsTab.serverErrorReasonLabel.text = GUIUtils.GetTermTranslation(OnlineClient.GetDisplayErrorMessage(OnlineManager.Instance.LastLoginError));
		onlineSettingsTab.serverErrorTransition.Show();
	}
	private void ShowLinkAccountError(OnlineAccount account) {
		// Hide while showing
		onlineSettingsTab.transition.Hide();
		
        string reason;
		// An account-specific failure reason is preferred and passed into the authFailedString
		// term. Otherwise the generic message for the account's last result code is shown.
		if (!string.IsNullOrEmpty(account.LastAuthFailReason)) {
			reason = GUIUtils.GetTermTranslation(onlineSettingsTab.authFailedString, account.LastAuthFailReason);
		} else {
			reason = GUIUtils.GetTermTranslation(OnlineClient.GetDisplayErrorMessage(account.LastResult));
		}
		// Add server error
		onlineSettingsTab.serverErrorReasonLabel.text = reason;
		onlineSettingsTab.serverErrorTransition.Show();

		// The error is cleared after display, so the same failure is not reported again.
		account.ClearError();
	}
	private void OnLanguageChanged() {
		// Titles are term keys, so setting them again after a language switch re-translates the
		// header.
		GUIPiece.Get<GUIPiece_HubScreenTitle>().SetTitleText(m_currentTab.title);
		// Refresh localized labels
		foreach (Localize label in languageSettingsTab.refreshOnLanguageChanged) {
			// Setting a label's own term again forces it to re-localise into the new language.
			label.SetTerm(label.Term);
		}
	}
	private void UpdateAudioLabels() {
		// Each label takes the enabled or disabled colour from its matching SoundManager flag.
		// This runs after every toggle and on opening.
		if (SoundManager.Instance.MusicEnabled) {
			generalSettingsTab.musicLabel.color = generalSettingsTab.audioEnabledLabelColour;
		} else {
			generalSettingsTab.musicLabel.color = generalSettingsTab.audioDisabledLabelColour;
		}
		if (SoundManager.Instance.SFXEnabled) {
			generalSettingsTab.sfxLabel.color = generalSettingsTab.audioEnabledLabelColour;
		} else {
			generalSettingsTab.sfxLabel.color = generalSettingsTab.audioDisabledLabelColour;
		}
	}

	// General buttons
	private void OnCreditsButtonClicked(GUIButton button) {
		MissionManager.Instance.StartTemporaryMission(MissionManager.Instance.creditsMission);
	}
	private void OnSupportButtonClicked(GUIButton button) {
		GUIScreenManager.PushScreen<GUIScreen_HubSupport>();
	}
	private void OnNewsButtonClicked(GUIButton button) {
		GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(GUIScreen.Get<GUIScreen_HubNews>(), "news", false);
	}

    private void OnRedemptionButtonClicked(GUIButton button)
    {
        // Opens the redemption-code UI; the outcome arrives later in redemptionCallBack, which was
        // subscribed in Awake.
        Yodo1AndroidManager.showRedemption();
    }

    private void OnContactYodo1ButtonClicked(GUIButton button)
    {
        // Opens a popup, then enlarges the tip piece's label and lets it resize freely to fit its
        // text.
        GameTools.PopWindows("YODO1_NAME", "CUSTOMER_SERVICE");
        GUIPiece_Tip tip = GUIPiece.Get<GUIPiece_Tip>();
        UILabel label = tip.SetLabel();
        label.fontSize = 70;
        label.overflowMethod = UILabel.Overflow.ResizeFreely;
    }

	private void OnTutorialsButtonClicked(GUIButton button) {
		// Hides the hub background and replaces the screen stack with the tutorials screen over
		// the title screen, so this settings screen is left entirely.
		GUIPiece.Get<GUIPiece_HubScreenBackground>().Hide();
		GUIScreenManager.SetScreens(GUIScreen.Get<GUIScreen_Tutorials>(), GUIScreen.Get<GUIScreen_Title>());
	}

	private void OnMusicButtonClicked(GUIButton button) {
		// Takes the button's selection state as the new enabled flag, then recolours the labels to
		// match.
		SoundManager.Instance.MusicEnabled = generalSettingsTab.musicButton.IsSelected;
		UpdateAudioLabels();
	}
	private void OnSFXButtonClicked(GUIButton button) {
		SoundManager.Instance.SFXEnabled = generalSettingsTab.sfxButton.IsSelected;
		UpdateAudioLabels();
	}

	// Online Settings
	private void OnNoFriendsAccountsButtonClicked(GUIButton button) {
		SelectTab(onlineSettingsTab);
	}
	private void OnAccountFinePrintButtonClicked(GUIButton button) {
		if (button == onlineSettingsTab.showAccountFinePrintButton) {
			// One handler serves both fine-print buttons and tells them apart by reference.
			// Showing the fine print requires the main view to be visible and the panel to be
			// hidden, so double clicks do not toggle twice.
			if (!onlineSettingsTab.accountFinePrintTransition.IsShowing && onlineSettingsTab.transition.IsShowing) {
				onlineSettingsTab.accountFinePrintTransition.Show();
				onlineSettingsTab.transition.Hide();
			}
		} else if (button == onlineSettingsTab.hideAccountFinePrintButton) {
			if (onlineSettingsTab.accountFinePrintTransition.IsShowing) {
				onlineSettingsTab.accountFinePrintTransition.Hide();
				onlineSettingsTab.transition.Show();
			}
		}
	}
	private void OnHideServerErrorButtonClicked(GUIButton button) {
		// should already be hidden
		onlineSettingsTab.serverErrorTransition.Hide();
		// restore view
		onlineSettingsTab.transition.Show();
	}

	// player name
	private void OnPlayerNameEditButtonClicked(GUIButton button) {
		// Opens the name panel only from the main view, then fills it from the current accounts
		// and name.
		if (!onlineSettingsTab.playerNameTransition.IsShowing && onlineSettingsTab.transition.IsShowing) {
			onlineSettingsTab.playerNameTransition.Show();
			onlineSettingsTab.transition.Hide();
			SetupPlayerNameContent();
		}
	}
	private void OnAccountPlayerNameButtonClicked(GUIButton button) {
		// find account
		int index = onlineSettingsTab.accountPlayerNameList.FindElementIndex<GUIElement_HubAccountPlayerName>((a) => { return a.button == button && a.IsAccountNameValid; });
		if (index != -1) {
			SelectPlayerName(index);
		}
	}
	private void OnCustomPlayerNameButtonClicked(GUIButton button) {
		SelectPlayerName(-1);
	}
	public void OnCustomPlayerNameInputSelected() {
		SelectPlayerName(-1);
	}
	public void OnCustomPlayerNameInputChanged() {
		// In custom mode, the typed text becomes the player name. The hint is shown while no valid
		// linked account has that exact name, and hidden when the name matches one.
		if (m_selectedAccountPlayerNameIndex == -1) {
			OnlineManager.Instance.PlayerName = onlineSettingsTab.customPlayerNameInput.value;
            
            string customPlayerName = onlineSettingsTab.customPlayerNameInput.value;
            GUIElement_HubAccountPlayerName playerAccount = onlineSettingsTab.accountPlayerNameList.FindElement<GUIElement_HubAccountPlayerName>(a => a.IsAccountNameValid && a.Account.AccountName == customPlayerName);
            onlineSettingsTab.customPlayerNameHintTransition.SetVisible(playerAccount == null, false);

		} else {
			onlineSettingsTab.customPlayerNameHintTransition.Hide();
		}
        onlineSettingsTab.playerNameLabel.text = OnlineManager.Instance.PlayerName;
        // After any change, the visible label is refreshed from OnlineManager, and GameManager is
        // told to update its nickname.
        GameManager.Instance.SetNickName(null);
	}
	/// <summary>
	/// Index -1 selects the custom name and copies the input text into OnlineManager. Any other
	/// index marks that list element as selected, clears the others, and uses that account's name.
	/// For example, index 1 selects element 1 and deselects element 0 and the custom button.
	/// </summary>
	private void SelectPlayerName(int index) {
		m_selectedAccountPlayerNameIndex = index;
		if (m_selectedAccountPlayerNameIndex == -1) {
			onlineSettingsTab.customPlayerNameButton.IsSelected = true;
			OnlineManager.Instance.PlayerName = onlineSettingsTab.customPlayerNameInput.value;
		} else {
			onlineSettingsTab.customPlayerNameButton.IsSelected = false;
		}
		for (int i = 0; i < onlineSettingsTab.accountPlayerNameList.ElementCount; i++) {
			GUIElement_HubAccountPlayerName account = onlineSettingsTab.accountPlayerNameList.GetElementAt<GUIElement_HubAccountPlayerName>(i);
			if (i == m_selectedAccountPlayerNameIndex) {
				account.IsSelected = true;
				OnlineManager.Instance.PlayerName = account.Account.AccountName;
			} else {
				account.IsSelected = false;
			}
		}

        // check to see if the selected name is already in use by linked account
        OnCustomPlayerNameInputChanged();
	}


	/// <summary>
	/// Leaving the name panel restores the main view and re-runs the name check, so the label
	/// matches the final choice.
	/// </summary>
	private void OnPlayerNameBackButtonClicked(GUIButton button) {
		if (onlineSettingsTab.playerNameTransition.IsShowing) {
			onlineSettingsTab.playerNameTransition.Hide();
			onlineSettingsTab.transition.Show();
            OnCustomPlayerNameInputChanged();
		}
	}

	// player avatars
	private void OnPlayerAvatarEditButtonClicked(GUIButton button) {
		if (!onlineSettingsTab.playerAvatarTransition.IsShowing && onlineSettingsTab.transition.IsShowing) {
			onlineSettingsTab.playerAvatarTransition.Show();
			onlineSettingsTab.transition.Hide();
			SetupPlayerAvatarContent();
		}
	}
	private void OnPlayerAvatarButtonClicked(GUIButton button) {
		if (onlineSettingsTab.playerAvatarTransition.IsShowing) {
			// Ignored unless the avatar panel is open. Locked avatars are not applied. Choosing
			// one stores its name, updates the preview sprite and makes it the only selected
			// widget.
			GUIElement_HubPlayerAvatar avatar = m_playerAvatars.Find((GUIElement_HubPlayerAvatar a) => a.button == button);
			if (avatar.Avatar.Unlocked) {
				OnlineManager.Instance.PlayerAvatar = avatar.Avatar.name;
				onlineSettingsTab.playerAvatarSprite.spriteName = avatar.Avatar.iconName;
				m_playerAvatars.ForEach((GUIElement_HubPlayerAvatar a) => a.IsSelected = (a == avatar));
			}
		}
	}
	private void OnPlayerAvatarBackButtonClicked(GUIButton button) {
		if (onlineSettingsTab.playerAvatarTransition.IsShowing) {
			onlineSettingsTab.playerAvatarTransition.Hide();
			onlineSettingsTab.transition.Show();
		}
	}

	private void OnShowLinkErrorClicked(GUIElement_HubSettingsAccount elem, OnlineAccount account) {
		ShowLinkAccountError(account);
	}
	private void OnLanguageButtonClicked(GUIButton button) {
		// Stays empty when the button is in no entry, which leaves the language unchanged. The
		// analytics event and the switch happen only when the chosen language differs from the
		// current one.
		string languageName = string.Empty;
		foreach (LanguageButtonData data in languageSettingsTab.languageButtons) {
			if (data.languageButton == button) {
				languageName = data.languageName;
				break;
			}
		}
		if (!string.IsNullOrEmpty(languageName)) {
			if (!LocManager.Instance.IsCurrentLanguage(languageName)) {
				AnalyticsManager.SendEvent("language_change", "language", languageName);
				LocManager.Instance.SetLanguage(languageName);
			}
		}
		// Runs in every case so that exactly the current language's button shows as selected.
		UpdateLanguageButtons();
	}
	private void UpdateLanguageButtons() {
		foreach (LanguageButtonData data in languageSettingsTab.languageButtons) {
			data.languageButton.CurrentState = LocManager.Instance.IsCurrentLanguage(data.languageName) ? GUIButton.State.Selected : GUIButton.State.Normal;
		}
	}
	private void SetupAccounts() {
		// Populates the account list only once, while it is still empty. Accounts beyond
		// maxElementCount are skipped, and each element reports link errors back through
		// OnShowLinkErrorClicked.
		if (OnlineAccount.Instances.Count > 0 && onlineSettingsTab.accountList.ElementCount == 0) {
			for (int i = 0; i < OnlineAccount.Instances.Count; i++) {
				OnlineAccount account = OnlineAccount.Instances[i];
				if (onlineSettingsTab.accountList.ElementCount >= onlineSettingsTab.accountList.maxElementCount) { continue; }
				GUIElement_HubSettingsAccount elem = onlineSettingsTab.accountList.AddElement<GUIElement_HubSettingsAccount>();
				elem.ShowLinkErrorClicked += OnShowLinkErrorClicked;
				elem.SetAccount(account);
			}
			onlineSettingsTab.accountList.UpdateElementPositions();
		}
	}

	private void SetupPlayerNameContent() {
		string playerName = OnlineManager.Instance.PlayerName;
		// Resets to custom mode, then reuses an element per account or adds one. The plain
		// assignment replaces any earlier click handler on a reused button.
		m_selectedAccountPlayerNameIndex = -1;
		GUIElementList accountList = onlineSettingsTab.accountPlayerNameList;
		bool firstValidPlayerName = false;
		for (int i = 0; i < OnlineAccount.Instances.Count; i++) {
			OnlineAccount account = OnlineAccount.Instances[i];
			GUIElement_HubAccountPlayerName elem = accountList.FindElement<GUIElement_HubAccountPlayerName>((a) => { return a.Account == account; });
			if (elem == null) {
				elem = accountList.AddElement<GUIElement_HubAccountPlayerName>();
				elem.button.Clicked = OnAccountPlayerNameButtonClicked;
			}
			elem.Setup(account);
			// Only the first valid account whose name equals the current player name is selected,
			// and its position in OnlineAccount.Instances becomes the selected index. Later
			// accounts with the same name are left unselected.
			if (elem.IsAccountNameValid && elem.Account.AccountName == playerName && !firstValidPlayerName) {
				m_selectedAccountPlayerNameIndex = i;
				elem.IsSelected = true;
				firstValidPlayerName = true;
			} else {
				elem.IsSelected = false;
			}
		}
		accountList.UpdateElementPositions();
		// make sure custom name is first input
		onlineSettingsTab.customPlayerNameInput.value = OnlineManager.Instance.PlayerName;
		onlineSettingsTab.customPlayerNameButton.IsSelected = (m_selectedAccountPlayerNameIndex == -1);
		onlineSettingsTab.customPlayerNameHintTransition.SetVisible((m_selectedAccountPlayerNameIndex == -1), true);
    }
	private void SetupPlayerAvatarContent() {
		string playerAvatarName = OnlineManager.Instance.PlayerAvatar;
		// Marks only the widget whose item name equals the stored avatar.
		m_playerAvatars.ForEach((GUIElement_HubPlayerAvatar a) => a.IsSelected = (a.Avatar.name == playerAvatarName));
	}
	
	private void SelectTab(Tab tab, bool force = false) {
		// Runs when switching to a different tab, or when forced. The old tab is hidden and
		// deselected and its Deselected callback fires before the new tab is shown, selected and
		// titled.
		if (tab != m_currentTab || force) {
			if (m_currentTab != null) {
				m_currentTab.transition.Hide();
				m_currentTab.tabButton.IsSelected = false;
				if (m_currentTab.Deselected != null) {
					m_currentTab.Deselected();
				}
			}

			m_currentTab = tab;
			m_currentTab.transition.Show();
			m_currentTab.tabButton.IsSelected = true;
			m_currentTab.Selected();
			GUIPiece.Get<GUIPiece_HubScreenTitle>().SetTitleText(m_currentTab.title);
		}
	}
	private void OnGeneralSettingsTabSelected() {
	}
	private void OnOnlineSettingsTabSelected() {
		// Entering the online tab shows any pending login error, then notifies each account
		// element that it is showing.
		if (HasLoginError()) {
			ShowLoginError();
		}
		for (int i = 0; i < onlineSettingsTab.accountList.ElementCount; i++) {
			onlineSettingsTab.accountList.GetElementAt<GUIElement_HubSettingsAccount>(i).OnShowing();
		}
	}
	private void OnOnlineSettingsTabDeselected() {
		// Leaving the online tab closes every sub-panel and the error, so the next visit starts on
		// the main view; account elements are notified that they are hiding.
		onlineSettingsTab.accountFinePrintTransition.Hide();
		onlineSettingsTab.playerNameTransition.Hide();
		onlineSettingsTab.playerAvatarTransition.Hide();
		onlineSettingsTab.customPlayerNameHintTransition.Hide();
		onlineSettingsTab.serverErrorTransition.Hide();
		// element updates
		for (int i = 0; i < onlineSettingsTab.accountList.ElementCount; i++) {
			onlineSettingsTab.accountList.GetElementAt<GUIElement_HubSettingsAccount>(i).OnHiding();
		}
	}
	private void OnLanguageSettingsTabSelected() {
		UpdateLanguageButtons();
	}
	private void OnHelpTabSelected() {
	}

    private void redemptionCallBack(bool sccess)
    {
        // On success, the redemption product's purchase is granted, the button is hidden, and the
        // used flag is set before saving and syncing so that the flag is persisted. A failure
        // changes nothing.
        if (sccess)
        {
            ItemManager.Instance.FindProduct("product_redemption").OnPurchase();
            HideRedemptionButton();
            SaveGameManager.HasUsedRedemptionCode = true;
            SaveGameManager.Save();
            SaveGameManager.Synchronise(false);
        }

    }

    private void HideRedemptionButton()
    {
        // Removes both the panel and its button, and shrinks the about background to a fixed
        // height to fill the space they leave.
        generalSettingsTab.redemptionTransition.gameObject.SetActive(false);
        generalSettingsTab.redemptionButton.gameObject.SetActive(false);
        AboutBackground.height = 756;

    }
	protected override void Awake() {
		base.Awake();
		// The list order sets the order used by OnOpening, OnClosing and the tab lookup.
		m_tabs = new List<Tab>();
		m_tabs.Add(generalSettingsTab);
		m_tabs.Add(onlineSettingsTab);
		m_tabs.Add(languageSettingsTab);

		// setup tab callbacks
		generalSettingsTab.Selected += OnGeneralSettingsTabSelected;
		onlineSettingsTab.Selected += OnOnlineSettingsTabSelected;
		onlineSettingsTab.Deselected += OnOnlineSettingsTabDeselected;
		languageSettingsTab.Selected += OnLanguageSettingsTabSelected;
		
		// setup button callbacks - online settings
		onlineSettingsTab.showAccountFinePrintButton.Clicked += OnAccountFinePrintButtonClicked;
		onlineSettingsTab.hideAccountFinePrintButton.Clicked += OnAccountFinePrintButtonClicked;
		onlineSettingsTab.playerNameEditButton.Clicked += OnPlayerNameEditButtonClicked;
		onlineSettingsTab.customPlayerNameButton.Clicked += OnCustomPlayerNameButtonClicked;
		onlineSettingsTab.playerNameBackButton.Clicked += OnPlayerNameBackButtonClicked;
		onlineSettingsTab.playerAvatarEditButton.Clicked += OnPlayerAvatarEditButtonClicked;
		onlineSettingsTab.playerAvatarBackButton.Clicked += OnPlayerAvatarBackButtonClicked;
		onlineSettingsTab.hideServerErrorButton.Clicked += OnHideServerErrorButtonClicked;

		// setup button callbacks - general settings
		generalSettingsTab.creditsButton.Clicked += OnCreditsButtonClicked;
		generalSettingsTab.supportButton.Clicked += OnSupportButtonClicked;
		generalSettingsTab.newsButton.Clicked += OnNewsButtonClicked;
		generalSettingsTab.tutorialsButton.Clicked += OnTutorialsButtonClicked;
        generalSettingsTab.redemptionButton.Clicked += OnRedemptionButtonClicked;
        generalSettingsTab.ContactYodo1Button.Clicked += OnContactYodo1ButtonClicked;
		generalSettingsTab.musicButton.Clicked += OnMusicButtonClicked;
		generalSettingsTab.sfxButton.Clicked += OnSFXButtonClicked;

        // The contact button is always deactivated here, so its handler is reachable only if
        // something else reactivates it.
        generalSettingsTab.ContactYodo1Button.gameObject.SetActive(false);
        if(SaveGameManager.HasUsedRedemptionCode)
        {
           HideRedemptionButton();
        }
        else
        {
            // While a code is still available, the panel's shown x position is pinned to 0,
            // keeping its y and z, and the screen subscribes for the redemption result.
            generalSettingsTab.redemptionTransition.showPos = new Vector3(0, generalSettingsTab.redemptionTransition.showPos.y, generalSettingsTab.redemptionTransition.showPos.z);
            Yodo1AndroidManager.redemptionCallBack += redemptionCallBack;
        }
       

		// language selection buttons
		foreach (LanguageButtonData data in languageSettingsTab.languageButtons) {
			data.languageButton.Clicked += OnLanguageButtonClicked;
		}
	}
}
