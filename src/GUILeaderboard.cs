/*
 * Shows one leaderboard group in local, friends or global scope. Setup rebinds the group's three
 * load events and selects a scope. SetScope resets the view to a loading state and asks the group
 * to load; the load event for the scope still selected then passes the result to UpdateEntries.
 * UpdateEntries shows an error or empty message, or rebuilds the entry list, marks the player's
 * own entries, scrolls to one of them and fades the list in. Event handlers are attached while the
 * component is enabled and removed while it is disabled or when the group changes.
 */
using UnityEngine;

public class GUILeaderboard : MonoBehaviour
{
    [Header("Content")]
    public GUIElementList entryList;
    public GameObject noEntriesObject;
    public GUITransition loadingTransition;
    public GameObject errorObject;
    public GameObject notLinkedObject;
    public GUIButton friendsSignInButton;
    public UILabel errorLabel;
    public UIScrollView scrollPanel;
    public GUIAutoScroll autoScroll;
    public Collider scrollColider;
    /// <summary>
    /// Term key for the error text; the translated error message is passed to it as an argument.
    /// </summary>
    public string errorLabelText = "ERROR_CODE";
    public float scrollPanelFadeInDuration = 0.5f;
    public GoEaseType scrollPanelFadeEaseType = GoEaseType.Linear;

    [Header("Scope")]
    public GUIButton localScopeButton;
    public GUIButton friendsScopeButton;
    public GUIButton globalScopeButton;

    [Header("My Score")]
    public GameObject myScoreRoot;
    public Vector3 myScoreRootOffset = new Vector2(0, 58);
    public UILabel myScoreLabel;
    public UILabel myRankLabel;
    public UISprite myIconSprite;
    public UILabel myNameLabel;

    private LeaderboardGroup m_leaderboardGroup;
    private LeaderboardScope m_leaderboardScope;
    /// <summary>
    /// Score just posted, used in local scope to find and highlight the matching entries.
    /// </summary>
    private ILeaderboardEntry m_recentEntry;

    public LeaderboardGroup LeaderboardGroup
    {
        get { return m_leaderboardGroup; }
    }

    public LeaderboardScope LeaderboardScope
    {
        get { return m_leaderboardScope; }
    }

    public void Setup(LeaderboardGroup leaderboardGroup, LeaderboardScope scope, ILeaderboardEntry recentEntry)
    {
        // Detaches from the previous group first, so that group's later load events stop reaching
        // this view.
        UnhookEvents();
        
        m_leaderboardGroup = leaderboardGroup;
        m_recentEntry = recentEntry;
        
        HookEvents();

        SetScope(scope);
    }
    
    private void SetScope(LeaderboardScope scope)
    {
        m_leaderboardScope = scope;

        // Only the button for the chosen scope shows as selected.
        localScopeButton.IsSelected = scope == LeaderboardScope.Local;
        friendsScopeButton.IsSelected = scope == LeaderboardScope.Friends;
        globalScopeButton.IsSelected = scope == LeaderboardScope.Global;
        
        // Make sure the panel is transparent
        scrollPanel.panel.alpha = 0;
        // Stops a fade-in still running from a previous load, which would otherwise raise the
        // alpha again while loading.
        Go.killAllTweensWithTarget(scrollPanel.panel);
        
        errorObject.SetActive(false);
        noEntriesObject.SetActive(false);
        notLinkedObject.SetActive(false);
        myScoreRoot.SetActive(false);
        loadingTransition.Show();

        // The result arrives later through one of the Loaded handlers below.
        m_leaderboardGroup.LoadLeaderboard(m_leaderboardScope);
    }

