/*
 * Drives the versus multiplayer hub screen with two state machines. The main one moves through
 * discovering, entering a game code, help, connecting, lobby, playing and error. The second
 * animates the lobby's mission card. Client network events (connecting, ready, disconnected,
 * blackboard updates and messages) move the screen between states, and OnUpdate ticks both
 * machines each frame so the per-state handlers can poll discovery, the host's countdown and the
 * client lobby. The host runs the countdown on the server blackboard while every device reacts to
 * its client blackboard, so mission choice and game start go through blackboard calls rather than
 * direct screen changes. State machine and button handlers are attached once in Awake, while
 * network and name-editing handlers are added in OnOpening and removed in OnClosing.
 */
using System.Collections.Generic;
using Prime31;
using UnityEngine;

/// <summary>
/// Online multiplayer missions
/// </summary>
public class GUIScreen_HubVersus : GUIScreen
{   
    private const float NetworkStatusUpdateInterval = 1.0f;
    /// <summary>
    /// PlayerPrefs key holding the count of started multiplayer games; UpdateClientLobby adds one
    /// each time it tries to start a mission.
    /// </summary>
    private const string MultiplayerGamesPlayedPrefsKey = "mp_games_played";

    [System.Serializable]
    public class PopupText
    {
        public string title;

        public string message;
    }

    [System.Serializable]
    public class Tab
    {
        public GUIButton button;
        public GUITransition transition;

        public System.Action Selected;
    }

    [System.Serializable]
    public class InfoTab : Tab
    {
        public UILabel descriptionLabel;
    }

    [System.Serializable]
    public class SettingsTab : Tab
    {
        public GUIButton powerupsButton;
    }

    /// <summary>
    /// Top-level screen states held by m_stateMachine; OnStateEntered, OnStateExited and
    /// OnStateUpdated hold the per-state behaviour, and OnBack maps each state to its back action.
    /// </summary>
    private enum State
    {
        Discovering,
        Connecting,
        Lobby,
        Playing,
        EnteringCode,
        ShowingHelp,
        Error
    }

    public string titleText = "Versus Games";
    /// <summary>
    /// Horizontal drag distance in UI units past which a held drag counts as a swipe that changes
    /// the lobby mission; see HasSwipedLeft and HasSwipedRight.
    /// </summary>
    public float screenChangeDragDistance = 600.0f;
    /// <summary>
    /// Drag speed that also counts as a swipe once the touch is released, so a short fast flick
    /// works as well as a long drag.
    /// </summary>
    public float screenChangeDragSpeed = 2000.0f;
    public string wifiSpriteName = "gui_icon_bw_wifi";
    public string multiPeerSpriteName = "gui_icon_bw_multipeer";
    public string supportWebsiteURL = "http://game-help.example/help";
    public string disconnectedWifiText = "MP_COULD_NOT_DETECT_WIFI_SSID";

    /// <summary>
    /// Seconds the host counts down before starting; UpdateServerLobby rounds the remainder up, so
    /// with 3.0 clients see 3, 2, 1, and reaching 0 starts the game.
    /// </summary>
    public float countdownDuration = 3.0f;
    /// <summary>
    /// Horizontal offset the mission card slides from or to; it is multiplied by
    /// m_nextTransitionDirection so the side follows the browsing direction.
    /// </summary>
    public float missionTransitionOffset = 800.0f;
    public float missionTransitionDuration = 0.35f;
    public GoEaseType missionTransitionEaseType = GoEaseType.QuadInOut;
    public float missionImageTransitionOffset = 1024.0f;
    public string missionLockedText = "MP_UNLOCK_TO_PLAY";
    public string goButtonMessageMissionLockedText = "MP_MISSION_IS_LOCKED";
    public string goButtonMessageNeedPlayersText = "MP_NOT_ENOUGH_PLAYERS";
    public string goButtonMessagePlayersNotReadyText = "MP_NOT_ALL_READY";

    /// <summary>
    /// Seconds spent in Connecting before the commentator speaks once about the delay.
    /// </summary>
    public float connectingDelayCommentTime = 5.0f;

    /// <summary>
    /// Poke budget: each poke adds one to m_pokeSpamTimer, which drains by frame time, and reaching
    /// this value mutes pokes until the timer is back to zero; with 12, twelve quick pokes trigger
    /// the mute.
    /// </summary>
    public float pokeSpamLimit = 12.0f;

    public GoEaseType cameraEaseType = GoEaseType.QuadInOut;
    public float cameraEaseDuration = 0.5f;

    /// <summary>
    /// Card animation cycle: None, then Loading (fills labels and image, waits a few frames),
    /// Showing (slides in, accepts swipes), Hiding (slides out, then loads the current mission
    /// again or returns to None).
    /// </summary>
    private enum LobbyMissionState
    {
        None,
        Loading,
        Showing,
        Hiding
    }

    [Header("General")]
    public GUITransition[] mainTransitions;
    public GUIPlayerName playerName;
    public GUITransition overlayTransition;
    public GUIButton overlayButton;
    public GUIButton joinButton;
    public GUIButton hostButton;
    public GUIButton helpButton;
    public GUIButton phoneButton;
    public GUITouchInteraction touchInteraction;

    [Header("Discovery")]
    public GUITransition discoveryTransition;

    [Header("Game code")]
    public GUITransition gameCodeTransition;
    public GUITransition gameCodeHintTransition;
    public UISprite gameCodeCommIconSprite;
    public GUIButton gameCodeJoinButton;
    public GUIButton gameCodeEditButton;
    public UIInput gameCodeInput;

    [Header("Server info")]
    public GUITransition serverInfoTransition;
    public UISprite serverInfoIconSprite;
    public UILabel serverInfoNameLabel;
    public UISprite serverInfoCommTypeSprite;
    public UILabel serverInfoGameCodeLabel;
    public GameObject serverInfoJoinObject;
    public GameObject serverInfoConnectingObject;

    [Header("Help")]
    public GUITransition[] helpTransitions;
    public UILabel helpLabel;
    public GUIButton helpShowWebsiteButton;

    [Header("Error")]
    public GUITransition errorTransition;
    public UILabel errorTitleLabel;
    public UILabel errorMessageLabel;
    public Sound[] errorSounds;

    [Header("Net addresses")]
    public GUIElementList netAddressList;
    public UILabel wifiSsidLabel;

    [Header("Lobby")]
    public GUITransition[] lobbyTransitions;
    public GUIElementList playerList;
    public Sound countdownBeepSound;
    public Sound countdownCancelSound;

    [Header("Lobby game code & comm type")]
    public UISprite commTypeSprite;
    public UILabel gameCodeLabel;

    [Header("Lobby Mission")]
    public GUITransition missionTransition;
    public UIWidget missionContainer;
    public UISprite missionIconSprite;
    public UILabel missionNameLabel;
    public UILabel missionIndexLabel;
    public UILabel missionDescriptionLabel;
    public GUIButton missionLeftButton;
    public GUITransition missionLeftButtonTransition;
    public GUIButton missionRightButton;
    public GUITransition missionRightButtonTransition;
    public GUITransition missionImageTransition;
    public UITexture missionImage;
    public GUITransition missionLockedTransition;
    public UILabel missionLockedLabel;

    [Header("Lobby Go Button")]
    public GUIButton goButton;
    public GUITransition goButtonMessageTransition;
    public UILabel goButtonMessageLabel;
    public GUITransition countdownTransition;
    public UILabel countdownLabel;

    [Header("Commentary and speech")]
    public CommentMessageBag connectingDelayMessageBag;
    public CommentMessageBag spamMessageBag;
    public SpeechBag speechOnJoin;
    public SpeechBag speechOnBored;
    public SpeechBag speechOnStartCountdown;
    public SpeechBag speechOnCancelCountdown;
    public SpeechBag speechOnCountdownStopped;
    public SpeechBag speechOnPokeSelf;
    public SpeechBag speechOnPokePlayer;

    [Header("Camera")]
    public CameraTargetSettings cameraTargetSettings;

    [Header("String Tables")]
    public PopupText popupTextFailedToHost;
    public PopupText popupTextFailedToJoin;

    [Header("Advert")]
    public GUITransition noTokensTransition;
    public GUIButton adverButton;
    public GUIButton shopButton;
    public Item defaultTokenPack;
    public GUIButton closeButton;

    [Header("Tokens")]
    public GUITransition TokenTransition;
    public UILabel TokenCountLabel;
    /// <summary>
    /// Last token count written to TokenCountLabel; OnUpdate compares it with the saved total so
    /// the label is only rewritten when the count changes, and the starting zero means the label is
    /// not written while the total is zero.
    /// </summary>
    private int tokenCount_ = 0;

    public GUIButton RewardTokenButton;

