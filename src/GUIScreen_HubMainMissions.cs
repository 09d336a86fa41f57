/*
 * Runs the hub's world-map screen, where the player browses the main missions in order, views a
 * mission's info and leaderboard tabs, unlocks it by store purchase or map gift, and enters it. A
 * SimpleStateMachine, advanced from OnUpdate, sequences the work. OnOpening starts LoadingMap,
 * which after a few frames either flies the map camera to the intro view or goes straight to
 * ShowMission. ShowMission tweens the camera to the mission's node, LoadMission swaps
 * preview-bundle references, and FinishShowMission fills the header and tabs once those bundles
 * are loaded. Navigation buttons and swipes re-enter ShowMission only while in ShowingMission.
 * m_lastMission carries the previously shown mission between these steps: it picks the camera
 * tween duration, tells LoadMission which bundles to release, and is where OnOpening resumes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// GUI screen for selecting a single story mission to enter into.
/// </summary>
public class GUIScreen_HubMainMissions : GUIScreen
{
    //=========================================================================
    // Classes
    //=========================================================================
    [Serializable]
    public class Tab
    {
        /// <summary>
        /// A toggle button paired with the panel it shows; SelectTab, FinishShowMission and
        /// HideCurrentMission call Selected and Deselected, and either may be null.
        /// </summary>
        public GUIButton button;
        public GUITransition transition;
        public System.Action Selected;
        public System.Action Deselected;
    }

    [Serializable]
    public class InfoTab : Tab
    {
        public UILabel descriptionLabel;
        /// <summary>
        /// Its GameObject is switched off in FinishShowMission, so no stars are shown here.
        /// </summary>
        public PrefabReference starRef;
        public GameObject	buyContainer;
        public GUIButton    buyButton;
        public UILabel      buyCostLabel;
        public GUIButton    tokenBuyButton;
        public UILabel      tokenBuyCostLabel;

        /// <summary>
        /// These m_ fields form the store-purchase row: FinishShowMission fills m_BuyCostLabel with
        /// the platform price and toggles m_BuyContainer by lock state, and Awake wires m_BuyButton
        /// to the store purchase.
        /// </summary>
        public GameObject	m_BuyContainer;
        public GUIButton    m_BuyButton;
        public UILabel      m_BuyCostLabel;

        /// <summary>
        /// Awake instantiates the map gift button, replacing any assigned m_mapButton, and parents
        /// it under m_mapPos.
        /// </summary>
        public GameObject m_mapPos;
        public GUITransition buttonPanel;
        public GiftShopButton m_mapButton;
        //starting mount section
        public GameObject startingMountContainer;
        public UILabel startingMountTitle;
        public GUIButton startingMountLeftButton;
        public GUIButton startingMountRightButton;
        public ModelRenderer startingMountSignModel;
        public UIWidget background;
        /// <summary>
        /// The sign's local y is this plus the mount's signMapOffset, e.g. -120 + 20 = -100.
        /// </summary>
        public int	startingMountSignBaseOffset = -120;
        /// <summary>
        /// Measured from entering ShowingMission; the sign also waits until its bundles are loaded.
        /// </summary>
        public float startingMountShowDelay = 0.25f;
        public float startingMountAnimPunchDuration = 0.6f;
        public float startingMountAnimPunchScale = 1.15f;
        /// <summary>
        /// FinishShowMission sums backgroundHeightBase, the description label height, a fixed 80
        /// when the store buy row is active, and backgroundHeightStartingMount when the mount
        /// picker is shown.
        /// </summary>
        public int backgroundHeightBase = 310;
        public int backgroundHeightBuyButton = 300;
        public int backgroundHeightTokenBuyButton = 300;
        public int backgroundHeightStartingMount = 420;
    }

    [Serializable]
    public class LeaderboardsTab : Tab
    {
        public PrefabReference leaderboardRef;
    }

    /// <summary>
    /// Normal order is LoadingMap, then optionally TransitioningToIntro and ShowingIntro, then
    /// TransitioningCamera, LoadingMission, ShowingMission, and PlayingMission or Closing. The last
    /// two have no per-frame work in OnStateUpdated.
    /// </summary>
    private enum State
    {
        LoadingMap,
        TransitioningToIntro,
        ShowingIntro,
        TransitioningCamera,
        LoadingMission,
        ShowingMission,
        PlayingMission,
        Closing
    }

    //=========================================================================
    // Fields
    //=========================================================================
    //-------------------------------------------------------------------------
    // Public - Inspector assigned
    //-------------------------------------------------------------------------
    [Header("General")]
    public string titleText = "World Map";

    public GUITransition[] mainTransitions;
    public GUITransition[] tabTransitions;

    public GUITransition goButtonTransition;
    public GUIButton goButton;

    /// <summary>
    /// Multiplied by the transition direction, so a direction of 0 only fades the header without
    /// sliding it.
    /// </summary>
    public float headerTransitionOutOffset = 800.0f;
    public float headerTransitionOutDuration = 0.35f;
    public GoEaseType headerTransitionOutEaseType = GoEaseType.QuintOut;

    /// <summary>
    /// Added to the camera duration for both the camera_offset reset tween and the
    /// TransitioningCamera wait. With the defaults, 1.0 + (-0.75) = 0.25 s, and 2.0 - 0.75 = 1.25 s
    /// on the first move.
    /// </summary>
    public float headerCameraTransitionInDelay = -0.75f;
    public float headerTransitionInOffset = 800.0f;
    public float headerTransitionInDuration = 0.35f;
    public GoEaseType headerTransitionInEaseType = GoEaseType.QuintOut;

    /// <summary>
    /// Written to RenderSettings when LoadingMap finishes and again on every OnUpdate outside
    /// LoadingMap.
    /// </summary>
    public Color fogColour = Color.white;
    public float fogStartDistance = 300.0f;
    public float fogEndDistance = 500.0f;
    public Color ambientColour = Color.black;
    public float ambientAmount = 0.5f;

    public float screenOverlayHideDuration = 0.5f;
    public float screenOverlayShowDuration = 0.5f;

    /// <summary>
    /// The initial values are used whenever m_lastMission is null, which covers the intro flight
    /// and the first mission shown after opening.
    /// </summary>
    public float cameraInitialTransitionDuration = 2.0f;
    public GoEaseType cameraInitialTransitionEaseType = GoEaseType.QuintOut;
    public float cameraTransitionDuration = 1.0f;
    public GoEaseType cameraTransitionEaseType = GoEaseType.QuintOut;
    public float cameraExitTransitionDuration = 1.0f;
    public GoEaseType cameraExitTransitionEaseType = GoEaseType.QuintOut;

    /// <summary>
    /// A horizontal drag past this distance, or faster than the speed below, in either direction
    /// moves to the neighbouring mission.
    /// </summary>
    public float missionChangeDragDistance = 600.0f;
    public float missionChangeDragSpeed = 2000.0f;

    [Header("Intro")]
    public GUITransition[] introTransitions;
    /// <summary>
    /// Shown in a loop from ShowIntro.
    /// </summary>
    public CommentMessage[] introComments;
    public Transform introCommentatorPosition;

    /// <summary>
    /// Cleared and rebuilt with one overlay per main mission each time the intro is shown.
    /// </summary>
    public GUIElementList introMapOverlayList;

    public GUIButton continueButton;

    [Header("Header")]
    public UIWidget header;
    public UILabel missionNameLabel;
    public UISprite missionIconSprite;
    public GUIButton leftButton;
    public GUITransition leftButtonTransition;
    public GUIButton rightButton;
    public GUITransition rightButtonTransition;

    [Header("Tabs")]
    public InfoTab infoTab;
    public LeaderboardsTab leaderboardsTab;

    [Header("Map")]
    public ModelRenderer mapModel;

    [Header("Touch interaction")]
    public GUITouchInteraction touchInteraction;

    [Header("Camera")]
    public CameraTargetSettings cameraTargetSettings;
    /// <summary>
    /// UpdateCameraTarget floors this at 0.1 so the ease never gets a zero or negative duration.
    /// </summary>
    public float cameraEaseDuration = 0.5f;
    public GoEaseType cameraEaseType = GoEaseType.SineInOut;
    //-------------------------------------------------------------------------
    // Private
    //-------------------------------------------------------------------------
    private Mission m_lastMission;
    /// <summary>
    /// Set by ShowMission before the camera moves; the header and tabs are only filled for it
    /// later, in FinishShowMission.
    /// </summary>
    private Mission m_currentMission;
    private Mission m_nextMission;
    /// <summary>
    /// Sign of the move: -1 for the previous mission, 1 for the next, 0 when there is no slide.
    /// FinishShowMission uses it for the side the new header enters from.
    /// </summary>
    private float m_nextTransitionDirection;

    /// <summary>
    /// Chosen in TransitionCamera; the TransitioningToIntro and TransitioningCamera states time
    /// their waits against it.
    /// </summary>
    private float m_currentCameraTransitionDuration;

    private List<Tab> m_tabs;
    private Tab m_currentTab;

    /// <summary>
    /// Cleared by ShowMission so the leaderboard is rebuilt once for each mission shown.
    /// </summary>
    private bool m_isLeaderboardSetUp;

    /// <summary>
    /// Counts LoadingMap updates; OnOpening resets it to 0.
    /// </summary>
    private int m_hackWaitSomeFrames;

    private SimpleStateMachine<State> m_stateMachine = new SimpleStateMachine<State>();
    /// <summary>
    /// A saved value of 0 makes LoadingMap play the intro; the continue and overlay handlers store
    /// 1.
    /// </summary>
    public static string ShownIntroKey = "world_map_intro_shown";
    //-------------------------------------------------------------------------
    // Starting mount
    //-------------------------------------------------------------------------
    Bundle[]	m_startingMountSignBundles;
    //=========================================================================
    // Properties
    //=========================================================================
    public override bool UseCustomWorldCamera { get { return true; } }

    /// <summary>
    /// Copies the initial target, points it at the mission's start position, and eases toward
    /// cameraTargetSettings over at least 0.1 s. Returning true indicates that a target was
    /// supplied.
    /// </summary>
    public override bool UpdateCameraTarget(float deltaTime, float elapsedTime,
        CameraTarget initialTarget, ref CameraTarget currentTarget)
    {
        currentTarget.Copy(initialTarget);

        // Get the starting position of the map and set the camera to focus there
        
        currentTarget.pos = Mission.Instance.StartPos;
        currentTarget.EaseToSettings(cameraTargetSettings, cameraEaseType,
            elapsedTime, Mathf.Max(0.1f, cameraEaseDuration));
        return true;
    }

    public override Transform CurrentCommentatorPosition
    {
        get { return introCommentatorPosition; }
    }

    //=========================================================================
    // Methods
    //=========================================================================
    //-------------------------------------------------------------------------
    // Public
    //-------------------------------------------------------------------------
    public void SelectMission(Mission mission)
    {
        // OnOpening starts from m_lastMission, so a selection made before the screen opens is kept.
        m_nextMission = mission;
        m_lastMission = mission;
    }

    //-------------------------------------------------------------------------
    // States
    //-------------------------------------------------------------------------
    private void HideCurrentMission(float transitionDirection)
    {
        // Does nothing before the first mission is shown, e.g. right after OnOpening, when
        // m_currentMission is null.
        if (m_currentMission != null)
        {
            // Kills any running header tweens and snaps the header to fully visible and centred,
            // so the slide-out always starts from a known pose even if a slide-in was interrupted.
            Go.killAllTweensWithTarget(header);
            Go.killAllTweensWithTarget(header.transform);

            header.alpha = 1.0f;
            header.transform.localPosition = Vector3.zero;

            Go.to(header, headerTransitionOutDuration, new GoTweenConfig()
                .floatProp("alpha", 0.0f)
                .setEaseType(headerTransitionOutEaseType));
            Go.to(header.transform, headerTransitionOutDuration, new GoTweenConfig()
                .localPosition(new Vector3(headerTransitionOutOffset * transitionDirection, 0.0f))
                .setEaseType(headerTransitionOutEaseType));

            GUITransitionUtils.HideAll(tabTransitions);
            leftButtonTransition.Hide();
            rightButtonTransition.Hide();

            GUIPiece.Get<GUIPiece_HubScreenTitle>().Hide();
            GUIPiece.Get<GUIPiece_HubCoinCount>().Hide();

            // Lets the info tab hide its starting-mount sign during the move.
            if (m_currentTab != null && m_currentTab.Deselected != null)
            {
                m_currentTab.Deselected();
            }
        }
    }

    private void ShowMission(Mission mission, float transitionDirection)
    {
        // The old header leaves opposite to the new one's entry side. Moving right (1) slides the
        // old header to -800 while FinishShowMission brings the new one in from +800.
        HideCurrentMission(-transitionDirection);
        m_currentMission = mission;
        m_currentMission.IsNew = false;

        m_isLeaderboardSetUp = false;

        m_nextTransitionDirection = transitionDirection;

        // The mission's camera node is named "camera_" plus its mapCameraNode.
        TransitionCamera("camera_" + mission.mapCameraNode);
        m_stateMachine.SetState(State.TransitioningCamera);
    }

    private void TransitionCamera(string nodeName)
    {
        Transform cameraTransform = mapModel.FindNode("camera");
        Transform newTransform = mapModel.FindNode(nodeName);

        // m_lastMission is only set at the end of FinishShowMission, so the first flight after
        // opening uses the longer initial tween.
        m_currentCameraTransitionDuration = m_lastMission == null ? cameraInitialTransitionDuration : cameraTransitionDuration;
        GoEaseType easeType = m_lastMission == null ? cameraInitialTransitionEaseType : cameraTransitionEaseType;

        Go.killAllTweensWithTarget(cameraTransform);
        Go.to(cameraTransform, m_currentCameraTransitionDuration, new GoTweenConfig()
            .position(newTransform.position)
            .rotation(newTransform.rotation)
            .setEaseType(easeType));
        
        // The offset node, which swipes and zoom rotate, is tweened back to identity over the
        // shortened duration so it settles by the time the state moves on.
        Transform cameraOffsetTransform = mapModel.FindNode("camera_offset");

        Go.killAllTweensWithTarget(cameraOffsetTransform);
        Go.to(cameraOffsetTransform, m_currentCameraTransitionDuration + headerCameraTransitionInDelay, new GoTweenConfig()
            .localPosition(Vector3.zero)
            .localRotation(Quaternion.identity)
            .setEaseType(easeType));

        goButtonTransition.Hide();
        GUIPiece.Get<GUIPiece_HubCoinCount>().Hide();
    }
    
    private void LoadMission()
    {
        // Releases the previous mission's preview bundles before referencing the new ones. After
        // OnOpening, m_lastMission is null and nothing is released.
        if (m_lastMission)
        {
            BundleManager.Instance.RemoveReference(m_lastMission.previewBundles, this);
        }

        BundleManager.Instance.AddReference(m_currentMission.previewBundles, this);
        m_stateMachine.SetState(State.LoadingMission);
    }

    private void FinishShowMission()
    {
       
        if (m_currentTab != null)
        {
            // A tab remembered from before the move is shown again; SelectTab below re-shows it
            // too.
            m_currentTab.transition.Show();

            if (m_currentTab.Selected != null)
            {
                m_currentTab.Selected();
            }
        }
        if (m_currentMission.Unlocked)
        {
            infoTab.buyContainer.SetActive(false);
            infoTab.m_BuyContainer.SetActive(false);
        }
        else
        {
            GUIPiece.Get<GUIPiece_HubCoinCount>().Show();
            // The product key is chosen by mission name, with the same mapping as the store
            // purchase, and a currency suffix is appended to the platform price.
            infoTab.m_BuyCostLabel.text = Yodo1AndroidManager.instance.GetPrice(m_currentMission.name.Equals("Mission_Main_JurassicLark")?"product_map_1":"product_map_2")+"元";
            infoTab.m_BuyContainer.SetActive(true);
       
            // The map gift button panel is only shown for locked missions when the save reports
            // the gift state.
            if(SaveGameManager.GetMapGiftState())
            {
                infoTab.buttonPanel.Show();
            }
        }
        GUITransitionUtils.ShowAll(mainTransitions);
        GUITransitionUtils.ShowAll(tabTransitions);
        goButtonTransition.Show();

        GUIPiece.Get<GUIPiece_HubScreenTitle>().Show();


        GUIUtils.SetTerm(missionNameLabel, m_currentMission.displayName);
        missionIconSprite.spriteName = m_currentMission.iconName;

        // The description grows to fit its text; at 360 px or more it is clamped to 360 and its
        // content shrunk instead.
        int infoHeight = 360;
        infoTab.descriptionLabel.overflowMethod = UILabel.Overflow.ResizeHeight;
        infoTab.descriptionLabel.text = m_currentMission.Description;
        if (infoTab.descriptionLabel.height >= infoHeight)
        {
            infoTab.descriptionLabel.overflowMethod = UILabel.Overflow.ShrinkContent;
            infoTab.descriptionLabel.height = infoHeight;
        }
        int maxStars = m_currentMission.MaxStars;
        int numStars = m_currentMission.CurrentStars;
        infoTab.starRef.gameObject.SetActive(false);
       
        // The mount picker only appears when the mission is unlocked and has more than one
        // unlocked starting mount.
        if (m_currentMission.Unlocked && m_currentMission.UnlockedStartingMountCount > 1)
        {
            infoTab.startingMountContainer.SetActive(true);
            UpdateStartingMountUI();
        }
        else
        {
            infoTab.startingMountContainer.SetActive(false);
        }

        infoTab.background.height = infoTab.backgroundHeightBase 
            + infoTab.descriptionLabel.height + (infoTab.m_BuyContainer.gameObject.activeSelf?80:0)
            + (infoTab.startingMountContainer.activeSelf ? infoTab.backgroundHeightStartingMount : 0);

        // With no remembered tab, e.g. after OnClosing cleared it, the info tab is used.
        if (m_currentTab == null)
        {
            m_currentTab = infoTab;
        }

        // Forced so the remembered tab's transition and Selected callback run even though it is
        // already current.
        SelectTab(m_currentTab, true);

        Go.killAllTweensWithTarget(header);
        Go.killAllTweensWithTarget(header.transform);

        header.alpha = 0.0f;
        header.transform.localPosition = new Vector3(headerTransitionInOffset * m_nextTransitionDirection, 0.0f);

        Go.to(header, headerTransitionInDuration, new GoTweenConfig()
            .floatProp("alpha", 1.0f)
            .setEaseType(headerTransitionInEaseType));
        Go.to(header.transform, headerTransitionInDuration, new GoTweenConfig()
            .localPosition(Vector3.zero)
            .setEaseType(headerTransitionInEaseType));
        
        // The arrows hide at the ends of mainMissions: index 0 hides left, index Count-1 hides
        // right.
        int missionIndex = Singleton<MissionManager>.Instance.mainMissions.IndexOf(m_currentMission);
        leftButtonTransition.SetVisible((missionIndex > 0));
        rightButtonTransition.SetVisible((missionIndex < Singleton<MissionManager>.Instance.mainMissions.Count - 1));

        goButton.IsDisabled = !m_currentMission.Unlocked;

        // Clears the drag state so a swipe from before the move does not immediately change
        // mission again.
        touchInteraction.Reset();

        // Recorded here so the next LoadMission releases this mission's bundles and later camera
        // moves use the regular duration.
        m_lastMission = m_currentMission;

        SoundManager.Instance.PlayMusic(music, true);
        m_stateMachine.SetState(State.ShowingMission);
    }

    private void UpdateMapCameraSwipeGestures()
    {
        // Checks the right-hand threshold first. A drag of 650 against 600 shows the next mission;
        // -650 shows the previous one. The ShowingMission guard in OnNavigationButtonClicked keeps
        // a held drag from advancing more than once.
        if (touchInteraction.DragX > missionChangeDragDistance ||
            touchInteraction.DragX.Speed > missionChangeDragSpeed)
        {
            OnNavigationButtonClicked(rightButton);
        }
        else if (touchInteraction.DragX < -missionChangeDragDistance ||
                touchInteraction.DragX.Speed < -missionChangeDragSpeed)
        {
            OnNavigationButtonClicked(leftButton);
        }
    }

    private void UpdateMapCameraOffset()
    {
        // Zoom moves the camera along its local z axis, DragY becomes pitch and DragX becomes yaw,
        // all applied to the camera_offset node.
        Vector3 zoomOffset = new Vector3(0.0f, 0.0f, touchInteraction.zoom);
        Vector3 localRotation = new Vector3(touchInteraction.DragY,
            touchInteraction.DragX);

        Transform cameraOffsetTransform = mapModel.FindNode("camera_offset");

        cameraOffsetTransform.localPosition = zoomOffset;
        cameraOffsetTransform.localEulerAngles = localRotation;
    }

    //-------------------------------------------------------------------------
    // Callbacks
    //-------------------------------------------------------------------------



    private void OnMissionOverlayClicked(GUIButton button)
    {
        // Takes the mission from the overlay whose button was clicked, then runs the same path as
        // the continue button.
        m_nextMission = introMapOverlayList.FindElement<GUIElement_HubMainMissionOverlay>(
            e => e.button == button).Mission;

        OnContinueButtonClicked(button);
    }

    private void OnContinueButtonClicked(GUIButton button)
    {
        GUITransitionUtils.HideAll(introTransitions);

        // Each overlay is hidden individually, since they are list elements and not part of
        // introTransitions.
        for (int i = 0; i < introMapOverlayList.ElementCount; ++i)
        {
            GUIElement_HubMainMissionOverlay overlay = introMapOverlayList.GetElementAt<
                GUIElement_HubMainMissionOverlay>(i);
            overlay.transition.Hide();
        }

        // Stores the intro-shown flag so later openings skip straight to a mission.
        SaveGameManager.SetProperty(ShownIntroKey, 1);

        ShowMission(m_nextMission, 0.0f);
    }

    private void OnGoButtonClicked(GUIButton button)
    {
        // A locked mission instead switches to the info tab, where the unlock options are.
        if (m_currentMission.Unlocked)
        {
            HideCurrentMission(0.0f);
            // PlayingMission has no per-frame work, so the map stays idle while the manager takes
            // over.
            m_stateMachine.SetState(State.PlayingMission);

            Singleton<MissionManager>.Instance.SelectMainMission(m_currentMission);
        }
        else
        {
            SelectTab(infoTab, false);
        }
    }

    private void OnNavigationButtonClicked(GUIButton button)
    {
        // Ignores input during camera moves, loading and the intro, so a held swipe or repeated
        // click cannot chain several missions.
        if (m_stateMachine.State != State.ShowingMission)
        {
            return;
        }

        List<Mission> missions = Singleton<MissionManager>.Instance.mainMissions;

        int currentIndex = missions.IndexOf(m_currentMission);

        if (button == leftButton)
        {
            if (currentIndex > 0)
            {
                ShowMission(missions[currentIndex - 1], -1.0f);
            }
        }
        else if (button == rightButton)
        {
            if (currentIndex < missions.Count - 1)
            {
                ShowMission(missions[currentIndex + 1], 1.0f);
            }


        }
        infoTab.m_mapButton.DisableParticle();
    }

    private void OnBuyButtonClicked(GUIButton button)
    {
      
            // When enough coins are available: records the purchase, spends CurrentCost, and
            // enters the mission. Otherwise it shows a popup whose confirm opens the coin pack in
            // the shop and whose cancel shows the out-of-coins hint.
            if (!button.IsDisabled)
            {
                AnalyticsManager.SendEvent("buy_location",
                    "name", m_currentMission.MissionId);

                SaveGameManager.BuyItem(m_currentMission.CurrentCost,
                    m_currentMission.name, 1);

                HideCurrentMission(0.0f);
                m_stateMachine.SetState(State.PlayingMission);

                Singleton<MissionManager>.Instance.SelectMainMission(m_currentMission);
            }
            else
            {
                GameTools.PopWindows("COIN_NOT_ENOUGH","TIP_BUY_SHOP",GoToCoinsItem,CancelCoinsItem,GUIPiece_Tip.ETipType.buyButton);
            }
        
      
    }
    //Android商店购买地图回调关键点
    private void OnAndroidButButtonClicked(GUIButton button)
    {
        // Both handlers are attached only for this purchase; whichever result arrives detaches
        // both.
        Singleton<StoreManager>.Instance.OnPurchaseProductSucceeded += OnPurchaseSuccess;
        Singleton<StoreManager>.Instance.OnPurchaseProductFailed += OnPurechaseFailed;
        Singleton<StoreManager>.Instance.PurchaseProduct(ItemManager.Instance.FindProduct(m_currentMission.name.Equals("Mission_Main_JurassicLark") ? "product_map_1" : "product_map_2"), false, string.Empty);
    }

    private void OnPurchaseSuccess(string value)
    {
        Yodo1SDKManager.EventWithJson("BUY_MAP",value);
        Singleton<StoreManager>.Instance.OnPurchaseProductSucceeded -= OnPurchaseSuccess;
        Singleton<StoreManager>.Instance.OnPurchaseProductFailed -= OnPurechaseFailed;
        // The mission name matches the current mission, so this enters the newly bought mission.
        UpdateMainMissionState(m_currentMission.name);
    }
    private void OnPurechaseFailed(string value)
    {
        Singleton<StoreManager>.Instance.OnPurchaseProductSucceeded -= OnPurchaseSuccess;
        Singleton<StoreManager>.Instance.OnPurchaseProductFailed -= OnPurechaseFailed;
        // Shows the failure popup with no follow-up action.
        GameTools.PopWindows("GIFT_FAIL", "GIFT_FAIL_DES", null);
    }

    /// <summary>
    /// 购买主线地图成功后调用地图对象
    /// </summary>
    public void UpdateMainMissionState(string missionName)
    {
        // Acts only if the bought map is the mission currently shown; otherwise nothing happens.
        if (missionName.Equals(m_currentMission.name))
        {
            GUIPiece.Get<GUIPiece_MapGift>().Hide();
            HideCurrentMission(0.0f);
            m_stateMachine.SetState(State.PlayingMission);
            Singleton<MissionManager>.Instance.SelectMainMission(m_currentMission);
        }
      
    }

    private void GoToCoinsItem()
    {

        GUIScreen_HubShop.GoToItem("Item_Product_CoinPack3");

    }
    private void CancelCoinsItem()
    {

        GUIPiece.Get<GUIPiece_HubCoinCount>().ShowOutOfCoins();

    }
    private void OnTokenBuyButtonClicked(GUIButton button)
    {
        // The token counterpart of OnBuyButtonClicked: it spends tokenCost, and on the disabled
        // branch it points at the token pack and the out-of-tokens hint.
        if (!button.IsDisabled)
        {
            AnalyticsManager.SendEvent("buy_location",
                "name", m_currentMission.MissionId);

            SaveGameManager.BuyTokenItem(m_currentMission.tokenCost,
                m_currentMission.name, 1);

            HideCurrentMission(0.0f);
            m_stateMachine.SetState(State.PlayingMission);

            Singleton<MissionManager>.Instance.SelectMainMission(m_currentMission);
        }
        else
        {
            GameTools.PopWindows("COIN2_NOT_ENOUGH", "TIP_BUY_SHOP", GoToTokenItem, CancelTokenItem,GUIPiece_Tip.ETipType.buyButton);
        }
    }
    //点击主线地图包
    private void OnAndroidMapGiftBuyButtonClicked(GUIButton button)
    {
        GUIPiece_MapGift mapGift = GUIPiece.Get<GUIPiece_MapGift>();
        // Skipped when no map gift piece is available. Otherwise the piece is set for this mission
        // as a main-mission gift, refreshed, and shown.
        if (mapGift != null)
        {
            //通过物品类型赋值
            mapGift.SetCurrentScreen(m_currentMission.name, GUIPiece_MapGift.MapGiftShowType.MAINMISSION);
            mapGift.UpdateGiftState();
            mapGift.Show();
        }
    }

    private void GoToTokenItem()
    {

        GUIScreen_HubShop.GoToItem("Item_Product_TokenPack3");

    }
    private void CancelTokenItem()
    {

        GUIPiece.Get<GUIPiece_HubCoinCount>().ShowOutOfTokens();

    }



    private void OnStartingMountNextButtonClicked(GUIButton button)
    {
        // Nothing to cycle before a mission is shown.
        if (!m_currentMission)
        {
            return;
        }

        int index = m_currentMission.GetSelectedStartingMountIndex();
        int original = index;

        int maxIterations = 100;
        int iteration = 0;

        List<MissionStartingMount>	startingMounts = m_currentMission.startingMounts;

        // Steps around the list, wrapping and skipping mounts that are not finalised, for up to
        // 100 steps. With 4 mounts, left from index 0 gives (0 - 1 + 4) % 4 = 3. With [A ok, B
        // not, C ok] and A selected, right goes to B, then stops at C.
        if (button == infoTab.startingMountLeftButton)
        {
            do
            {
                index = (index - 1 + startingMounts.Count)%startingMounts.Count;
                iteration ++;
            }
            while (!startingMounts[index].IsFinalised && iteration < maxIterations);
        }
        else if (button == infoTab.startingMountRightButton)
        {
            do
            {
                index = (index +1)%startingMounts.Count;
                iteration++;
            }
            while (!startingMounts[index].IsFinalised && iteration < maxIterations);
        }

        // If the search wraps back to the starting mount, or gives up on an unfinalised one, the
        // selection stays as it is.
        if (index != original && startingMounts[index].IsFinalised)
        {
            m_currentMission.SelectStartingMount(index);
            SoundManager.Instance.PlaySound(startingMounts[index].selectSound,
                SoundGroup.UI);

            UpdateStartingMountUI();
        }
    }

    private void UpdateStartingMountUI()
    {
        // Fills the picker from the mount the mission currently selects.
        MissionStartingMount	mount = m_currentMission.GetCurrentStartingMountConfig();
        GUIUtils.SetTerm(infoTab.startingMountTitle, mount.selectTitle);
        infoTab.startingMountSignModel.model = mount.signModel;
        infoTab.startingMountSignModel.transform.localPosition = new Vector3(0.0f,
            infoTab.startingMountSignBaseOffset + mount.signMapOffset, 0.0f);

        // Swaps the sign bundles inside one reference scope keyed by the screen name, releasing
        // the old set and adding the new one.
        BundleManager.Instance.BeginReferenceScope(name);
        if (m_startingMountSignBundles != null)
        {
            BundleManager.Instance.RemoveReference(m_startingMountSignBundles, name, false);
        }

        m_startingMountSignBundles = mount.signBundles;
        BundleManager.Instance.AddReference(m_startingMountSignBundles, name, false);
        BundleManager.Instance.EndReferenceScope(name);

        // Hidden until ShowingMission sees the new bundles loaded and the show delay passed, then
        // it pops in with a punch scale.
        infoTab.startingMountSignModel.gameObject.SetActive(false);
    }
    private void OnInfoTabDeselected()
    {
        // ShowingMission shows the sign again once the info tab is current and the sign is
        // inactive.
        infoTab.startingMountSignModel.gameObject.SetActive(false);
    }

    //-------------------------------------------------------------------------
    // Leaderboards
    //-------------------------------------------------------------------------
    private void OnLeaderboardsTabSelected()
    {
        // Builds the leaderboard only the first time the tab is opened for the current mission,
        // using the leaderboard's own current scope.
        if (!m_isLeaderboardSetUp)
        {
            GUILeaderboard leaderboard = leaderboardsTab.leaderboardRef.GetInstance<
                GUILeaderboard>();
            leaderboard.Setup(Singleton<LeaderboardManager>.Instance.GetLeaderboardGroup(
                m_currentMission.MissionId), leaderboard.LeaderboardScope, null);

            m_isLeaderboardSetUp = true;
        }
    }

    //-------------------------------------------------------------------------
    // Tabs
    //-------------------------------------------------------------------------
    private void OnTabButtonClicked(GUIButton button)
    {
        // Reads the clicked button's selected flag: selected picks that tab, unselected leaves no
        // tab open.
        Tab tab = m_tabs.Find(t => t.button == button);

        if (button.IsSelected)
        {
            SelectTab(tab);
        }
        else
        {
            SelectTab(null);
        }
    }

    private void SelectTab(Tab tab, bool force = false)
    {
        // Reselecting the current tab is ignored unless forced. A forced call skips the deselect
        // step but shows the tab and runs Selected again.
        if (tab != m_currentTab || force == true)
        {
            if (m_currentTab != null && m_currentTab != tab)
            {
                m_currentTab.transition.Hide();
                m_currentTab.button.IsSelected = false;

                if (m_currentTab.Deselected != null)
                {
                    m_currentTab.Deselected();
                }
            }

            // A null tab closes the current one and leaves none open.
            m_currentTab = tab;
            
            if (m_currentTab != null)
            {
                m_currentTab.transition.Show();
                m_currentTab.button.IsSelected = true;

                if (m_currentTab.Selected != null)
                {
                    m_currentTab.Selected();
                }
            }
        }
    }

    /// <summary>
    /// Awake calls this once per tab; the handler is added with +=, so a second call for the same
    /// tab would subscribe twice.
    /// </summary>
    private void AddTab(Tab tab, System.Action onSelected, System.Action onDeselected)
    {
        m_tabs.Add(tab);

        tab.Selected = onSelected;
        tab.Deselected = onDeselected;
        tab.button.Clicked += OnTabButtonClicked;
    }

    //-------------------------------------------------------------------------
    // States
    //-------------------------------------------------------------------------
    private void ShowIntro()
    {
        GUITransitionUtils.ShowAll(introTransitions);

        CommentManager.Instance.ShowMessages(introComments, loop: true);

        // The overlays are placed with the camera on the camera_offset node.
        Transform cameraOffsetTransform = mapModel.FindNode("camera_offset");
        Camera camera = cameraOffsetTransform.GetComponent<Camera>();

        // Cleared first so reopening the intro does not stack overlays.
        introMapOverlayList.ClearElements();

        foreach (Mission mission in Singleton<MissionManager>.Instance.mainMissions)
        {
            GUIElement_HubMainMissionOverlay overlay = introMapOverlayList.
                AddElement<GUIElement_HubMainMissionOverlay>();
            overlay.Setup(mission, mapModel.FindNode("location_" + mission.mapCameraNode), camera);
            // Assigned rather than added, so the overlay button has exactly this handler.
            overlay.button.Clicked = OnMissionOverlayClicked;
        }

        m_stateMachine.SetState(State.ShowingIntro);
    }

    private void OnStateUpdated(State state, float stateRealTime, float stateGameTime)
    {
        switch (state)
        {
            case State.LoadingMap:

                // Waits for the fourth update after opening (counter 1, 2, 3, then 4 > 3) before
                // revealing the map; the state changes at once after that, so this runs once.
                if (++m_hackWaitSomeFrames > 3)
                {
                    GUIPiece.Get<GUIPiece_HubScreenBackground>().HideCurrentScreenOverlay(
                        screenOverlayHideDuration);

                    Transform mapCamera = mapModel.FindNode("camera");
                    Transform newTransform = mapModel.FindNode("camera_none");

                    Go.killAllTweensWithTarget(mapCamera);

                    // Snaps the camera to the neutral node so the following flight always starts
                    // from the same place.
                    mapCamera.position = newTransform.position;
                    mapCamera.rotation = newTransform.rotation;

                    RenderSettings.fog = true;
                    RenderSettings.fogMode = FogMode.Linear;
                    RenderSettings.fogColor = fogColour;
                    RenderSettings.fogStartDistance = fogStartDistance;
                    RenderSettings.fogEndDistance = fogEndDistance;
                    RenderSettings.ambientLight = ambientColour;
                    RenderSettings.ambientIntensity = ambientAmount;

                    // A missing or zero intro flag flies to the intro view; otherwise it goes
                    // straight to the chosen mission.
                    if (SaveGameManager.GetProperty(ShownIntroKey) == 0)
                    {
                        TransitionCamera("camera_intro");
                        m_stateMachine.SetState(State.TransitioningToIntro);
                    }
                    else
                    {
                        ShowMission(m_nextMission, 0.0f);
                    }
                }

                break;
            case State.TransitioningToIntro:
                if (stateRealTime >= m_currentCameraTransitionDuration)
                {
                    ShowIntro();
                }
                break;
            case State.ShowingIntro:
                UpdateMapCameraOffset();
                break;
            case State.TransitioningCamera:
                // Uses the same shortened time as the offset tween started in TransitionCamera, so
                // loading begins as the camera settles.
                if (stateRealTime >= m_currentCameraTransitionDuration + headerCameraTransitionInDelay)
                {
                    LoadMission();
                }

                break;
            case State.LoadingMission:
                // FinishShowMission waits for the preview bundles, so the header and tabs never
                // show a mission whose bundles are not ready.
                if (BundleManager.Instance.IsLoaded(m_currentMission.previewBundles))
                {
                    FinishShowMission();
                }

                break;
            case State.ShowingMission:
                // Every condition must hold: the info tab is open, sign bundles exist and are
                // loaded, the delay since entering ShowingMission has passed, and the sign is not
                // already visible. The activeSelf check keeps the punch from replaying each frame.
                if (m_currentTab == infoTab && m_startingMountSignBundles != null && 
                    stateRealTime >= infoTab.startingMountShowDelay && 
                    !infoTab.startingMountSignModel.gameObject.activeSelf &&
                    BundleManager.Instance.IsLoaded(m_startingMountSignBundles))
                {
                    infoTab.startingMountSignModel.gameObject.SetActive(true);
                    infoTab.startingMountSignModel.transform.localScale = Vector3.one;

                    Go.killAllTweensWithTarget(infoTab.startingMountSignModel.transform);
                    Go.to(infoTab.startingMountSignModel.transform, infoTab.startingMountAnimPunchDuration,
                        new GoTweenConfig().scale(infoTab.startingMountAnimPunchScale)
                            .setEaseType(GoEaseType.Punch));
                }

                UpdateMapCameraOffset();
                UpdateMapCameraSwipeGestures();
                break;
        }
    }

    //-------------------------------------------------------------------------
    // Base overrides
    //-------------------------------------------------------------------------
    public override void OnOpening()
    {
        base.OnOpening();


        GUIPiece.Get<GUIPiece_HubScreenTitle>().titleLabel.text = string.Empty;
        infoTab.m_mapButton.Init(GiftShopButton.GiftType.MAPGIFT);
        GUIPiece.Get<GUIPiece_HubCoinCount>().Show();

        header.alpha = 0.0f;

        // Resumes from the mission last shown or selected, otherwise the manager's current main
        // mission. The fields are then cleared so HideCurrentMission does nothing and the first
        // camera move uses the initial timing.
        m_nextMission = m_lastMission ?? Singleton<MissionManager>.Instance.CurrentMainMission;
        // OnClosed has already released m_lastMission's preview bundles, so clearing it stops
        // LoadMission from releasing them a second time.
        m_lastMission = null;
        m_currentMission = null;

        m_hackWaitSomeFrames = 0;

        m_stateMachine.SetState(State.LoadingMap);
    }

    public override void OnClosing()
    {
        base.OnClosing();

        m_stateMachine.SetState(State.Closing);

        // Snaps the tab shut and forgets it, so the next opening starts on the info tab.
        if (m_currentTab != null)
        {
            m_currentTab.button.IsSelected = false;
            m_currentTab.transition.SnapHide();
            m_currentTab = null;
        }

        Go.killAllTweensWithTarget(infoTab.startingMountSignModel.transform);

        Transform mapCamera = mapModel.FindNode("camera");
        Transform newTransform = mapModel.FindNode("camera_none");

        Go.killAllTweensWithTarget(mapCamera);
        // Flies the map camera back to its neutral node while the overlay returns.
        Go.to(mapCamera, cameraExitTransitionDuration, new GoTweenConfig()
            .position(newTransform.position)
            .rotation(newTransform.rotation)
            .setEaseType(cameraExitTransitionEaseType));

        GUIPiece.Get<GUIPiece_HubScreenTitle>().Hide();
        GUIPiece.Get<GUIPiece_HubScreenBackground>().ShowCurrentScreenOverlay(
            screenOverlayShowDuration);
        GUIPiece.Get<GUIPiece_HubCoinCount>().Hide();

        // Persists the session's changes, such as the intro flag and mount selection.
        SaveGameManager.Save();

        infoTab.m_mapButton.ResetRenderQueue();
    }

    public override void OnClosed()
    {
        base.OnClosed();

        // Releases the sign bundles and the last preview bundles in one scope. m_lastMission is
        // kept so the next OnOpening can resume from it.
        BundleManager.Instance.BeginReferenceScope(name);
        if (m_startingMountSignBundles != null)
        {
            BundleManager.Instance.RemoveReference(m_startingMountSignBundles, name, false);
            m_startingMountSignBundles = null;
        }

        if (m_lastMission)
        {
            BundleManager.Instance.RemoveReference(m_lastMission.previewBundles, this, false);
        }
        BundleManager.Instance.EndReferenceScope(name);
    }

    public override bool OnBack()
    {
        return GUIScreenManager.PopScreen();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        // Runs the state step before writing the render settings.
        m_stateMachine.UpdateState();

        // While LoadingMap waits, fog and ambient are left untouched; afterwards they are written
        // again every frame the screen updates.
        if (m_stateMachine.State != State.LoadingMap)
        {
            RenderSettings.fog = true;
            RenderSettings.fogMode = FogMode.Linear;
            RenderSettings.fogColor = fogColour;
            RenderSettings.fogStartDistance = fogStartDistance;
            RenderSettings.fogEndDistance = fogEndDistance;
            RenderSettings.ambientLight = ambientColour;
            RenderSettings.ambientIntensity = ambientAmount;
        }
    }

    //-------------------------------------------------------------------------
    // MonoBehaviour overrides
    //-------------------------------------------------------------------------
    protected override void Awake()
    {
        base.Awake();

        // Two tabs are registered: the info tab hides its sign on deselect, and the leaderboard
        // tab builds on first select.
        m_tabs = new List<Tab>(3);
        AddTab(infoTab, null, OnInfoTabDeselected);
        AddTab(leaderboardsTab, OnLeaderboardsTabSelected, null);

        continueButton.Clicked += OnContinueButtonClicked;
        goButton.Clicked += OnGoButtonClicked;
        leftButton.Clicked += OnNavigationButtonClicked;
        rightButton.Clicked += OnNavigationButtonClicked;
        infoTab.startingMountLeftButton.Clicked += OnStartingMountNextButtonClicked;
        infoTab.startingMountRightButton.Clicked += OnStartingMountNextButtonClicked;

        // The map gift button is loaded from Resources, parented under m_mapPos, and offset by
        // Vector3.one locally.
        infoTab.m_mapButton= GameObject.Instantiate(Resources.Load<GiftShopButton>("Yodo1Extend/MapGiftButton"));
        infoTab.m_mapButton.transform.parent = infoTab.m_mapPos.transform;
        infoTab.m_mapButton.transform.localPosition = Vector3.one;
        infoTab.m_BuyButton.Clicked += OnAndroidButButtonClicked;//Android
        infoTab.m_mapButton.m_button.Clicked += OnAndroidMapGiftBuyButtonClicked;

        // State work only runs through this handler, which UpdateState in OnUpdate triggers.
        m_stateMachine.StateUpdated += OnStateUpdated;
    }}