    private void UpdateEntries(ILeaderboard leaderboard, OnlineClient.Result loadResult)
    {
        loadingTransition.SnapHide();
        // Scrolling stays off while the list is rebuilt, and is turned back on only in the branch
        // that adds entries.
        scrollColider.enabled = false;
        scrollPanel.ResetPosition();
        entryList.ClearElements();

        // Any result other than OK shows the error panel with the translated message and leaves
        // the list empty.
        if (loadResult != OnlineClient.Result.OK)
        {
            errorObject.SetActive(true);
            string errorMessage = GUIUtils.GetTermTranslation(OnlineClient.GetDisplayErrorMessage(loadResult));
            GUIUtils.SetTerm(errorLabel, errorLabelText, errorMessage);
            loadingTransition.SnapHide();
            noEntriesObject.SetActive(false);
        }
        else if (leaderboard.EntryCount == 0)
        {
            // A board that loaded but has no entries shows the no-entries message.
            noEntriesObject.SetActive(true);
        }
        else
        {
            loadingTransition.SnapHide();
            
            string playerId = OnlineManager.Instance.LastPlayerId;
            // Index of the entry to scroll to, or -1 when none belongs to the player.
            int itemIndex = -1;
            // Ranks count only listed entries, so skipping zero scores leaves no gaps in the
            // numbering.
            int rankCounter = 1;
            
            for (int i = 0; i < leaderboard.EntryCount; i++)
            {
                ILeaderboardEntry entry = leaderboard.GetEntry(i);
                
                // Entries with a score of zero are left out of the list.
                if (entry.Score == 0)
                {
                    continue;
                }
                
                GUIElement_CommonLeaderboardEntry element = entryList.AddElement<GUIElement_CommonLeaderboardEntry>();
                
                bool isPersonalBest = false;
                string name = entry.PlayerName;
                
                // In friends and global scope, the player's entry is found by player id. It is
                // shown with the current online name, or with the local save name when that is
                // empty.
                if (m_leaderboardScope != LeaderboardScope.Local)
                {
                    if (entry.PlayerId == playerId)
                    {
                        name = OnlineManager.Instance.PlayerName;

                        if (string.IsNullOrEmpty(name))
                        {
                            name = SaveGameManager.LocalPlayerName;
                        }

                        isPersonalBest = true;
                        itemIndex = i;
                    }
                }
                else if (m_recentEntry != null)
                {
                    // In local scope with a recent run, every entry whose score and name match
                    // that personal run is highlighted; the last match is the one scrolled to.
                    if (m_recentEntry.Category == LeaderboardEntryCategory.Personal &&
                        entry.Score == m_recentEntry.Score &&
                        entry.PlayerName == m_recentEntry.PlayerName)
                    {
                        isPersonalBest = true;
                        itemIndex = i;
                    }
                }
                else if (itemIndex == -1 && entry.Category == LeaderboardEntryCategory.Personal)
                {
                    // In local scope without a recent run, only the first personal entry is
                    // highlighted.
                    isPersonalBest = true;
                    itemIndex = i;
                }

                if (string.IsNullOrEmpty(name))
                {
                    // Nameless entries take the display name of the costume whose icon matches the
                    // entry's icon. If there is no icon or no match, they use the set's default
                    // costume.
                    ItemSet itemSet = ItemManager.Instance.GetItemSet("costume", "IOS");
                    Item defaultItem = itemSet.DefaultItem;

                    if (!string.IsNullOrEmpty(entry.IconName))
                    {
                        Item iconItem = ListUtils.Find(itemSet.items, delegate(Item a) { return a.iconName == entry.IconName; });

                        if (iconItem != null)
                        {
                            defaultItem = iconItem;
                        }
                    }

                    name = GUIUtils.GetTermTranslation(defaultItem.displayName);
                }
                
                // rankCounter is post-incremented, so the first listed entry gets rank 1.
                element.Setup(rankCounter++, entry, leaderboard.Units, name, isPersonalBest);
            }
            
            entryList.UpdateElementPositions();
            scrollColider.enabled = true;
            scrollPanel.ResetPosition();
            autoScroll.ResetDelay();
            
            if (itemIndex >= 0)
            {
                // Scrolls to the highlighted row; for example, with itemIndex 3 the list moves by
                // -2.5 element offsets.
                Vector3 scrollOffset = -entryList.elementOffset * itemIndex + entryList.elementOffset / 2;
                scrollPanel.MoveRelative(scrollOffset);
            }

            // Immediately pulls the scroll back inside its limits if that move went past the end
            // of the list.
            scrollPanel.RestrictWithinBounds(true);
            
            // Fades the list in from transparent once it has been positioned.
            scrollPanel.panel.alpha = 0;
            Go.to(scrollPanel.panel, scrollPanelFadeInDuration, new GoTweenConfig()
                .floatProp("alpha", 1)
                .setEaseType(scrollPanelFadeEaseType)
            );
        }
    }