    /// <summary>
    /// Completion callback for a reward video started by OnAdverButtonClicked or
    /// OnRewardTokenButtonClicked. It restores the audio volume those handlers muted, reads the
    /// awards and finished values from the returned JSON, and on a finished video grants the award
    /// as coins or tokens according to the remote reward-type parameter. In both outcomes the
    /// reward popup is shown and the save is written.
    /// </summary>
    public void CallbackVedioReward(string msg)
    {
        AudioListener.volume = 1;
        //解析传回的数据
        Dictionary<string, object> rewardDict = msg.dictionaryFromJson();
        string rewardType = Yodo1SDKManager.GetUMOnlineParams("AdVideoRewardType");
        int awards = rewardDict["awards"].GetHashCode();
        int finished = rewardDict["finished"].GetHashCode();
        // A finished value of zero means the video did not complete, so only the failure text and
        // a failure event are produced and nothing is granted.
        if (finished == 0)
        {
            GUIPiece.Get<GUIPiece_Reward>().changeMessageText(GUIUtils.GetTermTranslation("REWARD_VIDEO_FAIL"));
            Yodo1SDKManager.EventWithJson("AD_STATE", "FAIL");
        }
        else
        {
            // A reward type other than the two handled strings grants nothing but still shows the
            // success text and icon.
            if (rewardType.Equals("Coins"))
            {
                SaveGameManager.AddCoins(awards);
                GUIPiece.Get<GUIPiece_Reward>().setCoins(awards);
            }
            else if (rewardType.Equals("Token"))
            {
                GUIPiece.Get<GUIPiece_Reward>().setToken(awards);
                SaveGameManager.AddTokens(awards);
            }
            GUIPiece.Get<GUIPiece_Reward>().changeMessageText(GUIUtils.GetTermTranslation("REWARD_VIDEO_SUCCESS"));
            GUIPiece.Get<GUIPiece_Reward>().spriteIconShow();
        }
        GUIPiece.Get<GUIPiece_Reward>().Show();
        SaveGameManager.Save();
    }
   
    /// <summary>
    /// Starts from the initial target each frame, moves it to the current mission's start position
    /// and eases it toward this screen's camera settings over elapsedTime; the 0.1 floor keeps the
    /// ease duration positive when cameraEaseDuration is set to zero or below.
    /// </summary>
    public override bool UpdateCameraTarget(
         float deltaTime,
         float elapsedTime,
         CameraTarget initialTarget,
         ref CameraTarget currentTarget
     )
    {
        currentTarget.Copy(initialTarget);
        currentTarget.pos = Mission.Instance.StartPos;      // Move the camera to the start position of the current mission, which will be the end of the track
        currentTarget.EaseToSettings(cameraTargetSettings, cameraEaseType, elapsedTime, Mathf.Max(0.1f, cameraEaseDuration));

        return true;
    }

    /// <summary>
    /// Main screen state; its enter, exit and update handlers are attached in Awake and it is
    /// ticked from OnUpdate.
    /// </summary>
    private SimpleStateMachine<State> m_stateMachine = new SimpleStateMachine<State>();
    /// <summary>
    /// Card animation state for the lobby mission; forced back to None on entering the Lobby and
    /// set to None on leaving it.
    /// </summary>
    private SimpleStateMachine<LobbyMissionState> m_lobbyMissionStateMachine = new SimpleStateMachine<LobbyMissionState>();
    /// <summary>
    /// Discovered server currently shown in the server info panel, or null when none is shown;
    /// JoinDiscoveryServer connects to it and OnClientConnecting compares the target address
    /// against it.
    /// </summary>
    private NetDiscoveryServer m_discoveryServerInfo;
    /// <summary>
    /// Game code of the last join attempt, either typed in or taken from a discovered server; shown
    /// while connecting to an address other than the shown server.
    /// </summary>
    private string m_lastGameCode;
    private bool m_hasCommentedOnConnectionDelay;
    /// <summary>
    /// Read from the server's hosting flag on entering the Lobby; decides whether the host lobby
    /// update runs, how a server shutdown disconnect is treated and whether a missing mission is
    /// chosen here.
    /// </summary>
    private bool m_isHost;
    private bool m_isPokeMuted;
    /// <summary>
    /// Grows by one per poke and drains toward zero in UpdateClientLobby; see pokeSpamLimit.
    /// </summary>
    private float m_pokeSpamTimer;

    /// <summary>
    /// Plus or minus one picks the side the card enters and leaves from; zero for the first mission
    /// of a lobby so it appears in place without sliding.
    /// </summary>
    private float m_nextTransitionDirection = 1.0f;
    /// <summary>
    /// Frames left to wait in Loading before Showing; it is set to 3 and decremented before the
    /// check, so Showing begins on the fourth Loading update.
    /// </summary>
    private int m_lobbyMissionFrameWait;
    /// <summary>
    /// Mission currently on the card; cleared on entering the Lobby so the first blackboard update
    /// always counts as a change.
    /// </summary>
    private Mission_Multiplayer m_currentMission;
    /// <summary>
    /// Last mission seen on the blackboard, kept across lobbies so a host can pick it again when
    /// the blackboard names no mission.
    /// </summary>
    private Mission_Multiplayer m_lastMission;
    private Texture2D m_loadedLobbyMissionScreenImage;
    /// <summary>
    /// True while the host is running a countdown, from the server blackboard entering Countdown
    /// until it leaves it; it also blocks poking.
    /// </summary>
    private bool m_countdownActive;
    /// <summary>
    /// Last countdown value handled by UpdateCountdown; -1 means no countdown, so a change from -1
    /// to a value is a start and a change back to -1 is a cancel.
    /// </summary>
    private int m_lastCountdown = -1;
    /// <summary>
    /// Set once the host has moved the blackboard to Loading, which stops further host lobby
    /// updates until the Lobby is entered again.
    /// </summary>
    private bool m_startingGame;
    private float m_countdownStartTime;

    /// <summary>
    /// Hosting and joining need an idle server and a client ready to connect; buttons, server list
    /// updates and joins all gate on this.
    /// </summary>
    private bool CanEnterMultiplayerGame()
    {       
        return Singleton<NetServer>.Instance.State == NetServerState.Idle && Singleton<NetClient>.Instance.IsReadyToConnect;
    }

    /// <summary>
    /// Syncs the help screen's address list with the device's current local addresses: one element
    /// is added per new address, elements whose address is gone are removed, then the list is laid
    /// out, and the Wi-Fi name or a translated not-detected text is shown when it is null or empty.
    /// </summary>
    private void UpdateWifiHelpStatus()
    {
        List<NetUtilsTNet.AddressInfo> wifiAddresses = NetUtilsTNet.LocalAddresses;

        foreach (NetUtilsTNet.AddressInfo addr in wifiAddresses)
        {
            // Elements are matched by IP so repeated calls keep a single element per address.
            GUIElement_NetAddress element = netAddressList.FindElement<GUIElement_NetAddress>(e => e.IP.Equals(addr.address));

            if (!element)
            {
                element = netAddressList.AddElement<GUIElement_NetAddress>();
            }

            element.IP = addr.address;
        }

        // Removal runs after the adds, so each remaining element matches an address in this
        // snapshot.
        netAddressList.RemoveAllElements<GUIElement_NetAddress>(e => wifiAddresses.Find(a => e.IP.Equals(a.address)) == null);
        netAddressList.UpdateElementPositions();

        string ssid = NetManager.GetWiFiSSID();

        wifiSsidLabel.text = string.IsNullOrEmpty(ssid) ? GUIUtils.GetTermTranslation(disconnectedWifiText) : ssid;
    }

    /// <summary>
    /// Switches to the Error state and shows the error panel; a non-empty code is shown in place of
    /// the message, so a specific network reason overrides the generic text, and the title term is
    /// used either way.
    /// </summary>
    private void ShowError(string title, string message, string code)
    {
        m_stateMachine.SetState(State.Error);

        serverInfoTransition.Hide();
        discoveryTransition.Hide();
        errorTransition.Show();

        GUIUtils.SetTerm(errorTitleLabel, title);

        if (!string.IsNullOrEmpty(code))
        {
            GUIUtils.SetTerm(errorMessageLabel, code);
        }
        else
        {
            GUIUtils.SetTerm(errorMessageLabel, message);
        }

        SoundManager.Instance.PlayRandomSound(errorSounds, SoundGroup.UI);
    }

    /// <summary>
    /// Editing the player name shows a blocking overlay and enables its button;
    /// OnPlayerNameEditStopped reverses both, as does leaving Discovering.
    /// </summary>
    private void OnPlayerNameEditStarted()
    {
        overlayTransition.Show();
        overlayButton.IsDisabled = false;
    }

    private void OnPlayerNameEditStopped()
    {
        overlayTransition.Hide();
        overlayButton.IsDisabled = true;
    }

    /// <summary>
    /// Help is reachable only from Discovering; clicks in other states are ignored.
    /// </summary>
    private void OnHelpButtonClicked(GUIButton button)
    {
        if (m_stateMachine.State == State.Discovering)
        {
            m_stateMachine.SetState(State.ShowingHelp);
        }
    }

    /// <summary>
    /// Both purchase result handlers unsubscribe themselves, so each ShowNoToken call leaves no
    /// subscriptions behind once a result arrives.
    /// </summary>
    private void OnPurchaseProductSucceeded(string productid)
    {
        Singleton<StoreManager>.Instance.OnPurchaseProductSucceeded -= OnPurchaseProductSucceeded;
        Singleton<StoreManager>.Instance.OnPurchaseProductFailed -= OnPurchaseProductFailed;
    }

    private void OnPurchaseProductFailed(string msg)
    {
        // A cancel result closes silently; any other failure message shows a single-button tip.
        if (msg != "__cancel")
        {
            GameTools.PopWindows("YODO1_TIP_BACK_TITLE", "DES_TOKEN_BUY_FAILED", null, null, GUIPiece_Tip.ETipType.singleButton);
        }
        Singleton<StoreManager>.Instance.OnPurchaseProductSucceeded -= OnPurchaseProductSucceeded;
        Singleton<StoreManager>.Instance.OnPurchaseProductFailed -= OnPurchaseProductFailed;
    }
    /// <summary>
    /// Subscribes to the purchase results and starts buying the single-token product; it runs in
    /// place of the requested action whenever the saved token count is below one.
    /// </summary>
    private void ShowNoToken()
    {
        Singleton<StoreManager>.Instance.OnPurchaseProductSucceeded += OnPurchaseProductSucceeded;
        Singleton<StoreManager>.Instance.OnPurchaseProductFailed += OnPurchaseProductFailed;
        Singleton<StoreManager>.Instance.PurchaseProduct(ItemManager.Instance.FindProduct("product_token_1"), true, "COIN2_NOT_ENOUGH");
    }

