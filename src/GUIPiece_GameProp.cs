/*
 * Shows, during a running mission, a row of the mission's starting boosters that the player can
 * tap to use. A tap either uses an owned booster (consuming it, instantiating it and selecting it
 * on the Mission) or, when none are owned, pauses the game and opens GUIPiece_BuyProp with
 * CallRefresh as its callback. TargertUsed maps booster names to a used flag: list rebuilds call
 * InstanteUseProp and then Refresh, and Refresh removes the element of any booster flagged true,
 * hiding the piece when no elements remain. A small state machine, updated every frame, shows or
 * hides the row depending on mission state and which other screens are open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUIPiece_GameProp : GUIPiece
{
    #region Public

    public GUIElementList boosterList;
    public GUITransition transition;

    #endregion

    #region Private

    Vector3 ShowPos = Vector3.zero;
    Vector3 ShowUpPos = new Vector3(0, -0, 0);

    /// <summary>
    /// Duration in seconds of each icon's ping-pong rotation; 0 or less makes AddRotation snap to
    /// the end pose.
    /// </summary>
    float duration = 0.08f;

    /// <summary>
    /// Set when a booster is used; it blocks further taps until OnStateUpdated finds no
    /// Item_Booster.Instance.
    /// </summary>
    bool m_hasSelectedBooster;
    float m_autoHideTime;

    float autoHideDelay = 2.0f;

    /// <summary>
    /// Booster name to used flag. Refresh adds false entries; a true entry makes Refresh remove
    /// that booster's element and then drop the key.
    /// </summary>
    private Dictionary<string, bool> TargertUsed = new Dictionary<string, bool>();

    enum State
    {
        Hidden,
        Showing,
        ShowingGameOver,
        ShowingCycle,
        ShowingChallengeList,
        ShowingBooster,
    }

    /// <summary>
    /// Only Hidden and Showing have cases in OnStateUpdated.
    /// </summary>
    SimpleStateMachine<State> m_stateMachine = new SimpleStateMachine<State>();

    #endregion

    bool AutoGameStarted
    {
        get
        {
            return Mission.Instance.StartAutomatically;
        }
    }

    /// <summary>
    /// True while the pause or death screen is open; the row is not shown then.
    /// </summary>
    private bool ShouldCycle
    {
        get
        {
            return GUIScreen.Get<GUIScreen_GamePause>().IsOpen || GUIScreen.Get<GUIScreen_GameDead>().IsOpen;
        }
    }

    public override bool OnBack()
    {
        Hide();
        return true;
    }

    #region Public

    /// <summary>
    /// After Clear, only this booster is flagged used, so the rebuild keeps every other starting
    /// booster (except the coin magnet, which InstanteUseProp never adds) and Refresh removes this
    /// one's element.
    /// </summary>
    public void UseTarget(Item_Booster booster)
    {

        TargertUsed.Clear();
        if (TargertUsed.ContainsKey(booster.name))
        {
            TargertUsed[booster.name] = true;
        }
        else
        {
            TargertUsed.Add(booster.name, true);
        }

        boosterList.ClearElements();
        InstanteUseProp();
        Refresh();
    }

    /// <summary>
    /// Clears every used flag and rebuilds, so all starting boosters except the coin magnet get an
    /// element again.
    /// </summary>
    public void ReSetTargetUesd() {
        TargertUsed.Clear();
        boosterList.ClearElements();
        InstanteUseProp();
        Refresh();
    }

    #endregion

    #region GUIScreen implementation

    protected override void Awake()
    {
        base.Awake();

        // Hooked in Awake so the handler is in place before Start sets the initial Hidden state.
        m_stateMachine.StateUpdated = OnStateUpdated;
    }

    protected override void Start()
    {
        base.Start();

        m_stateMachine.SetState(State.Hidden);
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        m_stateMachine.UpdateState();
    }

    protected override void OnShowing()
    {
        base.OnShowing();
        m_autoHideTime = autoHideDelay;
    }
    #endregion
    #region Private

    /// <summary>
    /// Elements are matched to boosters by iconName, so two boosters with the same icon share one
    /// element.
    /// </summary>
    public void Refresh()
    {
        List<Item_Booster> boosterList = Mission.Instance.startingBoosters;

        if (boosterList != null)
        {
            foreach (var item in boosterList)
            {
                GUIElement_GameBooster element = this.boosterList.FindElement<GUIElement_GameBooster>(m => m.BoosterItem.iconName == item.iconName);

                if (element != null)
                {
                    element.BoosterItem = item;
                }
                // A booster seen for the first time gets a false entry and keeps its element; one
                // marked true by UseProp or UseTarget loses its element and its key, so a later
                // Refresh adds it back as false without an element until the list is rebuilt.
                if (!TargertUsed.ContainsKey(item.name))
                {
                    TargertUsed.Add(item.name, false);
                }
                else
                {
                    if (TargertUsed[item.name])
                    {
                        this.boosterList.RemoveElement<GUIElement_GameBooster>(m => m.BoosterItem.iconName == item.iconName);
                        TargertUsed.Remove(item.name);
                    }
                }
            }
        }
        // An empty list clears all flags and hides the piece.
        if (this.boosterList.ElementCount > 0)
        {
            this.boosterList.UpdateElementPositions();
        }
        else
        {
            TargertUsed.Clear();
            Hide();
        }
    }

    void InstanteUseProp()
    {
        List<Item_Booster> boosterList = Mission.Instance.startingBoosters;

        if (boosterList != null)
        {
            foreach (var item in boosterList)
            {
                // Boosters named Item_Booster_CoinMagnet, in any case, get no element.
                if (item.name.Equals("Item_Booster_CoinMagnet", System.StringComparison.CurrentCultureIgnoreCase))
                {
                    continue;
                }
                GUIElement_GameBooster element = this.boosterList.AddElement<GUIElement_GameBooster>();
                element.transform.localScale = new Vector3(0.7f, 0.7f);
                element.BoosterItem = item;
                // Callers clear the list before calling this, so each new element gets one Clicked
                // subscription.
                element.button.Clicked += ClickBooster;

                AddRotation(element.iconSprite.gameObject);

            }
        }
    }

    public void ResumeGame()
    {
        TimeScaleManager.SetTimeScale("game_pause", 1.0f);
    }

    void ClickBooster(GUIButton button)
    {
        if (button == null)
        {
            return;
        }

        GUIElement_GameBooster booster = boosterList.FindElement<GUIElement_GameBooster>(e => e.button == button);

        if (booster == null)
        {
            return;
        }

        // Only one booster can be used until OnStateUpdated clears m_hasSelectedBooster.
        if (m_hasSelectedBooster)
        {
            return;
        }

        // UseProp flags this booster in TargertUsed when it has an entry, so the Refresh right
        // after removes its element.
        if (booster.BoosterItem.CurrentCount > 0)
        {
            UseBooster(booster.BoosterItem);
            Refresh();
        }
        else
        {
            GUIPiece_BuyProp pece = GUIPiece.Get<GUIPiece_BuyProp>();
            if (pece != null)
            {
                // Show runs before Init, and CallRefreshBack is assigned after it;
                // BuyProp.ReSetGameStart later reverses the depth, coin display and time-scale
                // changes made here.
                pece.Show();
                pece.Init(booster.BoosterItem);
                pece.CallRefreshBack = CallRefresh;
                GUIPiece_GameCoinCount pieceCoinCount = GUIPiece.Get<GUIPiece_GameCoinCount>();

                if (pieceCoinCount != null)
                {
                    // The displayed total includes pending mission coins, matching the
                    // affordability check in OnBuyClick; adding 100 to the panel depth draws it
                    // over panels of lower depth.
                    pieceCoinCount.ShowCoin(SaveGameManager.Coins + Mission.Instance.PendingCoinCount);
                    pieceCoinCount.GetComponent<UIPanel>().depth = pieceCoinCount.depth + 100;

                    pieceCoinCount.ShowCoins = true;
                }
                TimeScaleManager.SetTimeScale("game_pause", 0.0f);
                GUIPiece.Get<GUIPiece_GameChallengeList>().Hide();
                GUIPiece.Get<GUIPiece_GamePauseToggle>().Hide();
                GUIPiece.Get<GUIPiece_GameScore>().Hide();
                // The score piece is hidden now and shown again at the end of the frame.
                StartCoroutine(WaitReShow());
            }
        }
    }

    IEnumerator WaitReShow()
    {
        yield return new WaitForEndOfFrame();
        GUIPiece.Get<GUIPiece_GameScore>().Show();
    }
    /// <summary>
    /// BuyProp's purchase callback: shows saved plus pending coins again and re-runs Refresh on the
    /// existing elements.
    /// </summary>
    void CallRefresh(Item_Booster booster)
    {
        GUIPiece.Get<GUIPiece_GameCoinCount>().ShowCoin(SaveGameManager.Coins + Mission.Instance.PendingCoinCount);
        Refresh();
    }
    /// <summary>
    /// Marks a selection, reports the use, consumes and instantiates the booster through UseProp,
    /// selects it on the mission and shows the active-booster piece.
    /// </summary>
    void UseBooster(Item_Booster booster)
    {

        m_hasSelectedBooster = true;
        Yodo1SDKManager.EventWithJson("USE_ITEM_PLAYING", booster.displayName);
        UseProp(booster);

        Mission.Instance.SelectStartingBooster(booster);

        GUIPiece.Get<GUIPiece_GameBooster>().Show();
    }

    void OnStateUpdated(State state, float stateRealTime, float stateGameTime)
    {

        GUIPiece_GameChallengeList pieceChallengeList = GUIPiece.Get<GUIPiece_GameChallengeList>();

        switch (state)
        {
            // Hidden hides the transition on each update and moves to Showing once the mission is
            // running or stopped.
            case State.Hidden:
                transition.Hide();
                if (Mission.Instance.IsRunningOrStopped)
                {
                    m_stateMachine.SetState(State.Showing);
                }
                break;
            case State.Showing:
                // The row is hidden outright when the mission has ended or the game over screen is
                // open; it is shown only while none of the listed pieces and screens is showing,
                // otherwise the machine falls back to Hidden and checks again from there.
                if (!Mission.Instance.IsRunningOrStopped || GUIScreen.Get<GUIScreen_GameOver>().IsOpen) {
                    Hide();
                } else if (!pieceChallengeList.IsShowingList && !ShouldCycle && !GUIPiece.Get<GUIPiece_GameBooster>().IsShowing
                    && !GUIScreen.Get<GUIScreen_GameRestart>().IsOpen && !GUIScreen.Get<GUIScreen_Rank>().IsOpen && !GUIScreen.Get<GUIScreen_GamePhoto>().IsOpen && !GUIScreen.Get<GUIScreen_GameLoad>().IsOpen
                    && !GUIPiece.Get<GUIPiece_GameNetPoints>().IsShowing) {

                    transition.showPos = ShowPos;

                    // ShowUpPos is used unless the challenge list is showing progress and the coin
                    // count blocks auto show.
                    if (!pieceChallengeList.IsShowingProgress || !GUIPiece.Get<GUIPiece_GameCoinCount>().BlockAutoShow) {
                        transition.showPos = ShowUpPos;
                    }
                    // Icons rotate only while the threat notification is visible.
                    Shake(GUIPiece.Get<GUIPiece_GameNotification>().threatVisibleTransition.IsShowing);
                    transition.Show();
                } else {
                    m_stateMachine.SetState(State.Hidden, false);
                }

                break;
        }

        // Runs after every state: once no active booster instance exists, tapping is allowed
        // again.
        if (!Item_Booster.Instance)
        {
            m_hasSelectedBooster = false;
        }
    }

    void UseProp(Item_Booster booster)
    {
        // Object.Instantiate clones the booster object, then one unit is consumed from the save
        // and the static Used event, if subscribed, is raised.
        Instantiate(booster);
        SaveGameManager.ConsumeItem(booster.name);
        if (Item_Booster.Used != null)
        {
            Item_Booster.Used(booster);
        }
        if (TargertUsed.ContainsKey(booster.name))
        {
            TargertUsed[booster.name] = true;
        }
    }
    void AddRotation(GameObject go)
    {

        // Starts a ping-pong rotation between 15 and 1 degrees around z over duration seconds.
        TweenRotation tween = UITweener.Begin<TweenRotation>(go, duration);
        tween.from = new Vector3(0, 0, 15);
        tween.to = new Vector3(0, 0, 1);
        tween.style = UITweener.Style.PingPong;

        if (duration <= 0f)
        {
            tween.Sample(1f, true);
            tween.enabled = false;
        }
    }

    /// <summary>
    /// Turns every icon's rotation tween on or off; each icon got its tween from AddRotation.
    /// </summary>
    public void Shake(bool act)
    {
        if (boosterList.ElementCount > 0)
        {
            boosterList.ForEachElement<GUIElement_GameBooster>(delegate (GUIElement_GameBooster e)
                {
                    e.iconSprite.GetComponent<TweenRotation>().enabled = act;
                }
            );
        }
    }
    #endregion
}