    /// <summary>
    /// Opens the online tab of the settings screen, where the player can sign in for friends
    /// results.
    /// </summary>
    protected void OnSettingsButtonClicked(GUIButton button)
    {
        GUIScreen_HubSettings settings = GUIScreen.Get<GUIScreen_HubSettings>();
        settings.SetCurrentTab(settings.onlineSettingsTab);
        GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(settings, "settings", false);
    }

    private void OnLocalLeaderboardLoaded(ILeaderboard localLeaderboard)
    {
        // Results for a scope that is no longer selected are ignored, so a slow load cannot
        // replace the current tab's list.
        if (m_leaderboardScope == LeaderboardScope.Local)
        {
            // Local results carry no failure status and are treated as OK.
            UpdateEntries(localLeaderboard, OnlineClient.Result.OK);
        }
    }

    private void OnFriendsLeaderboardLoaded(OnlineLeaderboard onlineLeaderboard, ILeaderboardEntry personalBest, OnlineClient.Result result)
    {
        if (m_leaderboardScope == LeaderboardScope.Friends)
        {
            UpdateEntries(onlineLeaderboard, result);
        }
    }

    private void OnGlobalLeaderboardLoaded(OnlineLeaderboard onlineLeaderboard, ILeaderboardEntry personalBest, int predictedRank, OnlineClient.Result result)
    {
        if (m_leaderboardScope == LeaderboardScope.Global)
        {
            UpdateEntries(onlineLeaderboard, result);
        }
    }

    private void OnScopeButtonClicked(GUIButton button)
    {
        if (button == localScopeButton)
        {
            // Clicking the scope already selected does nothing, so no reload is started.
            if (m_leaderboardScope != LeaderboardScope.Local)
            {
                SetScope(LeaderboardScope.Local);
            }
        }
        else if (button == friendsScopeButton)
        {
            if (m_leaderboardScope != LeaderboardScope.Friends)
            {
                SetScope(LeaderboardScope.Friends);
            }
        }
        else if (button == globalScopeButton)
        {
            if (m_leaderboardScope != LeaderboardScope.Global)
            {
                SetScope(LeaderboardScope.Global);
            }
        }
    }

    private void HookEvents()
    {
        if (m_leaderboardGroup != null)
        {
            m_leaderboardGroup.LocalLeaderboardLoaded += OnLocalLeaderboardLoaded;
            m_leaderboardGroup.FriendsLeaderboardLoaded += OnFriendsLeaderboardLoaded;
            m_leaderboardGroup.GlobalLeaderboardLoaded += OnGlobalLeaderboardLoaded;
        }
    }

    private void UnhookEvents()
    {
        if (m_leaderboardGroup != null)
        {
            m_leaderboardGroup.LocalLeaderboardLoaded -= OnLocalLeaderboardLoaded;
            m_leaderboardGroup.FriendsLeaderboardLoaded -= OnFriendsLeaderboardLoaded;
            m_leaderboardGroup.GlobalLeaderboardLoaded -= OnGlobalLeaderboardLoaded;
        }
    }

    private void Awake()
    {
        localScopeButton.Clicked += OnScopeButtonClicked;
        friendsScopeButton.Clicked += OnScopeButtonClicked;
        globalScopeButton.Clicked += OnScopeButtonClicked;
        friendsSignInButton.Clicked += OnSettingsButtonClicked;

        myRankLabel.text = string.Empty;
    }

    /// <summary>
    /// Handlers are attached only while the component is enabled.
    /// </summary>
    void OnEnable()
    {
        HookEvents();
    }

    void OnDisable()
    {
        UnhookEvents();
    }
}