    /// <summary>
    /// With no tokens a purchase starts; in Discovering or EnteringCode the shown discovered server
    /// is joined, and in the Lobby the next mission is selected, but only while the card is fully
    /// Showing.
    /// </summary>
    private void OnPhoneButtonClicked(GUIButton button)
    {
        if (SaveGameManager.Tokens < 1)
        {
            ShowNoToken();
            return;
        }

        switch (m_stateMachine.State)
        {
            case State.Discovering:
            case State.EnteringCode:
                JoinDiscoveryServer();
                break;

            case State.Lobby:
                if (m_lobbyMissionStateMachine.State == LobbyMissionState.Showing)
                {
                    SelectRightLobbyMission();
                }
                break;
        }
    }

    private void OnShowWebsiteButtonClicked(GUIButton button)
    {
        Application.OpenURL(supportWebsiteURL);
    }

    /// <summary>
    /// Hosting needs a token, the Discovering state, no blocked screen manager and
    /// CanEnterMultiplayerGame. Discovery is shut down before the server starts; on success the
    /// screen waits in Connecting, and on failure the server's error message, when non-empty,
    /// replaces the popup text.
    /// </summary>
    private void OnHostButtonClicked(GUIButton button)
    {
        if (SaveGameManager.Tokens < 1)
        {
            ShowNoToken();
            return;
        }

        if (m_stateMachine.State == State.Discovering && !GUIScreenManager.IsBlocked && CanEnterMultiplayerGame())
        {
            playerName.StopEditing();
            Singleton<NetDiscovery>.Instance.Shutdown();

            if (Singleton<NetServer>.Instance.Init())
            {
                m_stateMachine.SetState(State.Connecting);
               
                Yodo1SDKManager.EventWithJson("PVP_CREATE", string.Empty);
            }
            else
            {
                ShowError(popupTextFailedToHost.title, popupTextFailedToHost.message.Replace("\\n", "\n"), Singleton<NetServer>.Instance.ErrorMessage);
            }
        }
    }

    /// <summary>
    /// Join only opens code entry; the connection itself starts from the code's join button or from
    /// the phone button.
    /// </summary>
    private void OnJoinButtonClicked(GUIButton button)
    {
        if (SaveGameManager.Tokens < 1)
        {
            ShowNoToken();
            return;
        }

        if (m_stateMachine.State == State.Discovering && CanEnterMultiplayerGame())
        {
            m_stateMachine.SetState(State.EnteringCode);
        }
    }

    /// <summary>
    /// Accepts the typed code only while the entry panel is showing and entry is possible. The text
    /// must parse as an int, and its normalised form (for example 007 becomes 7) is looked up to an
    /// IP address; a code with no address does nothing.
    /// </summary>
    private void OnGameCodeJoinButtonClicked(GUIButton button)
    {
        if (m_stateMachine.State == State.EnteringCode && gameCodeTransition.IsShowing && !string.IsNullOrEmpty(gameCodeInput.value) && CanEnterMultiplayerGame())
        {
            int number;
            if (int.TryParse(gameCodeInput.value, out number))
            {
                m_lastGameCode = number.ToString();

                System.Net.IPAddress ipAddress = NetUtilsTNet.LookupGameCode(m_lastGameCode);

                if (ipAddress != null)
                {
                    Yodo1SDKManager.EventWithJson("PVP_JOIN", string.Empty);
                    
                    // A typed code always connects over Wi-Fi.
                    Singleton<NetClient>.Instance.Connect(ipAddress.ToString(), NetCommType.WiFi);
                }
            }
        }
    }

    /// <summary>
    /// Mutes all audio before playing a reward video, and CallbackVedioReward restores the volume;
    /// with no video available the reward popup shows a no-video message instead.
    /// </summary>
    private void OnRewardTokenButtonClicked(GUIButton button)
    {
        if (Yodo1SDKManager.HasAdVideo())
        {
            AudioListener.volume = 0;
            // The result is routed to the registered instance of this screen.
            Yodo1SDKManager.ShowAdVideo(Get<GUIScreen_HubVersus>(), Get<GUIScreen_HubVersus>().CallbackVedioReward);
        }
        else
        {
            GUIPiece.Get<GUIPiece_Reward>().changeMessageText(GUIUtils.GetTermTranslation("NONE_VIDEO"));
            GUIPiece.Get<GUIPiece_Reward>().Show();
        }
    }

    private void OnGameCodeEditButtonClicked(GUIButton button)
    {
        gameCodeInput.isSelected = true;
    }

    /// <summary>
    /// Polled each frame in Discovering and EnteringCode. It keeps the shown server while its
    /// address is still in the discovery list, refreshes the panel when the list holds a new object
    /// for that address, and otherwise falls back to the first discovered server, or to the
    /// searching panel when the list is empty.
    /// </summary>
    private void UpdateServerList()
    {
        if (!CanEnterMultiplayerGame())
        {
            return;
        }

        if (m_discoveryServerInfo != null)
        {
            // Matching by address rather than by reference lets a re-announced server replace the
            // old entry without the panel switching to another server.
            NetDiscoveryServer earliestServerInfo = Singleton<NetDiscovery>.Instance.ServerList.Find(s => s.Address == m_discoveryServerInfo.Address);

            if (earliestServerInfo == null)
            {
                m_discoveryServerInfo = null;
            }
            else if (earliestServerInfo != m_discoveryServerInfo)
            {
                ShowDiscoveryServerInfo(earliestServerInfo);
            }
        }

        if (m_discoveryServerInfo == null)
        {
            if (Singleton<NetDiscovery>.Instance.ServerList.Count > 0)
            {
                ShowDiscoveryServerInfo(Singleton<NetDiscovery>.Instance.ServerList[0]);
            }
            else
            {
                serverInfoTransition.Hide();
                discoveryTransitionShow();
            }
        }
    }

    /// <summary>
    /// 因为gameCodeTransition或者serverInfoTransition的interpolation非线性，
    /// serverInfo隐藏和discovery显示动画互相覆盖，这样解决
    /// </summary>
    private void serverInfoTransitionShow()
    {
        // The show is skipped while discoveryTransition still reports shown;
        // discoveryTransitionShow applies the mirror rule, so neither panel starts showing while
        // the other reports shown.
        if (!discoveryTransition.IsShown)
        {
            serverInfoTransition.Show();
        }
    }
    /// <summary>
    /// 因为gameCodeTransition或者serverInfoTransition的interpolation非线性，
    /// serverInfo隐藏和discovery显示动画互相覆盖，这样解决
    /// </summary>
    private void discoveryTransitionShow()
    {
        if (!serverInfoTransition.IsShown)
        {
            discoveryTransition.Show();
        }
    }
    /// <summary>
    /// A left swipe (negative drag) selects the next mission; a held drag past
    /// screenChangeDragDistance or a released drag faster than screenChangeDragSpeed both count.
    /// </summary>
    private bool HasSwipedLeft()
    {
        return touchInteraction.DragX < -screenChangeDragDistance || (!touchInteraction.IsPressed && touchInteraction.DragX.Speed < -screenChangeDragSpeed);
    }

    private bool HasSwipedRight()
    {
        return touchInteraction.DragX > screenChangeDragDistance || (!touchInteraction.IsPressed && touchInteraction.DragX.Speed > screenChangeDragSpeed);
    }

    /// <summary>
    /// Comm types other than the two handled ones fall back to the Wi-Fi icon.
    /// </summary>
    private string GetCommTypeSpriteName(NetCommType commType)
    {
        switch (commType)
        {
            case NetCommType.WiFi:
                return wifiSpriteName;

            case NetCommType.Multipeer:
                return multiPeerSpriteName;
        }

        return wifiSpriteName;
    }

    /// <summary>
    /// Fills the panel from a discovered server: its avatar icon, or the default item of the avatar
    /// set when the avatar is not found; its name, or the default player name when empty; its comm
    /// icon and game code. The join control is shown rather than the connecting one, and the
    /// searching and code hint panels give way to the server panel.
    /// </summary>
    private void ShowDiscoveryServerInfo(NetDiscoveryServer serverInfo)
    {
        m_discoveryServerInfo = serverInfo;
        serverInfoIconSprite.enabled = true;
        Item avatarItem = ItemManager.Instance.GetItem("avatar", serverInfo.AvatarName);
        serverInfoIconSprite.spriteName = avatarItem ? avatarItem.iconName : ItemManager.Instance.GetItemSet("avatar", "IOS").DefaultItem.iconName;

        serverInfoNameLabel.enabled = true;
        serverInfoNameLabel.text = !string.IsNullOrEmpty(serverInfo.ServerName) ? serverInfo.ServerName : SaveGameManager.DefaultPlayerName;
        serverInfoCommTypeSprite.spriteName = GetCommTypeSpriteName(serverInfo.CommType);
        serverInfoGameCodeLabel.text = serverInfo.GameCode;
        serverInfoJoinObject.SetActive(true);
        serverInfoConnectingObject.SetActive(false);

        discoveryTransition.Hide();
        serverInfoTransitionShow();
        gameCodeHintTransition.Hide();
    }

    /// <summary>
    /// Clearing the reference makes the next UpdateServerList pass pick the first discovered server
    /// again.
    /// </summary>
    private void HideDiscoveryServerInfo()
    {
        m_discoveryServerInfo = null;
        serverInfoTransition.Hide();
    }

    /// <summary>
    /// Records the shown server's game code and connects to it; nothing happens when entry is not
    /// possible or no server is shown, and the state changes only later, when the client raises
    /// Connecting.
    /// </summary>
    private void JoinDiscoveryServer()
    {
        if (!CanEnterMultiplayerGame())
        {
            return;
        }

        if (m_discoveryServerInfo == null)
        {
            return;
        }

        m_lastGameCode = m_discoveryServerInfo.GameCode;
        gameCodeLabel.text = m_lastGameCode;

        Yodo1SDKManager.EventWithJson("PVP_JOIN", string.Empty);

        Singleton<NetClient>.Instance.Connect(m_discoveryServerInfo.Address, m_discoveryServerInfo.CommType);
    }

    /// <summary>
    /// When the target is not the shown discovered server, as after typing a code, the avatar and
    /// name are hidden and the typed code is shown. The panel then switches to its connecting look
    /// and the screen enters Connecting.
    /// </summary>
    private void OnClientConnecting(string address, NetCommType commType)
    {
        if (m_discoveryServerInfo == null || address != m_discoveryServerInfo.Address)
        {
            serverInfoIconSprite.enabled = false;
            serverInfoNameLabel.enabled = false;
            serverInfoGameCodeLabel.text = m_lastGameCode;
        }

        serverInfoCommTypeSprite.spriteName = GetCommTypeSpriteName(commType);
        serverInfoConnectingObject.SetActive(true);
        serverInfoJoinObject.SetActive(false);

        discoveryTransition.Hide();
        serverInfoTransitionShow();

        m_stateMachine.SetState(State.Connecting);
    }

    /// <summary>
    /// The client reporting ready moves the screen into the Lobby, whose entry handler sets up both
    /// the host and client views.
    /// </summary>
    private void OnClientReady()
    {
        m_stateMachine.SetState(State.Lobby);
    }

    /// <summary>
    /// Disconnects are handled only in Connecting and the Lobby. In Connecting an Unknown reason is
    /// ignored and any other reason shows the join failure with that reason's message. In the Lobby
    /// an Unknown reason, or a host's own server shutting down, returns quietly to Discovering;
    /// other reasons show the reason's own title and message.
    /// </summary>
    private void OnClientDisconnected(NetDisconnectReason reason)
    {
        switch (m_stateMachine.State)
        {
            case State.Connecting:
                if (reason != NetDisconnectReason.Unknown)
                {
                    Singleton<NetClient>.Instance.Disconnect();

                    string title, message;
                    NetManager.GetNetPopupStrings(reason, out title, out message);

                    ShowError(popupTextFailedToJoin.title, popupTextFailedToJoin.message, message);
                }
                break;

            case State.Lobby:
                if (reason == NetDisconnectReason.Unknown || (m_isHost && reason == NetDisconnectReason.ServerShutdown))
                {
                    m_stateMachine.SetState(State.Discovering);
                }
                else
                {
                    Singleton<NetClient>.Instance.Disconnect();
                    
                    string title, message;
                    NetManager.GetNetPopupStrings(reason, out title, out message);

                    ShowError(title, message, string.Empty);
                }
                break;
        }
    }

    /// <summary>
    /// Acts only in the Lobby. The mission card is updated first; once the blackboard reports in
    /// game the countdown is forced to 0 and the player list is left unchanged. Otherwise players
    /// are refreshed, and the countdown shows the blackboard value during Countdown or -1 in any
    /// other screen state.
    /// </summary>
    private void OnClientBlackboardUpdated(ClientBlackboard clientBlackboard)
    {
        if (m_stateMachine.State != State.Lobby)
        {
            return;
        }

        UpdateMission();

        if (clientBlackboard.IsInGame)
        {
            UpdateCountdown(clientBlackboard, 0);
            return;
        }

        UpdatePlayers(clientBlackboard);

        if (clientBlackboard.ScreenState == BlackboardScreenState.Countdown)
        {
            UpdateCountdown(clientBlackboard, clientBlackboard.Countdown);
        }
        else
        {
            UpdateCountdown(clientBlackboard, -1);
        }
    }

    /// <summary>
    /// Only speech messages are shown, as a bubble above the element of the player whose uid the
    /// message carries.
    /// </summary>
    private void OnClientBlackboardMessageReceived(BlackboardMessage message)
    {
        if (m_stateMachine.State != State.Lobby)
        {
            return;
        }

        if (message.type == BlackboardMessageType.Speech)
        {
            ShowSpeechBubble(message.dataInt, message.dataString, message.extraDataString);
        }
    }

    /// <summary>
    /// Rebuilds the four-slot lobby list from the blackboard. Only players whose negotiation is
    /// complete get or update an element and are added as friends. Elements whose player has left
    /// are removed, while empty slots (uid 0) survive removal. Sorting puts real players before
    /// empty slots, the local player first, then by name and uid; extra entries are cut from the
    /// end and empty slots are added until there are four.
    /// </summary>
    private void UpdatePlayers(ClientBlackboard clientBlackboard)
    {
        List<BlackboardPlayer> players = clientBlackboard.Players;

        foreach (BlackboardPlayer player in players)
        {
            if (player.IsNegotiationComplete)
            {
                GUIElement_HubNetLobbyPlayer playerElement = playerList.FindElement<GUIElement_HubNetLobbyPlayer>(p => p.PlayerUID == player.uid);

                if (!playerElement)
                {
                    playerElement = playerList.AddElement<GUIElement_HubNetLobbyPlayer>();
                    playerElement.PlayerUID = player.uid;
                    // The click handler is attached only when the element is created, so later
                    // refreshes do not rebind it.
                    playerElement.button.Clicked = OnPlayerClicked;
                }

                playerElement.avatarSprite.spriteName = player.GetAvatarIconName();
                playerElement.PlayerName = player.displayName;
                playerElement.UpdateColours(player);
                // Waiting marks a connected player who has not yet readied.
                playerElement.IsWaiting = player.connectionState == BlackboardPlayer.ConnectionState.Connected && player.state == BlackboardPlayer.State.NotReady;
                playerElement.UpdatePingState(player);

                SaveGameManager.AddFriend(player.onlinePlayerId, player.displayName);
            }
        }

        playerList.RemoveAllElements<GUIElement_HubNetLobbyPlayer>(p => players.Find(player => player.uid == p.PlayerUID) == null && p.PlayerUID != 0);
        playerList.SortElements<GUIElement_HubNetLobbyPlayer>((a, b) =>
        {
            if (a.PlayerUID != 0 && b.PlayerUID == 0)
            {
                return -1;
            }
            if (a.PlayerUID == 0 && b.PlayerUID != 0)
            {
                return 1;
            }
            if (a.PlayerUID == 0 && b.PlayerUID == 0)
            {
                return 0;
            }

            // Comparing b to a sorts true before false, putting the local player first.
            int result = b.IsLocalPlayer.CompareTo(a.IsLocalPlayer);

            if (result == 0)
            {
                result = a.PlayerName.CompareTo(b.PlayerName);

                if (result == 0)
                {
                    result = a.PlayerUID.CompareTo(b.PlayerUID);
                }
            }

            return result;
        });

        // Empty slots sort last, so they are trimmed first; with five real players the fifth in
        // sort order is dropped.
        while (playerList.ElementCount > 4)
        {
            playerList.RemoveElementAt(playerList.ElementCount - 1);
        }

        for (int i = playerList.ElementCount; i < 4; i++)
        {
            GUIElement_HubNetLobbyPlayer playerElement = playerList.AddElement<GUIElement_HubNetLobbyPlayer>();
            playerElement.PlayerUID = 0;
            playerElement.IsWaiting = false;
            playerElement.UpdateColours(null);
            playerElement.UpdatePingState(null);
        }

        playerList.UpdateElementPositions();
    }

    /// <summary>
    /// Acts only when the value differs from the last one. Any value of zero or more beeps, shows
    /// the number and selects Go; a change from -1 also starts the countdown speech and stops idle
    /// speech. A return to -1 speaks the cancel line when the local player cancelled, otherwise the
    /// stopped line, then restarts idle speech and hides the countdown. For example 3, 2, 1, 0
    /// gives four beeps and one start speech.
    /// </summary>
    private void UpdateCountdown(ClientBlackboard clientBlackboard, int countdown)
    {
        if (countdown != m_lastCountdown)
        {
            if (countdown >= 0)
            {
                if (m_lastCountdown == -1)
                {
                    speechOnStartCountdown.Speak();
                    speechOnBored.CancelSpeak();
                    speechOnCountdownStopped.CancelSpeak();
                }

                SoundManager.Instance.PlaySound(countdownBeepSound, SoundGroup.UI);
                countdownLabel.text = countdown.ToString();
                countdownTransition.Show();
                goButtonMessageTransition.Hide();
                goButton.IsSelected = true;
                GUIPiece.Get<GUIPiece_Commentator>().Hide();
            }
            else
            {
                // Because m_lastCountdown starts at -1, a lobby that never counts down never
                // reaches this branch.
                if (clientBlackboard.CountdownCancelPlayerUID == clientBlackboard.GetLocalPlayer().uid)
                {
                    speechOnCancelCountdown.Speak();
                }
                else
                {
                    speechOnCountdownStopped.Speak();
                }
                speechOnBored.Speak();

                SoundManager.Instance.PlaySound(countdownCancelSound, SoundGroup.UI);
                countdownTransition.Hide();
                goButton.IsSelected = false;
            }

            m_lastCountdown = countdown;
        }
    }

    /// <summary>
    /// Looks up the blackboard's mission name among the multiplayer missions by MissionId. A newly
    /// named mission sets the slide direction and advances the card state machine. When no mission
    /// matches, the card is hidden and a host chooses one: the last mission if still usable, else
    /// the first unlocked one, else the first in the list.
    /// </summary>
    private void UpdateMission()
    {
        var clientBlackboard = Singleton<NetClient>.Instance.ClientBlackboard;
        var newMission = Singleton<MissionManager>.Instance.multiplayerMissions.Find(m => m.MissionId == clientBlackboard.MissionName);

        if (newMission)
        {
            if (newMission != m_currentMission)
            {
                m_nextTransitionDirection = 0.0f;

                if (m_currentMission && newMission)
                {
                    var missions = Singleton<MissionManager>.Instance.multiplayerMissions;
                    int currentIndex = missions.IndexOf(m_currentMission);
                    int newIndex = missions.IndexOf(newMission);
                    // Direction takes the shorter way round the circular list: with 6 missions,
                    // going from index 5 to 0 gives -5, wrapped to 1, below 3, so 1; going from 0
                    // to 5 gives 5, not below 3, so -1.
                    var indexDelta = newIndex - currentIndex;

                    if (indexDelta < 0)
                    {
                        indexDelta += missions.Count;
                    }

                    m_nextTransitionDirection = (indexDelta < (missions.Count / 2)) ? 1.0f : -1.0f;
                }

                m_currentMission = newMission;
                m_lastMission = newMission;

                // A Showing card moves to Hiding so the old card slides out first; Hiding ends by
                // loading m_currentMission, which already holds the new one.
                switch (m_lobbyMissionStateMachine.State)
                {
                    case LobbyMissionState.None:
                        if (m_currentMission)
                        {
                            m_lobbyMissionStateMachine.SetState(LobbyMissionState.Loading, true);
                        }
                        break;

                    case LobbyMissionState.Loading:
                        if (m_currentMission)
                        {
                            m_lobbyMissionStateMachine.SetState(LobbyMissionState.Loading, true);    // Refresh loading as we've changed logos
                        }
                        else
                        {
                            m_lobbyMissionStateMachine.SetState(LobbyMissionState.None);
                        }
                        break;

                    case LobbyMissionState.Showing:
                        m_lobbyMissionStateMachine.SetState(LobbyMissionState.Hiding);
                        break;

                    case LobbyMissionState.Hiding:
                        break;
                }
            }
        }
        else
        {
            missionTransition.Hide();
            missionImageTransition.Hide();

            if (m_isHost)
            {
                var lastMission = m_lastMission;

                if (lastMission)
                {
                    // A last mission that is locked locally and missing from the client's unlocked
                    // list is dropped.
                    if (!lastMission.Unlocked && !Singleton<NetClient>.Instance.UnlockedMissions.Contains(lastMission.name))
                    {
                        lastMission = null;
                    }
                }

                if (!lastMission)
                {
                    // Host needs to choose a mission that they have unlocked
                    lastMission = Singleton<MissionManager>.Instance.multiplayerMissions.Find(m => Singleton<NetClient>.Instance.UnlockedMissions.Contains(m.MissionId));

                    if (!lastMission)
                    {
                        lastMission = Singleton<MissionManager>.Instance.multiplayerMissions[0];
                    }
                }

                clientBlackboard.SetMission(lastMission.name);
            }
        }
    }

    /// <summary>
    /// Speech for a uid with no list element is dropped.
    /// </summary>
    private void ShowSpeechBubble(int playerUID, string speechText, string speechParameter)
    {
        var playerElement = playerList.FindElement<GUIElement_HubNetLobbyPlayer>(p => p.PlayerUID == playerUID);

        if (playerElement)
        {
            playerElement.GetComponent<GUISpeechBubble>().ShowSpeech(speechText, speechParameter);
        }
    }

    /// <summary>
    /// Host-only lobby setup: puts the server blackboard in Lobby, removes players disconnected
    /// from an earlier game and turns powerups on.
    /// </summary>
    private void InitialiseServerLobby()
    {
        var serverBlackboard = Singleton<NetServer>.Instance.ServerBlackboard;
        serverBlackboard.SetScreenState(BlackboardScreenState.Lobby);
        serverBlackboard.RemoveDisconnectedPlayers();
        var enablePowerups = true;
        serverBlackboard.SetEnablePowerups(enablePowerups);
    }

    /// <summary>
    /// Host-side countdown driver, run each Lobby frame before the client update. It stamps the
    /// start time when the blackboard enters Countdown, resets the count and screen state when it
    /// leaves it, and publishes the rounded-up seconds left; at 0 it prepares the chosen mission,
    /// moves everyone to Loading and stops further updates.
    /// </summary>
    private void UpdateServerLobby()
    {
        var serverBlackboard = Singleton<NetServer>.Instance.ServerBlackboard;

        if (m_startingGame)
        {
            return;
        }

        var playerCount = 0;

        foreach (var player in serverBlackboard.Players)
        {
            if (player.connectionState == BlackboardPlayer.ConnectionState.Connected)
            {
                playerCount++;
            }
        }

        if (serverBlackboard.ScreenState == BlackboardScreenState.Countdown)
        {
            if (!m_countdownActive)
            {
                m_countdownActive = true;
                m_countdownStartTime = Time.time;
            }
        }
        else
        {
            // Leaving Countdown, such as after a cancel, makes the host write a zero count and
            // restore the Lobby screen state.
            if (m_countdownActive)
            {
                m_countdownActive = false;
                serverBlackboard.SetCountdown(0);
                serverBlackboard.SetScreenState(BlackboardScreenState.Lobby);
            }
        }

        if (m_countdownActive)
        {
            // With countdownDuration 3, after 0.4 s this gives ceil(2.6) = 3, after 2.1 s
            // ceil(0.9) = 1, and from 3 s on the floor of 0 holds.
            int countdown = Mathf.Max(0, Mathf.CeilToInt(countdownDuration - (Time.time - m_countdownStartTime)));
            serverBlackboard.SetCountdown(countdown);

            if (countdown == 0)
            {
                var mission = Singleton<MissionManager>.Instance.multiplayerMissions.Find(m => m.name == serverBlackboard.MissionName);

                serverBlackboard.PrepareForNewGame(mission);
                serverBlackboard.SetScreenState(BlackboardScreenState.Loading);
                serverBlackboard.SetAllPlayerStates(BlackboardPlayer.State.Loading);
                serverBlackboard.RemoveDisconnectedPlayers();
                m_startingGame = true;
            }
        }
    }

    /// <summary>
    /// Client side of the lobby each frame. Once the blackboard is in game, no screen transition
    /// runs and no mission is loading, the game is counted and the mission started, moving to
    /// Playing on success. Otherwise swipes are handled while the card shows, Go is enabled only
    /// for an unlocked mission with two or more players all ready, and the poke timer drains.
    /// </summary>
    private void UpdateClientLobby()
    {
        var clientBlackboard = Singleton<NetClient>.Instance.ClientBlackboard;

        if (!IsTransitioning && clientBlackboard.IsInGame && !Singleton<MissionManager>.Instance.IsLoadingMission)
        {
            int gamesPlayed = PlayerPrefs.GetInt(MultiplayerGamesPlayedPrefsKey, 0);
            // The count rises before StartMultiplayerMission is called, so every start attempt is
            // counted.
            PlayerPrefs.SetInt(MultiplayerGamesPlayedPrefsKey, gamesPlayed + 1);

            if (Singleton<MissionManager>.Instance.StartMultiplayerMission(clientBlackboard.MissionName))
            {
                m_stateMachine.SetState(State.Playing);
            }
        }
        else
        {
            // Each selection resets touchInteraction, so one swipe selects one mission.
            if (m_lobbyMissionStateMachine.State == LobbyMissionState.Showing)
            {
                if (HasSwipedLeft())
                {
                    SelectRightLobbyMission();
                }
                else if (HasSwipedRight())
                {
                    SelectLeftLobbyMission();
                }
            }

            if (IsMissionUnlocked() && HasEnoughMultiplayerPlayers() && AreAllMultiplayerPlayersReady())
            {
                goButton.IsDisabled = false;
                goButtonMessageTransition.Hide();
            }
            else
            {
                goButton.IsDisabled = true;
            }

            // Twelve quick pokes push the timer to 12 and mute; pokes work again once roughly
            // twelve seconds of frame time have drained it to zero.
            m_pokeSpamTimer = Mathf.Max(0.0f, m_pokeSpamTimer - Time.deltaTime);

            if (m_isPokeMuted && m_pokeSpamTimer <= 0.0f)
            {
                m_isPokeMuted = false;
            }
        }
    }

    /// <summary>
    /// Loading fills the card's icon, name, one-based index and description, loads its image and
    /// waits a few frames. Showing kills running tweens, places card and image off to the
    /// m_nextTransitionDirection side at zero alpha and tweens them to the centre, adding the
    /// locked overlay when needed. Hiding tweens them from the centre to the opposite side.
    /// </summary>
    private void OnLobbyMissionStateEntered(LobbyMissionState state)
    {
        switch (state)
        {
            case LobbyMissionState.Loading:
                missionIconSprite.spriteName = m_currentMission.iconName;
                GUIUtils.SetTerm(missionNameLabel, m_currentMission.displayName);
                // FindIndex is zero-based, so the first mission shows 1.
                missionIndexLabel.text = string.Format("{0}", Singleton<MissionManager>.Instance.multiplayerMissions.FindIndex(m => m == m_currentMission) + 1);
                missionDescriptionLabel.text = m_currentMission.Description;
                m_lobbyMissionFrameWait = 3;
                LoadLobbyMissionScreenImage();
                break;

            case LobbyMissionState.Showing:
                missionTransition.Show();

                // Killing earlier tweens first stops a half-finished hide from running against the
                // new show.
                Go.killAllTweensWithTarget(missionContainer);
                Go.killAllTweensWithTarget(missionContainer.transform);

                missionContainer.alpha = 0.0f;
                missionContainer.transform.localPosition = new Vector3(missionTransitionOffset * m_nextTransitionDirection, 0.0f);
                Go.to(missionContainer, missionTransitionDuration, new GoTweenConfig().floatProp("alpha", 1.0f).setEaseType(missionTransitionEaseType));
                Go.to(missionContainer.transform, missionTransitionDuration, new GoTweenConfig().localPosition(Vector3.zero).setEaseType(missionTransitionEaseType));

                missionImageTransition.Show();

                Go.killAllTweensWithTarget(missionImage);
                Go.killAllTweensWithTarget(missionImage.transform);

                missionImage.alpha = 0.0f;
                missionImage.transform.localPosition = new Vector3(missionImageTransitionOffset * m_nextTransitionDirection, 0.0f);
                Go.to(missionImage, missionTransitionDuration, new GoTweenConfig().floatProp("alpha", 1.0f).setEaseType(missionTransitionEaseType));
                Go.to(missionImage.transform, missionTransitionDuration, new GoTweenConfig().localPosition(Vector3.zero).setEaseType(missionTransitionEaseType));

                if (!IsMissionUnlocked())
                {
                    missionLockedTransition.Show();

                    // The locked label names the required item only when the mission has one;
                    // otherwise the overlay shows without text.
                    if (m_currentMission.requirements.item)
                    {
                        GUIUtils.SetTerm(missionLockedLabel, missionLockedText, GUIUtils.GetTermTranslation(m_currentMission.requirements.item.displayName));
                        missionLockedLabel.enabled = true;
                    }
                    else
                    {
                        missionLockedLabel.enabled = false;
                    }
                }

                missionLeftButtonTransition.Show();
                missionRightButtonTransition.Show();

                touchInteraction.Reset();
                break;

            case LobbyMissionState.Hiding:
                Go.killAllTweensWithTarget(missionContainer);
                Go.killAllTweensWithTarget(missionContainer.transform);

                missionContainer.alpha = 1.0f;
                missionContainer.transform.localPosition = Vector3.zero;
                Go.to(missionContainer, missionTransitionDuration, new GoTweenConfig().floatProp("alpha", 0.0f).setEaseType(missionTransitionEaseType));
                // The exit side is the negation of the entry side, so browsing with direction 1
                // slides the old card out to the left and the new one in from the right.
                Go.to(missionContainer.transform, missionTransitionDuration, new GoTweenConfig().localPosition(new Vector3(missionTransitionOffset * -m_nextTransitionDirection, 0.0f)).setEaseType(missionTransitionEaseType));

                Go.killAllTweensWithTarget(missionImage);
                Go.killAllTweensWithTarget(missionImage.transform);

                missionImage.alpha = 1.0f;
                missionImage.transform.localPosition = Vector3.zero;
                Go.to(missionImage, missionTransitionDuration, new GoTweenConfig().floatProp("alpha", 0.0f).setEaseType(missionTransitionEaseType));
                Go.to(missionImage.transform, missionTransitionDuration, new GoTweenConfig().localPosition(new Vector3(missionImageTransitionOffset * -m_nextTransitionDirection, 0.0f)).setEaseType(missionTransitionEaseType));

                missionLeftButtonTransition.Hide();
                missionRightButtonTransition.Hide();
                goButtonMessageTransition.Hide();
                break;
        }
    }

    /// <summary>
    /// Leaving Showing hides the image and lock overlay; leaving Hiding releases the loaded image
    /// after its slide-out has run.
    /// </summary>
    private void OnLobbyMissionStateExited(LobbyMissionState state, LobbyMissionState nextState)
    {
        switch (state)
        {
            case LobbyMissionState.Loading:
                break;

            case LobbyMissionState.Showing:
                missionImageTransition.Hide();
                missionLockedTransition.Hide();
                break;

            case LobbyMissionState.Hiding:
                UnloadLobbyMissionScreenImage();
                break;
        }
    }

    /// <summary>
    /// Loading counts down its frames; Hiding waits missionTransitionDuration in real time, the
    /// length of its tweens, then loads the current mission or goes to None when there is none.
    /// </summary>
    private void OnLobbyMissionStateUpdated(LobbyMissionState state, float stateRealTime, float stateGameTime)
    {
        switch (state)
        {
            case LobbyMissionState.Loading:
                if (--m_lobbyMissionFrameWait < 0)
                {
                    m_lobbyMissionStateMachine.SetState(LobbyMissionState.Showing);
                }
                break;

            case LobbyMissionState.Showing:
                if (HasSwipedLeft())
                {
                    SelectRightLobbyMission();
                }
                else if (HasSwipedRight())
                {
                    SelectLeftLobbyMission();
                }
                break;

            case LobbyMissionState.Hiding:
                if (stateRealTime >= missionTransitionDuration)
                {
                    m_lobbyMissionStateMachine.SetState(m_currentMission ? LobbyMissionState.Loading : LobbyMissionState.None);
                }
                break;
        }
    }

    private void OnMissionNavigationButtonClicked(GUIButton button)
    {
        if (button == missionLeftButton)
        {
            SelectLeftLobbyMission();
        }
        else
        {
            SelectRightLobbyMission();
        }
    }

    /// <summary>
    /// Selects the previous mission on the blackboard, wrapping from the first to the last; an
    /// unknown current name gives FindIndex -1, so -2, which also wraps to the last mission.
    /// </summary>
    private void SelectLeftLobbyMission()
    {
        var clientBlackboard = Singleton<NetClient>.Instance.ClientBlackboard;

        var missions = Singleton<MissionManager>.Instance.multiplayerMissions;
        var index = missions.FindIndex(m => m.MissionId == clientBlackboard.MissionName) - 1;

        if (index < 0)
        {
            index = missions.Count - 1;
        }

        // The change goes only to the blackboard; the card follows when UpdateMission sees the new
        // name.
        clientBlackboard.SetMission(missions[index].MissionId);
        touchInteraction.Reset();
    }

    /// <summary>
    /// Selects the next mission, wrapping from the last to the first; an unknown current name gives
    /// -1 + 1 = 0, the first mission.
    /// </summary>
    private void SelectRightLobbyMission()
    {
        var clientBlackboard = Singleton<NetClient>.Instance.ClientBlackboard;

        var missions = Singleton<MissionManager>.Instance.multiplayerMissions;
        var index = missions.FindIndex(m => m.MissionId == clientBlackboard.MissionName) + 1;

        if (index >= missions.Count)
        {
            index = 0;
        }

        clientBlackboard.SetMission(missions[index].MissionId);
        touchInteraction.Reset();
    }

    /// <summary>
    /// Any earlier image is released first so one screen image is held at a time; a failed load
    /// hides the image widget.
    /// </summary>
    private void LoadLobbyMissionScreenImage()
    {
        UnloadLobbyMissionScreenImage();

        m_loadedLobbyMissionScreenImage = AssetManager.LoadAsset<Texture2D>("Textures/" + m_currentMission.imageName, true);

        if (m_loadedLobbyMissionScreenImage)
        {
            missionImage.mainTexture = m_loadedLobbyMissionScreenImage;
            missionImage.enabled = true;
        }
        else
        {
            missionImage.enabled = false;
        }
    }

    /// <summary>
    /// Does nothing when no image is loaded, so both the Hiding exit and OnClosing can call it.
    /// </summary>
    private void UnloadLobbyMissionScreenImage()
    {
        if (m_loadedLobbyMissionScreenImage)
        {
            AssetManager.UnloadAsset(m_loadedLobbyMissionScreenImage);
            m_loadedLobbyMissionScreenImage = null;
            missionImage.mainTexture = null;
            missionImage.enabled = false;
        }
    }

    /// <summary>
    /// Poking sends a speech line through the client blackboard with the clicked element's name as
    /// parameter, using the self line for the local player. Pokes are ignored outside the Lobby,
    /// during a countdown, while muted or without a connection. Idle speech that is playing is
    /// restarted, and each poke adds one to the spam timer.
    /// </summary>
    private void OnPlayerClicked(GUIButton button)
    {
        if (m_stateMachine.State != State.Lobby)
        {
            return;
        }

        if (!m_countdownActive && !m_isPokeMuted && Singleton<NetClient>.Instance.IsConnected)
        {
            var playerElement = playerList.FindElement<GUIElement_HubNetLobbyPlayer>(p => p.button == button);

            if (playerElement)
            {
                var speechText = playerElement.IsLocalPlayer ? speechOnPokeSelf.ServerGetSpeechLine() : speechOnPokePlayer.ServerGetSpeechLine();
                var playerName = playerElement.nameLabel.text;
                Singleton<NetClient>.Instance.ClientBlackboard.SendSpeech(0, speechText, playerName);

                if (speechOnBored.IsSpeaking)
                {
                    speechOnBored.CancelSpeak();
                    speechOnBored.Speak();
                }

                m_pokeSpamTimer += 1.0f;

                if (m_pokeSpamTimer >= pokeSpamLimit)
                {
                    spamMessageBag.Speak();
                    m_isPokeMuted = true;
                }
            }
        }
    }

    /// <summary>
    /// Unlocking goes by the client's unlocked list, not by the mission's own Unlocked flag.
    /// </summary>
    private bool IsMissionUnlocked()
    {
        return Singleton<NetClient>.Instance.UnlockedMissions.Contains(Singleton<NetClient>.Instance.ClientBlackboard.MissionName);
    }

    private bool HasEnoughMultiplayerPlayers()
    {
        if (!Singleton<NetClient>.Instance)
        {
            return false;
        }

        // Counts every blackboard player, lost connections included; two or more are needed.
        return Singleton<NetClient>.Instance.ClientBlackboard.Players.Count > 1;
    }

    private bool AreAllMultiplayerPlayersReady()
    {
        if (!Singleton<NetClient>.Instance)
        {
            return false;
        }

        // Players with a lost connection count as ready, so a dropped player does not block the
        // start; an empty list also passes.
        return Singleton<NetClient>.Instance.ClientBlackboard.Players.TrueForAll(p => p.connectionState == BlackboardPlayer.ConnectionState.Lost || p.state == BlackboardPlayer.State.Ready);
    }

    /// <summary>
    /// Go toggles: during Countdown it cancels the start, and in the Lobby it either shows why a
    /// start is refused (locked mission, too few players, not all ready, checked in that order) or
    /// requests the start. Without tokens it starts a purchase instead, even when a cancel was
    /// meant.
    /// </summary>
    private void OnGoButtonClicked(GUIButton button)
    {
        if (SaveGameManager.Tokens < 1)
        {
            ShowNoToken();
            return;
        }

        if (m_stateMachine.State != State.Lobby)
        {
            return;
        }

        var clientBlackboard = Singleton<NetClient>.Instance.ClientBlackboard;

        if (clientBlackboard.ScreenState == BlackboardScreenState.Countdown)
        {
            Singleton<NetClient>.Instance.ClientBlackboard.CancelStartGame();
        }
        else if (clientBlackboard.ScreenState == BlackboardScreenState.Lobby)
        {
            if (!IsMissionUnlocked())
            {
                goButtonMessageTransition.Show();
                GUIUtils.SetTerm(goButtonMessageLabel, goButtonMessageMissionLockedText, GUIUtils.GetTermTranslation(m_currentMission.requirements.item.displayName));
            }
            else if (!HasEnoughMultiplayerPlayers())
            {
                goButtonMessageTransition.Show();
                GUIUtils.SetTerm(goButtonMessageLabel, goButtonMessageNeedPlayersText);
            }
            else if (!AreAllMultiplayerPlayersReady())
            {
                goButtonMessageTransition.Show();
                GUIUtils.SetTerm(goButtonMessageLabel, goButtonMessagePlayersNotReadyText);
            }
            else
            {
                button.IsSelected = true;
                Singleton<NetClient>.Instance.ClientBlackboard.RequestStartGame();
            }
        }
    }

    /// <summary>
    /// Same video flow as the reward token button, and it also closes the no-tokens panel.
    /// </summary>
    private void OnAdverButtonClicked(GUIButton button)
    {
        if (Yodo1SDKManager.HasAdVideo())
        {
            AudioListener.volume = 0;
            Yodo1SDKManager.ShowAdVideo(Get<GUIScreen_HubVersus>(), Get<GUIScreen_HubVersus>().CallbackVedioReward);
        }
        else
        {
            GUIPiece.Get<GUIPiece_Reward>().changeMessageText(GUIUtils.GetTermTranslation("NONE_VIDEO"));
            GUIPiece.Get<GUIPiece_Reward>().Show();
        }
        noTokensTransition.Hide();
    }

    /// <summary>
    /// Opens the shop with the default token pack selected, but only while the no-tokens panel is
    /// showing.
    /// </summary>
    private void OnShopButtonClicked(GUIButton button)
    {
        if (noTokensTransition.IsShowing)
        {
            GUIScreen_HubShop shopScreen = GUIScreen.Get<GUIScreen_HubShop>();

            shopScreen.SelectItem(defaultTokenPack);
            GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(shopScreen, "shop", false);
        }
    }

    private void OnCloseButtonClicked(GUIButton button)
    {
        noTokensTransition.Hide();
    }

    private void OnStateEntered(State state)
    {
        switch (state)
        {
            // Entering Discovering shows the main panels and starts discovery.
            case State.Discovering:
                GUITransitionUtils.ShowAll(mainTransitions);
                discoveryTransitionShow();
                Singleton<NetDiscovery>.Instance.Init();
                break;

            case State.EnteringCode:
                gameCodeTransition.Show();

                // The code hint appears only when no discovered server is shown.
                if (m_discoveryServerInfo == null)
                {
                    gameCodeHintTransition.Show();
                }
                break;
         
            case State.ShowingHelp:
                GUITransitionUtils.ShowAll(helpTransitions);
                UpdateWifiHelpStatus();
                break;

            case State.Connecting:
                m_hasCommentedOnConnectionDelay = false;
                discoveryTransition.Hide();
                break;

            // Lobby entry resets the list, the poke, countdown and start fields and the card
            // machine. It reads whether this device hosts, sets up the server blackboard if so,
            // and shows either the comm icon or the game code. It then runs one blackboard update
            // directly, marks the local player Ready, starts speech and stops discovery.
            case State.Lobby:
                GUITransitionUtils.ShowAll(lobbyTransitions);
                discoveryTransition.Hide();
                playerList.ClearElements();
                m_pokeSpamTimer = 0.0f;
                m_isPokeMuted = false;
                m_countdownActive = false;
                m_lastCountdown = -1;
                m_startingGame = false;
                goButton.IsSelected = false;
                goButtonMessageTransition.Hide();
                m_lobbyMissionStateMachine.SetState(LobbyMissionState.None, true);
                m_isHost = Singleton<NetServer>.Instance.IsHosting;

                if (m_isHost)
                {
                    InitialiseServerLobby();
                    commTypeSprite.spriteName = GetCommTypeSpriteName(Singleton<NetServer>.Instance.FirstCommType);
                }
                else
                {
                    commTypeSprite.spriteName = GetCommTypeSpriteName(Singleton<NetClient>.Instance.CommType);
                }

                // With no game code the comm type icon is shown; otherwise the label shows the
                // translated prefix followed by the code.
                if (Singleton<NetClient>.Instance.GameCode.Equals(string.Empty))
                {
                    gameCodeLabel.gameObject.SetActive(false);
                    commTypeSprite.gameObject.SetActive(true);
                }
                else
                {
                    commTypeSprite.gameObject.SetActive(false);
                    gameCodeLabel.gameObject.SetActive(true);
                    string GameCodeStr = GUIUtils.GetTermTranslation("MP_GAME_CODE");
                    gameCodeLabel.text = GameCodeStr + Singleton<NetClient>.Instance.GameCode;
                }

                // Clearing the current mission makes the direct update below treat the blackboard
                // mission as new, with direction 0 so the card appears without sliding.
                m_currentMission = null;
                OnClientBlackboardUpdated(Singleton<NetClient>.Instance.ClientBlackboard);
                Singleton<NetClient>.Instance.ClientBlackboard.SetPlayerState(BlackboardPlayer.State.Ready);

                // The join line is spoken only when another player is already present.
                if (Singleton<NetClient>.Instance.ClientBlackboard.Players.Count > 1)
                {
                    speechOnJoin.Speak();
                }

                speechOnBored.Speak();

                HideDiscoveryServerInfo();
                Singleton<NetDiscovery>.Instance.Shutdown();
                break;

            case State.Error:
                errorTransition.Show();
                break;
        }
    }

    /// <summary>
    /// Leaving Discovering or EnteringCode keeps discovery running only when moving between them or
    /// to Connecting, so the shown server survives code entry and a join attempt. Leaving
    /// Connecting hides the server panel and commentator, and leaving the Lobby hides its panels
    /// and sets the card machine to None.
    /// </summary>
    private void OnStateExited(State state, State nextState)
    {
        switch (state)
        {
            case State.Discovering:
                playerName.StopEditing();
                overlayTransition.Hide();
                overlayButton.IsDisabled = true;
                GUITransitionUtils.HideAll(mainTransitions);

                if (nextState != State.EnteringCode && nextState != State.Connecting)
                {
                    HideDiscoveryServerInfo();
                    Singleton<NetDiscovery>.Instance.Shutdown();
                }
                break;

            case State.EnteringCode:
                gameCodeTransition.Hide();
                gameCodeHintTransition.Hide();

                if (nextState != State.Discovering && nextState != State.Connecting)
                {
                    HideDiscoveryServerInfo();
                    Singleton<NetDiscovery>.Instance.Shutdown();
                }
                break;

            case State.ShowingHelp:
                GUITransitionUtils.HideAll(helpTransitions);
                break;

            case State.Connecting:
                GUIPiece.Get<GUIPiece_Commentator>().Hide();
                HideDiscoveryServerInfo();
                break;

            case State.Lobby:
                GUITransitionUtils.HideAll(lobbyTransitions);
                discoveryTransition.Hide();
                missionTransition.Hide();
                missionImageTransition.Hide();
                m_lobbyMissionStateMachine.SetState(LobbyMissionState.None);
                break;

            case State.Error:
                errorTransition.Hide();
                break;
        }
    }

    /// <summary>
    /// Per-frame work: Discovering enables host and join by CanEnterMultiplayerGame and refreshes
    /// the shown server; EnteringCode also needs a non-empty code; Connecting comments once after
    /// connectingDelayCommentTime; the Lobby runs the host update when hosting, then the client
    /// update.
    /// </summary>
    private void OnStateUpdated(State state, float stateRealTime, float stateGameTime)
    {
        switch (state)
        {
            case State.Discovering:
                var canEnter = CanEnterMultiplayerGame();

                joinButton.IsDisabled = !canEnter;
                hostButton.IsDisabled = !canEnter;
                UpdateServerList();
                break;

            case State.EnteringCode:
                gameCodeJoinButton.IsDisabled = string.IsNullOrEmpty(gameCodeInput.value) || !CanEnterMultiplayerGame();
                UpdateServerList();
                break;

            case State.Connecting:
                if (!m_hasCommentedOnConnectionDelay && stateRealTime > connectingDelayCommentTime)
                {
                    connectingDelayMessageBag.Speak();
                    m_hasCommentedOnConnectionDelay = true;
                }
                break;

            case State.Lobby:
                if (m_isHost)
                {
                    UpdateServerLobby();
                }

                UpdateClientLobby();
                break;
        }
    }

    /// <summary>
    /// Back steps toward Discovering. In Discovering it first ends name editing, then leaves the
    /// screen; from Connecting or the Lobby it disconnects the client and shuts down the server,
    /// the Lobby also cancelling its speech; code entry, help and error return directly, and
    /// Playing pops the screen. It returns false only for a state not listed.
    /// </summary>
    public override bool OnBack()
    {
        switch (m_stateMachine.State)
        {
            case State.Discovering:
                if (playerName.IsEditing)
                {
                    playerName.StopEditing();
                    return true;
                }
                else
                {
                    return GUIScreenManager.PopScreen();
                }

            case State.Connecting:
                Singleton<NetClient>.Instance.Disconnect();
                Singleton<NetServer>.Instance.Shutdown();
                m_stateMachine.SetState(State.Discovering);
                return true;

            case State.Lobby:
                speechOnJoin.CancelSpeak();
                speechOnBored.CancelSpeak();
                speechOnStartCountdown.CancelSpeak();
                speechOnCancelCountdown.CancelSpeak();
                speechOnCountdownStopped.CancelSpeak();
                Singleton<NetClient>.Instance.Disconnect();
                Singleton<NetServer>.Instance.Shutdown();
                m_stateMachine.SetState(State.Discovering);
                return true;

            case State.EnteringCode:
            case State.ShowingHelp:
            case State.Error:
                m_stateMachine.SetState(State.Discovering);
                return true;

            case State.Playing:
                return GUIScreenManager.PopScreen();

        }

        return false;
    }

    /// <summary>
    /// Sends the opening events, subscribes to client and name-editing events, and enters the Lobby
    /// directly when the client is already connected, otherwise Discovering. It also shows the
    /// token panel, hides the luxury gift button and places the gift bag button relative to the UI
    /// width.
    /// </summary>
    public override void OnOpening()
    {
        base.OnOpening();
        Yodo1SDKManager.EventWithJson("SHOW_AD_DOOR", "PVP");
        AnalyticsManager.SendEvent("open_versus");
        Yodo1SDKManager.EventWithJson("SHOW_PVP", string.Empty);

        GUIPiece.Get<GUIPiece_HubScreenTitle>().Show();
        GUIPiece.Get<GUIPiece_HubScreenTitle>().SetTitleText(string.Empty);

        netAddressList.ClearElements();

        Singleton<NetClient>.Instance.Connecting += OnClientConnecting;
        Singleton<NetClient>.Instance.Ready += OnClientReady;
        Singleton<NetClient>.Instance.Disconnected += OnClientDisconnected;
        Singleton<NetClient>.Instance.BlackboardUpdated += OnClientBlackboardUpdated;
        Singleton<NetClient>.Instance.BlackboardMessageReceived += OnClientBlackboardMessageReceived;

        playerName.EditStarted += OnPlayerNameEditStarted;
        playerName.EditStopped += OnPlayerNameEditStopped;

        gameCodeJoinButton.Clicked += OnGameCodeJoinButtonClicked;
        gameCodeEditButton.Clicked += OnGameCodeEditButtonClicked;

        helpShowWebsiteButton.Clicked += OnShowWebsiteButtonClicked;

        wifiSsidLabel.text = string.Empty;

        if (Singleton<NetClient>.Instance.IsConnected)
        {
            m_stateMachine.SetState(State.Lobby, true);
        }
        else
        {
            m_stateMachine.SetState(State.Discovering, true);
        }

        TokenTransition.Show();

        GiftBag_Button title_button = GUIPiece.Get<GiftBag_Button>();
        Title_Button buttonLuxury = title_button.GetButton(GiftBag.GiftType.LuxuryGiftBag);
        if(buttonLuxury!=null)
        {
            NGUITools.SetActive(buttonLuxury.gameObject, false);
        }

        UIRoot uiRoot = GUIScreenManager.Instance.uiRoot;
        int uiWidth = 0;
        if (uiRoot != null)
        {
            // Converts the screen width into UI units by the root's active height: a 2048 by 1536
            // screen with activeHeight 768 gives scale 0.5 and width 1024, so the show position x
            // is 225 - 1024 = -799.
            float scale = (float)uiRoot.activeHeight / (float)Screen.height;
            int height = Mathf.CeilToInt(Screen.height * scale);
            uiWidth = Mathf.CeilToInt(Screen.width * scale);
        }
        // With no UI root the width stays 0 and the show position x is 225.
        uiWidth = 225 - uiWidth;
        title_button.transition.showPos = new Vector3(uiWidth, -350, 0);
        title_button.transition.hidePos = new Vector3(uiWidth - 800, -350, 0);

        title_button.Show();
        title_button.SetParenScreentUI(this);
    }

    /// <summary>
    /// Reverses OnOpening: stops discovery, removes the client and editing handlers, releases the
    /// mission image, re-enables the luxury button and restores the gift bag button's positions and
    /// show duration as it hides.
    /// </summary>
    public override void OnClosing()
    {
        base.OnClosing();

        GUIPiece.Get<GUIPiece_HubScreenTitle>().Hide();

        HideDiscoveryServerInfo();
        Singleton<NetDiscovery>.Instance.Shutdown();

        Singleton<NetClient>.Instance.Connecting -= OnClientConnecting;
        Singleton<NetClient>.Instance.Ready -= OnClientReady;
        Singleton<NetClient>.Instance.Disconnected -= OnClientDisconnected;
        Singleton<NetClient>.Instance.BlackboardUpdated -= OnClientBlackboardUpdated;
        Singleton<NetClient>.Instance.BlackboardMessageReceived -= OnClientBlackboardMessageReceived;

        playerName.EditStarted -= OnPlayerNameEditStarted;
        playerName.EditStopped -= OnPlayerNameEditStopped;

        gameCodeJoinButton.Clicked -= OnGameCodeJoinButtonClicked;
        gameCodeEditButton.Clicked -= OnGameCodeEditButtonClicked;

        helpShowWebsiteButton.Clicked -= OnShowWebsiteButtonClicked;

        UnloadLobbyMissionScreenImage();

        GiftBag_Button title_button = GUIPiece.Get<GiftBag_Button>();
        Title_Button buttonLuxury = title_button.GetButton(GiftBag.GiftType.LuxuryGiftBag);
        if (buttonLuxury != null)
        {
            NGUITools.SetActive(buttonLuxury.gameObject, true);
        }

        title_button.transition.showPos = new Vector3(-200, 300, 0);
        title_button.transition.hidePos = new Vector3(600, 300, 0);

        title_button.Hide();
        title_button.transition.showDuration = 3.0f;
    }

    /// <summary>
    /// Both machines tick every frame, the main one first, so a main state change in a frame is
    /// seen by the card update in the same frame.
    /// </summary>
    public override void OnUpdate()
    {
        m_stateMachine.UpdateState();
        m_lobbyMissionStateMachine.UpdateState();

        if (tokenCount_ != SaveGameManager.Tokens)
        {
            tokenCount_ = SaveGameManager.Tokens;
            TokenCountLabel.text = tokenCount_.ToString();
        }

    }

    /// <summary>
    /// Attaches the state machine handlers and the lasting button handlers once. The two video
    /// reward buttons are wired only when the remote video switch is on and are deactivated
    /// otherwise; the shop and close buttons are optional and checked before wiring.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        m_stateMachine.StateEntered += OnStateEntered;
        m_stateMachine.StateExited += OnStateExited;
        m_stateMachine.StateUpdated += OnStateUpdated;

        m_lobbyMissionStateMachine.StateEntered += OnLobbyMissionStateEntered;
        m_lobbyMissionStateMachine.StateExited += OnLobbyMissionStateExited;
        m_lobbyMissionStateMachine.StateUpdated += OnLobbyMissionStateUpdated;
        if (UmengOnlineConfig.GetSwitchByKey("VideoAd_All"))
        {
            if (RewardTokenButton)
            {
                RewardTokenButton.Clicked += OnRewardTokenButtonClicked;
            }
            if (adverButton)
            {
                adverButton.Clicked += OnAdverButtonClicked;
            }
        }
        else
        {
            if (RewardTokenButton)
                RewardTokenButton.gameObject.SetActive(false);
            if (adverButton)
                adverButton.gameObject.SetActive(false);

        }
        joinButton.Clicked += OnJoinButtonClicked;
        hostButton.Clicked += OnHostButtonClicked;
        helpButton.Clicked += OnHelpButtonClicked;
        phoneButton.Clicked += OnPhoneButtonClicked;

        if (shopButton)
        {
            shopButton.Clicked += OnShopButtonClicked;
        }

        if (closeButton)
        {
            closeButton.Clicked += OnCloseButtonClicked;
        }

        missionLeftButton.Clicked += OnMissionNavigationButtonClicked;
        missionRightButton.Clicked += OnMissionNavigationButtonClicked;

        goButton.Clicked += OnGoButtonClicked;
    }
}
