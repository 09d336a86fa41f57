/*
 * Drives a single game run for a level: it sets up the level's assets and location when
 * instantiated, starts a run, watches the player while it runs, and tears down and scores the run
 * when it stops. On OnInstantiated the mission becomes the static Instance and loads collectable
 * chains, booster bundles, the default player reference, the selected starting mount and the
 * location. Begin calls StartMission, which subscribes to coin, token and mount events and the
 * friends leaderboard, then moves the state machine from None to Running. Update calls the state
 * machine, and OnStateUpdated tracks distance and time and checks for death by avalanche while
 * Running. Abort, Restart and Finish go through StopMission, which commits pending coins and
 * tokens, sets Stopped and picks the next screen. OnReadyToRestart then reloads and returns to
 * None so the next Begin can start again.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// Subclasses supply the abstract flags and the On… hooks; the virtual members here give defaults
/// such as a zero Score, point units and descending sorting.
/// </summary>
public abstract class Mission : Item
{
  // Types
  //
  [Serializable]
  public class DummyScore
  {
    public string displayName;
    public int score;
    public string iconName;
  }

  // Constants
  //
  public const int MaxFriendsInSummaryBoard = 20;
  /// <summary>
  /// Icon for the personal-best target row when the leaderboard gives no personal-best entry.
  /// </summary>
  public const string DefaultIconName = "gui_item_avatar_yeti";
  /// <summary>
  /// Translation term for the personal-best row's display name, passed through
  /// GUIUtils.GetTermTranslation.
  /// </summary>
  public const string PersonalBestText = "PERSONAL_BEST";

  // Fields
  //
  [Header("Mission")]
  public string locationName = "location_penguin_peaks";
  public string mapCameraNode = "penguin_peaks";
  public string imageName = string.Empty;
  public string transitionName = "gui_transition_avalanche";
  /// <summary>
  /// Token price of a restart, returned by TokensToRestart unless the free-restart rule applies.
  /// </summary>
  public int tokensToPlay;
  /// <summary>
  /// Zero turns off free restarts; any other value is the score that TokensToRestart compares Score
  /// against.
  /// </summary>
  public int maxScoreForTokenFreeRestart;
  public bool canRate;
  /// <summary>
  /// Passed as-is to the game over screen's Setup.
  /// </summary>
  public int badScoreThreshold;
  public Sound startSound;
  public Sound gameMusic;
  /// <summary>
  /// One sting is chosen at random when a running mission stops; an empty array plays none.
  /// </summary>
  public Sound[] finishStings;
  public DummyScore[] dummyScores;
  /// <summary>
  /// List order matters: GetNextTargetMedal returns the first incomplete medal in this order, not
  /// the nearest by score.
  /// </summary>
  public List<MissionMedal> medals;
  /// <summary>
  /// The chosen mount is stored by name in PlayerPrefs under SelectedStartingMountKey, so renaming
  /// an entry loses the selection and falls back to index 0.
  /// </summary>
  public List<MissionStartingMount> startingMounts;
  /// <summary>
  /// The bundles of these boosters and of secondChanceBoosters are referenced together in
  /// LoadAssets.
  /// </summary>
  public List<Item_Booster> startingBoosters;
  public List<Item_Booster> secondChanceBoosters;
  public List<Modifier> modifiers = new List<Modifier>();
  public List<CollectableChain> collectableChains;
  public List<CollectableChain> collectableChainsTrickShots;
  /// <summary>
  /// Added to the collectable manager only when EnablePowerups is true.
  /// </summary>
  public List<CollectableChain> collectableChainsPowerups;
  public Vector2 initialCameraOffset;
  /// <summary>
  /// Copied to the main camera each time a run starts.
  /// </summary>
  public bool flipCameraHorizontal;
  /// <summary>
  /// Set in OnInstantiated, so it points at the most recently instantiated mission.
  /// </summary>
  public static Mission Instance;

  /// <summary>
  /// Raised at the end of SpawnPlayer with the player as it stands after any starting booster.
  /// </summary>
  public static Action<Player> PlayerSpawned;
  /// <summary>
  /// Raised from OnDeadScreenFinished, before the subclass hook OnPlayerKilled.
  /// </summary>
  public static Action PlayerKilled;
  /// <summary>
  /// Raised by StopMission after the state is Stopped and before OnStopMission.
  /// </summary>
  public static Action Stopped;
  /// <summary>
  /// Raised at the end of a full start, after OnStartMission.
  /// </summary>
  public static Action<Mission> MissionStarted;

  private enum MissionState
  {
    None,
    Running,
    Stopped
  }

  /// <summary>
  /// None means idle and ready to start, Running means a run is in progress, and Stopped means
  /// finished but not yet reset by OnReadyToRestart or PrepareToRestartMission.
  /// </summary>
  private SimpleStateMachine<MissionState> m_stateMachine = new SimpleStateMachine<MissionState>();

  private string m_missionId;
  /// <summary>
  /// Set when a start is deferred or a restart is requested; OnReadyToRestart reads it to choose
  /// between reloading the location and loading through the mission manager.
  /// </summary>
  private bool m_startAutomatically;
  private Vector3 m_startPos;
  private LeaderboardGroup m_leaderboardGroup;
  /// <summary>
  /// Seeded from the leaderboard group at start, replaced by the friends-board personal best, and
  /// raised by ShowGameOver when a run beats it.
  /// </summary>
  private int m_personalBestScore;
  private List<Bundle> m_boosterBundles = new List<Bundle>();
  /// <summary>
  /// Used once by SpawnPlayer and cleared at every full start, so a booster applies to one run
  /// only.
  /// </summary>
  private Item_Booster m_startingBooster;
  private PlayerReference m_defaultPlayerReference;
  private StartingMount m_currentStartingMount;
  /// <summary>
  /// Index in startingMounts of the mount held in m_currentStartingMount, kept so later reordering
  /// of the selection does not change which config is returned.
  /// </summary>
  private int m_currentStartingMountIndex;
  private GameObject m_currentStartingMountNPC;
  private float m_currentTime;
  private int m_currentDistance;
  /// <summary>
  /// Coins gained this run and not yet saved; the value already includes the coin multiplier.
  /// </summary>
  private int m_pendingCoinCount;
  /// <summary>
  /// Snapshot of the pending coins taken when the run is committed, used by analytics and the game
  /// over screen.
  /// </summary>
  private int m_recentCoinsGained;
  private int m_pendingTokenCount;
  private int m_recentTokensGained;
  /// <summary>
  /// Reset to true at the end of a StartMission call that reaches its third branch.
  /// </summary>
  private bool IsRewardVideo = true;
  private List<int> m_screenshotIds = new List<int>();
  private bool m_hasUsedSecondChance;
  /// <summary>
  /// Number of token or advert revives used this run; it selects the next revive price and is reset
  /// when StartMission reaches its third branch.
  /// </summary>
  private int secondChanceCount;
  private bool m_hasUsedAdvertRevice;
  /// <summary>
  /// Set to true on every coin pickup so other code can notice the coin count changed.
  /// </summary>
  public bool currntPendingCoinCountChanged = false;
  protected enum StopMissionResult
  {
    Abort,
    Restart,
    Finish
  }

  // Properties
  //
  public string SelectedStartingMountKey { get { return "starting_mount_" + name; } }
  
  /// <summary>
  /// Persisted through the save game and raised once per StopMission call, including calls made
  /// when the mission is not running.
  /// </summary>
  public static int OverallRunCount
  {
    get { return SaveGameManager.GetProperty("mission_run_count"); }
    private set { SaveGameManager.SetProperty("mission_run_count", value); }
  }
  public bool RewardVideo { get { return IsRewardVideo; } set { IsRewardVideo = value; } }
  public abstract bool IsMultiplayer { get; }
  public abstract bool EnablePowerups { get; }
  public abstract bool ShowDistanceSigns { get; }
  public abstract bool ShowBestDistanceSign { get; }
  public int PendingCoinCount { get { return m_pendingCoinCount; } set { m_pendingCoinCount = value; } }
  public int PendingTokenCount { get { return m_pendingTokenCount; } }
  /// <summary>
  /// The GameObject name serves as the id for leaderboards, best distance, analytics and challenge
  /// naming.
  /// </summary>
  public string MissionId { get { return gameObject.name; } }
  public virtual bool HasLeaderboard { get { return true; } }
  public bool StartAutomatically { get { return m_startAutomatically; } }
  public bool IsTemporary { get; set; }
  public Vector3 StartPos { get { return m_startPos; } }
  /// <summary>
  /// True while Running and while Stopped, until the state returns to None.
  /// </summary>
  public bool IsRunningOrStopped { get { return m_stateMachine.State != MissionState.None; } }
  public bool IsRunning { get { return m_stateMachine.State == MissionState.Running; } }
  /// <summary>
  /// Reflects whether the pause screen is open, not the time scale.
  /// </summary>
  public bool IsPaused { get { return GUIScreen.Get<GUIScreen_GamePause>().IsOpen; } }
  public List<int> ScreenshotIds { get { return m_screenshotIds; } }
  public GameObject CurrentStartingMountNPC { get { return m_currentStartingMountNPC; } }
  /// <summary>
  /// Counts mounts that are finalised, whether or not they are complete.
  /// </summary>
  public int UnlockedStartingMountCount
  {
    get
    {
      int _count = 0;
      for (int i = 0; i < startingMounts.Count; i++)
      {
        if (startingMounts[i].IsFinalised)
          _count++;
      }
      return _count;
    }
  }
  /// <summary>
  /// A restart costs nothing when a threshold is set and Score is not better than that threshold
  /// under Sorting; otherwise it costs tokensToPlay.
  /// </summary>
  public virtual int TokensToRestart
  {
    get
    {
      if ((maxScoreForTokenFreeRestart != 0) && LeaderboardUtils.IsScoreBetter(Sorting, Score, maxScoreForTokenFreeRestart) == false) 
        return 0;
      return tokensToPlay;
    }
  }
  public virtual int Score { get { return 0; } }
  public virtual LeaderboardUnits Units { get { return LeaderboardUnits.Point; } }
  public virtual LeaderboardSorting Sorting { get { return LeaderboardSorting.Descending; } }
  public int CurrentDistance { get { return m_currentDistance; } }
  public virtual bool AllowRestart { get { return true; } }
  public virtual bool AllowPhotos { get { return true; } }
  public virtual bool AllowSecondChanceItem { get { return false; } }
  public bool HasUsedSecondChance { get { return m_hasUsedSecondChance; } }
  public bool HasUsedAdvertRevice { get { return m_hasUsedAdvertRevice; } set { m_hasUsedAdvertRevice = value; } }
  public virtual bool AllowItemChallenges { get { return false; } }

  /// <summary>
  /// Base stars plus every medal's reward, earned or not.
  /// </summary>
  public override int MaxStars
  {
    get
    {
      int _stars = 0;
      foreach (MissionMedal medal in medals)
      {
        _stars += medal.RewardStars;
      }
      return base.MaxStars + _stars;
    }
  }

  /// <summary>
  /// Only finalised medals count here; completed but unfinalised ones count in PendingStars
  /// instead, so no medal counts in both.
  /// </summary>
  public override int CurrentStars
  {
    get
    {
      int _stars = 0;
      foreach (MissionMedal medal in medals)
      {
        if (medal.IsFinalised == true)
          _stars += medal.rewardStars;
      }
      return base.CurrentStars + _stars;
    }
  }

  /// <summary>
  /// Medals that are complete but not yet finalised, added to the base class's pending stars.
  /// </summary>
  public override int PendingStars
  {
    get
    {
      int _stars = 0;
      foreach (MissionMedal medal in medals)
      {
        if (medal.IsComplete == true && medal.IsFinalised == false)
          _stars += medal.rewardStars;
      }
      return base.PendingStars + _stars;
    }
  }

  /// <summary>
  /// Appends completed but unfinalised medals and starting mounts after the base class's
  /// objectives; null entries in startingMounts are skipped.
  /// </summary>
  public override void GetAllUnfinalisedObjectives(List<IObjective> objectives)
  {
    base.GetAllUnfinalisedObjectives(objectives);

    foreach (MissionMedal medal in medals)
    {
      if (medal.IsComplete == true && medal.IsFinalised == false)
        objectives.Add(medal);
    }

    foreach (MissionStartingMount startingMount in startingMounts)
    {
      if (startingMount == null)
        continue;
      if (startingMount.IsComplete == true && startingMount.IsFinalised == false)
        objectives.Add(startingMount);
    }
  }

  // Methods
  //
  public void Begin()
  {
    // The title screen's begin counter goes up on every Begin call, even if StartMission defers
    // the start.
    GUIScreen.Get<GUIScreen_Title>().m_beginGameCount++;
    StartMission();
    // Runs after StartMission, so the per-run save totals are zeroed even when the start was
    // deferred or rerouted.
    ResetPartSaveGameValue();

    // The tutorial prompt is queued only when the tutorial should show and no step has been
    // reached yet.
    if (Yodo1TutorialManager.Instance.ifShowYodo1Tutorial() == true && Yodo1TutorialManager.Step == Yodo1TutorialManager.Yodo1TutorialStep.Yodo1TutorialStep_none)
    {
      StartCoroutine(showTutorialMessage());
      
    }
  }

  /// <summary>
  /// Waits three seconds of scaled game time, so pausing with a zero time scale delays the prompt,
  /// then sets the Rotate step and shows the jump message.
  /// </summary>
  IEnumerator showTutorialMessage()
  {
    yield return new WaitForSeconds(3.0f);
    Yodo1TutorialManager.Step = Yodo1TutorialManager.Yodo1TutorialStep.Yodo1TutorialStep_Rotate;
    Yodo1TutorialManager.Instance.ShowTutorialMessage("TUTORIAL_CLICK_TO_JUMP",3.0f,false);
  }

  /// <summary>
  /// Abort, Restart and Finish differ only in the result passed to StopMission, which OnStopMission
  /// uses to choose the next screen.
  /// </summary>
  public void Abort()
  {
    StopMission(StopMissionResult.Abort);
  }
  
  public void Restart()
  {
    StopMission(StopMissionResult.Restart);
  }

  public void Finish()
  {
    StopMission(StopMissionResult.Finish);
  }

  /// <summary>
  /// Only the subclass hook runs; the time scale set here on resume is changed elsewhere.
  /// </summary>
  public void Pause()
  {
    OnPauseMission();
  }

  public void Resume()
  {
    // Restores the "pausescreen" time scale entry to normal speed before the subclass resumes.
    TimeScaleManager.SetTimeScale("pausescreen", 1.0f);
    OnResumeMission();
  }

  /// <summary>
  /// The booster is only stored here and used when SpawnPlayer runs; the argument must not be null
  /// because its name is read for analytics.
  /// </summary>
  public void SelectStartingBooster(Item_Booster boosterItem)
  {
    m_startingBooster = boosterItem;

    AnalyticsManager.SendEvent("booster_use"
      , "name", boosterItem.name
      , "mode", "initial"
    );
  }

  protected abstract void OnStartMission();
  protected abstract void OnUpdateMission();
  protected abstract void OnPauseMission();
  protected abstract void OnResumeMission();
  protected abstract void OnGameLoaded();
  protected abstract void OnPlayerSpawned();
  protected abstract void OnPlayerKilled();

  /// <summary>
  /// Reports the run with coins, tokens and duration bucketed by 50, 5 and 30 seconds. A finished
  /// run shows game over; otherwise the rank screen wins when it cannot be skipped, and only when
  /// it can be skipped does Abort or Restart go to the restart screen.
  /// </summary>
  protected virtual void OnStopMission(StopMissionResult result)
  {
    AnalyticsManager.SendEvent("mission_stopped"
      , "id", MissionId
      , "result", result
      , "coins", AnalyticsManager.GetBucketValue(m_recentCoinsGained, 50)
      , "tokens", AnalyticsManager.GetBucketValue(m_recentTokensGained, 5)
      , "duration", AnalyticsManager.GetBucketValue(m_currentTime, 30)
    );

    if (result == StopMissionResult.Finish)
    {
      ShowGameOver(Score);
    }
    else if (!GUIScreen_Rank.CanSkipScreen())
    {
      GUIScreen_Rank.Show();
    }
    else
    {
      switch (result)
      {
        case StopMissionResult.Abort:
          GUIScreenManager.SetScreen<GUIScreen_GameRestart>();
          break;

        case StopMissionResult.Restart:
          // With this flag set, OnReadyToRestart reloads the location and leaves the camera flip
          // in place.
          m_startAutomatically = true;
          GUIScreenManager.SetScreen<GUIScreen_GameRestart>();
          break;
      }
    }
  }

  /// <summary>
  /// Subclasses may override to change spawning; the base starts the SpawnPlayer coroutine by its
  /// method name.
  /// </summary>
  protected virtual void InvokeSpawnPlayer()
  {
    StartCoroutine("SpawnPlayer");
  }

  /// <summary>
  /// Ignored unless the mission is Stopped. It removes the local player and reloads: a temporary
  /// mission that is not restarting goes back through the mission manager, and any other case
  /// reloads the location. Setting the state to None last is what lets the next StartMission take
  /// its full start branch.
  /// </summary>
  protected virtual void OnReadyToRestart()
  {
    if (m_stateMachine.State != MissionState.Stopped)
      return;

    PlayerManager.RemovePlayer(PlayerManager.PlayerType.Human_Local);

    if (!m_startAutomatically && IsTemporary)
    {
      Singleton<MissionManager>.Instance.Load();
    }
    else
    {
      Location.Instance.Reload();
    }

    // Only a return to the menus clears the camera flip; an automatic restart keeps the mission's
    // flip.
    if (!m_startAutomatically)
    {
    MainCamera.Instance.FlipHorizontal = false;
    }

    if (GUIScreen.Get<GUIScreen_TitleLoad>().ShouldOpenOnRestart())
    {
      GUIScreenManager.SetScreen<GUIScreen_TitleLoad>();
    }
    else
    {
      GUIScreen.Get<GUIScreen_TitleLoad>().ShowAndTranisitionToHub();
    }

    m_stateMachine.SetState(MissionState.None);
  }

  protected virtual void OnGameScreenOpening(GUIScreen screen)
  {
  }
  protected virtual void OnGameScreenClosing(GUIScreen screen)
  {
  }
  protected virtual void OnPauseScreenOpening(GUIScreen screen)
  {
  }
  protected virtual void OnPauseScreenClosing(GUIScreen screen)
  {
  }
  protected virtual void OnTrickShotScreenOpening(GUIScreen screen)
  {
  }
  protected virtual void OnTrickShotScreenClosing(GUIScreen screen)
  {
  }

  /// <summary>
  /// Screenshot ids collect for the current run and are cleared at each full start.
  /// </summary>
  protected virtual void OnPhotoTaken(int screenshotId, bool isPickup)
  {
    m_screenshotIds.Add(screenshotId);
  }

  protected virtual void OnChallengeComplete(Challenge challenge)
  {
  }

  protected virtual void OnChallengeIncrement(Challenge challenge)
  {
  }

  protected virtual void OnIncrementCoinCount(int count)
  {
  }

  public virtual List<Challenge> GenerateChallengeList()
  {
    return new List<Challenge>();
  }

  /// <summary>
  /// Bundles from both booster lists are merged without duplicates and referenced inside this
  /// mission's named reference scope, alongside whatever the base class loads.
  /// </summary>
  public override void LoadAssets()
  {
    BundleManager.Instance.BeginReferenceScope(name);
    base.LoadAssets();

    startingBoosters.ForEach((Item_Booster b) => ListUtils.AddRangeUnique(m_boosterBundles, b.bundles));
    secondChanceBoosters.ForEach((Item_Booster b) => ListUtils.AddRangeUnique(m_boosterBundles, b.bundles));
    BundleManager.Instance.AddReference(m_boosterBundles, this);

    BundleManager.Instance.EndReferenceScope(name);
  }

  /// <summary>
  /// Mirrors LoadAssets inside the same scope and clears the list, so a later LoadAssets builds it
  /// again from the booster lists.
  /// </summary>
  public override void UnloadAssets()
  {
    BundleManager.Instance.BeginReferenceScope(name);
    base.UnloadAssets();

    BundleManager.Instance.RemoveReference(m_boosterBundles, this);
    m_boosterBundles.Clear();

    BundleManager.Instance.EndReferenceScope(name);
  }

  /// <summary>
  /// Creates a challenge under this mission's transform, keeps the prefab's name and hooks its
  /// events. With useSaveGameState false the saved progress is deleted before Load, so the
  /// challenge starts fresh.
  /// </summary>
  protected Challenge InstantiateChallenge(Challenge challengePrefab, bool useSaveGameState)
  {
    Challenge _challenge = TransformUtils.Instantiate(challengePrefab, transform);
    _challenge.name = challengePrefab.name;
    _challenge.OnChallengeComplete += OnChallengeComplete;
    _challenge.OnChallengeIncrement += OnChallengeIncrement;
    
    if (!useSaveGameState)
      _challenge.DeleteSaveGameState();
    
    _challenge.Load();

    return _challenge;
  }

  /// <summary>
  /// Unhooks the events added by InstantiateChallenge before destroying; a null or already
  /// destroyed challenge is skipped by the Unity object check.
  /// </summary>
  protected void DestroyChallenge(Challenge challengeInstance)
  {
    if (challengeInstance)
    {
      challengeInstance.OnChallengeComplete -= OnChallengeComplete;
      challengeInstance.OnChallengeIncrement -= OnChallengeIncrement;
      GameObject.Destroy(challengeInstance.gameObject);
    }
  }

  /// <summary>
  /// Returns the best-scoring completed medal under Sorting, or null when no medal is complete.
  /// </summary>
  public MissionMedal GetBestAchievedMedal()
  {
    MissionMedal _bestMedal = null;
    
    foreach (MissionMedal medal in medals)
    {
      if (medal.IsComplete)
      {
        if (_bestMedal == null || LeaderboardUtils.IsScoreBetter(Sorting, medal.score, _bestMedal.score))
          _bestMedal = medal;
      }
    }

    return _bestMedal;
  }

  public MissionMedal GetNextTargetMedal()
  {
    foreach (MissionMedal medal in medals)
    {
      if (!medal.IsComplete)
        return medal;
    }

    return null;
  }

  /// <summary>
  /// Each pickup is multiplied by the coin multiplier: 5 coins with a multiplier of 2 add 10 to the
  /// pending and mission totals, the HUD shows saved coins plus pending, and the subclass hook
  /// receives the unmultiplied 5.
  /// </summary>
  public void AddCoins(int coinCount)
  {
    m_pendingCoinCount += coinCount * Item_CoinDoubler.CoinMultiplier;
    SaveGameManager.CurrentMissionTotalCoins += coinCount * Item_CoinDoubler.CoinMultiplier;
    OnIncrementCoinCount(coinCount);
    GUIPiece.Get<GUIPiece_GameCoinCount>().SetCoinCount(SaveGameManager.Coins + m_pendingCoinCount);
  }

  /// <summary>
  /// Tokens also use the coin multiplier, and the mission total is set equal to the pending count
  /// rather than added to it.
  /// </summary>
  public void AddTokens(int tokenCount)
  {
    m_pendingTokenCount += tokenCount * Item_CoinDoubler.CoinMultiplier;
    SaveGameManager.CurrentMissionTotalTokens = m_pendingTokenCount;
    GUIPiece.Get<GUIPiece_GameCoinCount>().SetTokenCount(SaveGameManager.Tokens + m_pendingTokenCount);
  }

  /// <summary>
  /// Called from the dead screen: the booster is used through its normal Use and the single second
  /// chance is marked as spent.
  /// </summary>
  private void OnSecondChanceUsed(Item_Booster secondChanceBooster)
  {
    AnalyticsManager.SendEvent("booster_use"
      , "name", secondChanceBooster.name
      , "mode", "second_chance"
    );

    secondChanceBooster.Use();

    m_hasUsedSecondChance = true;
    GUIPiece.Get<GUIPiece_GameBooster>().ShowIfNeeded();
  }
  /// <summary>
  /// Applies the booster through FreeUse without marking the second chance used or counting it
  /// toward the revive price.
  /// </summary>
  public void OnAnroidChanceUsed(Item_Booster secondChanceBooster)
  {
    AnalyticsManager.SendEvent("booster_use"
      , "name", secondChanceBooster.name
      , "mode", "second_chance"
    );

    secondChanceBooster.FreeUse();
    GUIPiece.Get<GUIPiece_GameBooster>().Show();
  }

  /// <summary>
  /// Charges the price for the current revive count, then applies the booster for free.
  /// </summary>
  public void OnTokenChanceUsed(Item_Booster secondChanceBooster)
  {
    AnalyticsManager.SendEvent("booster_use"
        , "name", secondChanceBooster.name
        , "mode", "second_chance"
      );

    Yodo1SDKManager.EventWithJson("RELIVE_COUNT", GetSecondchanceCost().ToString());
    SaveGameManager.RemoveTokens(GetSecondchanceCost());
    GUIPiece.Get<GUIPiece_GameCoinCount>().SetTokenCount(SaveGameManager.Tokens + m_pendingTokenCount);
    secondChanceBooster.FreeUse();

   
    // Tested before the count is raised, so the first three revives leave the flag false and the
    // fourth, at count 3, sets it; with GetSecondchanceCost these cost 10, 30, 80 and 150 tokens.
    m_hasUsedSecondChance = secondChanceCount >= 3;

    GUIPiece.Get<GUIPiece_GameBooster>().Show();
    secondChanceCount ++;
  }


  private void OnPlayerMounted(Player oldPlayer, Player newPlayer, Actor sourceActor, bool wasDamageDone)
  {
    GUIPiece.Get<GUIPiece_GameBooster>().ShowIfNeeded();
  }

  /// <summary>
  /// The static event fires before the subclass hook so listeners see the death first.
  /// </summary>
  private void OnDeadScreenFinished()
  {
    if (PlayerKilled != null)
      PlayerKilled();

    OnPlayerKilled();
  }

  /// <summary>
  /// A missing player name triggers SetNickName with null before the leaderboard entry is built
  /// from the avatar icon, name and score.
  /// </summary>
  protected void ShowGameOver(int score)
  {
    if (string.IsNullOrEmpty(OnlineManager.Instance.PlayerName))
    {
      GameManager.Instance.SetNickName(null);
    }

    SaveGameLeaderboardEntry _entry = SaveGameManager.GenerateLeaderboardEntry(GameTools.GetAvatarIconName(), OnlineManager.Instance.PlayerName, score);

    // The local personal best is raised when this score beats it under Sorting.
    if (LeaderboardUtils.IsScoreBetter(Sorting, score, m_personalBestScore))
      m_personalBestScore = score;

    GUIScreen_GameOver _gameOverScreen = GUIScreen.Get<GUIScreen_GameOver>();
    GUIScreenManager.SetScreens(_gameOverScreen);
    _gameOverScreen.Setup(score, m_currentDistance, m_recentCoinsGained, MissionId, _entry, badScoreThreshold);
  }

  protected void ShowGameOverFail(string reason)
  {
    GUIScreen_GameOver _gameOverScreen = GUIScreen.Get<GUIScreen_GameOver>();
    GUIScreenManager.SetScreens(_gameOverScreen);
    _gameOverScreen.SetupFail(reason);
  }

  /// <summary>
  /// Builds the target list shown during play, only for descending sorting; other sortings get an
  /// empty list. It contains friends who beat the personal best, the personal best itself, and
  /// incomplete medals that beat it.
  /// </summary>
  private List<TargetScore> GenerateTargetScores(ILeaderboard friendsLeaderboard, ILeaderboardEntry personalBest)
  {
    List<TargetScore> _scores = new List<TargetScore>();

    if(Sorting != LeaderboardSorting.Descending)
      return _scores;

    if (personalBest != null)
      m_personalBestScore = personalBest.Score;

    if (friendsLeaderboard != null)
    {
      // The cap applies to positions scanned, so at most the first 20 entries are looked at even
      // if some of them are skipped.
      for (int i = 0; i < friendsLeaderboard.EntryCount && i < MaxFriendsInSummaryBoard; i++)
      {
        OnlineLeaderboardEntry _entry = (OnlineLeaderboardEntry)friendsLeaderboard.GetEntry(i);
        // The local player's own entry is left out by id, and so is any friend who does not beat
        // the personal best.
        if (_entry.PlayerId != OnlineManager.Instance.LastPlayerId && LeaderboardUtils.IsScoreBetter(Sorting, _entry.Score, m_personalBestScore))
          _scores.Add(new TargetScore() { Source = TargetScoreSource.Friend, Score = _entry.Score, DisplayName = _entry.PlayerName, PlayerId = _entry.PlayerId, IconName = _entry.IconName, RewardStars = 0 });
      }
    }

    // A personal best of zero counts as having none, so no row is added.
    if (m_personalBestScore != 0)
      _scores.Add(new TargetScore() { Source = TargetScoreSource.Friend, Score = m_personalBestScore, DisplayName = GUIUtils.GetTermTranslation(PersonalBestText), PlayerId = string.Empty, IconName = personalBest != null ? personalBest.IconName : DefaultIconName, RewardStars = 0 });

    foreach (MissionMedal medal in medals)
    {
      if (!medal.IsComplete && LeaderboardUtils.IsScoreBetter(Sorting, medal.score, m_personalBestScore))
        _scores.Add(new TargetScore() { Source = TargetScoreSource.Medal, Score = medal.score, DisplayName = GUIUtils.GetTermTranslation(medal.Description), PlayerId = string.Empty, IconName = medal.iconName, RewardStars = medal.rewardStars,Reward = medal.reward });
    }

    // With descending sorting the comparer orders by rising score: targets of 300, 100 and 200
    // come out as 100, 200, 300.
    _scores.Sort(CompareTargetScores);

    return _scores;
  }

  /// <summary>
  /// Lets a subclass reset to None directly without going through OnReadyToRestart.
  /// </summary>
  protected void PrepareToRestartMission()
  {
    m_stateMachine.SetState(MissionState.None);
  }

  /// <summary>
  /// Three cases: with no location loaded it only flags an automatic start; outside the title,
  /// title load, hub and game over screens it opens the title load screen and flags an automatic
  /// start; otherwise it acts on the current state.
  /// </summary>
  private void StartMission()
  {
    if (!Location.Instance)
    {
      m_startAutomatically = true;
      return;
    }
    else if (!GUIScreen.Get<GUIScreen_TitleLoad>().IsOpen
      && !GUIScreen.Get<GUIScreen_Title>().IsOpen
      && !GUIScreen.Get<GUIScreen_Hub>().IsOpen
      && !GUIScreen.Get<GUIScreen_GameOver>().IsOpen)
    {
      m_startAutomatically = true;
      GUIScreenManager.SetScreen<GUIScreen_TitleLoad>();
      return;
    }
    else
    {
      // This reset runs in every state, including Stopped and Running.
      secondChanceCount = 0;
      m_startAutomatically = false;

      switch (m_stateMachine.State)
      {
        // A stopped mission cannot start directly, so it goes through the restart screen with an
        // automatic start flagged.
        case MissionState.Stopped:
          m_startAutomatically = true;
          GUIScreenManager.SetScreen<GUIScreen_GameRestart>();
          break;

        // A full start: subscribe to pickups and mounting, clear photos, load the friends board,
        // reset distance and time, open the game load screen and set Running. A call while already
        // Running does nothing here.
        case MissionState.None:
          Yodo1SDKManager.EventWithJson(IsMultiplayer ? "PVP" : "GAME_COUNT", "begin");
          Collectable_Coin.Collected += OnCoinCollected;
          Collectable_Token.Collected += OnTokenCollected;
          Player.Mounted += OnPlayerMounted;
          m_screenshotIds.Clear();
          SoundManager.Instance.PlaySound(startSound, SoundGroup.UI);
          ItemManager.Instance.MarkEquippedItemsUsed();


          // Drops the previous run's leaderboard subscription so the handler is not attached
          // twice.
          UnlinkLeaderboardGroup();


          // A missing group leaves the personal best unchanged and no target scores are loaded.
          m_leaderboardGroup = Singleton<LeaderboardManager>.Instance.GetLeaderboardGroup(MissionId);
          if (m_leaderboardGroup != null)
          {
            m_personalBestScore = m_leaderboardGroup.PersonalBestScore;

            m_leaderboardGroup.FriendsLeaderboardLoaded += OnFriendsLeaderboardLoaded;
            m_leaderboardGroup.LoadLeaderboard(LeaderboardScope.Friends);
          }

          m_currentDistance = 0;
          m_currentTime = 0;
          GUIPiece.Get<GUIPiece_GameProp>().ReSetTargetUesd();
          
          GUIScreenManager.SetScreen<GUIScreen_GameLoad>();

          CommentManager.Instance.SyncComments();
          CommentManager.Instance.LoadComments( comments );

          // The best-distance sign is queued at the saved best distance, and only when that is
          // above zero.
          if (ShowBestDistanceSign && Location.Instance.spawnSettings.bestDistanceSign)
          {
            int _bestDistance = SaveGameManager.GetBestDistance(MissionId);
            if (_bestDistance > 0)
              SpawnManager.GetInstance(SpawnLayer.Game).QueueSpawn(Location.Instance.spawnSettings.bestDistanceSign, SpawnManager.SpawnFlags.None, _bestDistance);
          }

          m_startingBooster = null;
          m_hasUsedSecondChance = false;
          m_hasUsedAdvertRevice = false;

          MainCamera.Instance.FlipHorizontal = flipCameraHorizontal;

          // The state becomes Running before the hook and event, so both already see IsRunning as
          // true.
          m_stateMachine.SetState(MissionState.Running);

          OnStartMission();

          if (MissionStarted != null)
            MissionStarted(this);

          break;
      }
    }

    // The early returns in the first two branches skip this line.
    IsRewardVideo = true;
  }

  /// <summary>
  /// The analytics event, run count and unsubscribing happen in every state. Only a Running mission
  /// is torn down; a Stopped one reacts only to Restart, and None does nothing more.
  /// </summary>
  private void StopMission(StopMissionResult result)
  {
    Yodo1SDKManager.EventWithJson(IsMultiplayer ? "PVP" : "GAME_COUNT", "end");

    OverallRunCount++;

    Collectable_Coin.Collected -= OnCoinCollected;
    Collectable_Token.Collected -= OnTokenCollected;
    Player.Mounted -= OnPlayerMounted;

    switch (m_stateMachine.State)
    {
      case MissionState.Running:

        UnlinkLeaderboardGroup();

        if (finishStings.Length > 0)
          SoundManager.Instance.PlaySting(finishStings[UnityEngine.Random.Range(0, finishStings.Length)]);

        SoundManager.Instance.StopAllSFX();

        // Committing before OnStopMission makes the snapshot counts ready for the analytics event
        // and game over screen.
        CommitCoinsAndTokens();

        CommentManager.Instance.UnloadComments( comments );

        SaveGameManager.UpdateBestDistance(MissionId, m_currentDistance);

        // SpawnPlayer is started as a coroutine, so it is stopped here by name.
        StopCoroutine("SpawnPlayer");
        GUIPiece.Get<GUIPiece_GameNotification>().ClearTargetScores();

        // The state changes before the event and hook so OnReadyToRestart, reached from the next
        // screen, accepts the call.
        m_stateMachine.SetState(MissionState.Stopped);

        if (Stopped != null)
          Stopped();

        OnStopMission(result);

        break;

      case MissionState.Stopped:
        if (result == StopMissionResult.Restart)
        {
          m_startAutomatically = true;
          GUIScreenManager.SetScreen<GUIScreen_GameRestart>();
        }
        break;
    }
  }

  /// <summary>
  /// Every load refreshes the in-game target list; the result code is not checked.
  /// </summary>
  private void OnFriendsLeaderboardLoaded(OnlineLeaderboard leaderboard, ILeaderboardEntry personalBest, OnlineClient.Result result)
  {
    List<TargetScore> _scores = GenerateTargetScores(leaderboard, personalBest);
    GUIPiece.Get<GUIPiece_GameNotification>().SetTargetScores(_scores);
  }

  /// <summary>
  /// Only the event is unhooked; the group reference stays until the next start replaces it.
  /// </summary>
  private void UnlinkLeaderboardGroup()
  {
    if (m_leaderboardGroup != null)
    {
      m_leaderboardGroup.FriendsLeaderboardLoaded -= OnFriendsLeaderboardLoaded;
    }
  }

  public ItemSet GetCurrentEquipmentSet()
  {
    return ItemManager.Instance.GetItemSet("equipment", "IOS");
  }

  public Item_Equipment GetCurrentEquipment()
  {
    ItemSet _equipmentSet = GetCurrentEquipmentSet();
    if (_equipmentSet != null)
    {
      return _equipmentSet.EquippedItem as Item_Equipment;
    }
    return null;
  }

  /// <summary>
  /// Null until LoadDefaultPlayerReference has loaded a reference with a player prefab.
  /// </summary>
  public Player GetDefaultPlayerPrefab()
  {
    if (m_defaultPlayerReference && m_defaultPlayerReference.playerPrefab)
      return m_defaultPlayerReference.playerPrefab;
    return null;
  }

  public Attachment GetPlayerAttachment()
  {
    if (m_defaultPlayerReference && m_defaultPlayerReference.playerPrefab)
      return m_defaultPlayerReference.playerAttachment;
    return null;
  }

  /// <summary>
  /// The reference loads from "Players/" only when the equipped item names a different one, and the
  /// old one is unloaded first; equipment without a name keeps the current reference.
  /// </summary>
  private void LoadDefaultPlayerReference()
  {
    Item_Equipment _equipment = GetCurrentEquipment();
    if (_equipment != null && !string.IsNullOrEmpty(_equipment.playerReferenceName))
    {
      if (!m_defaultPlayerReference || m_defaultPlayerReference.name != _equipment.playerReferenceName)
      {
        UnloadDefaultPlayerReference();
        m_defaultPlayerReference = AssetManager.LoadAsset<PlayerReference>("Players/" + _equipment.playerReferenceName, true);
      }
    }
  }

  private void UnloadDefaultPlayerReference()
  {
    if (m_defaultPlayerReference)
      AssetManager.UnloadAsset(m_defaultPlayerReference);
  }

  /// <summary>
  /// The index is clamped into range (7 with three mounts becomes 2), and the list must not be
  /// empty. The mount loads at once only when this mission is the active Instance, compared by
  /// name.
  /// </summary>
  public void SelectStartingMount(int index)
  {
    index = Mathf.Clamp(index, 0, startingMounts.Count - 1);
    PlayerPrefs.SetString(SelectedStartingMountKey, startingMounts[index].name);
    if (Instance.name == gameObject.name)
      Instance.LoadCurrentStartingMount();
  }

  /// <summary>
  /// Scans forward from the current selection and wraps around for the first finalised mount. With
  /// four mounts, selection 2 and mounts 0 and 2 finalised, it checks 3 and then picks 0; one or no
  /// mounts do nothing.
  /// </summary>
  public void SelectNextStartingMount()
  {
    int count = startingMounts.Count;
    if (count <= 1)
      return;

    int _originalSelectedIndex = GetSelectedStartingMountIndex();
    int _index = (_originalSelectedIndex + 1) % count;


    for (int i = 0; i < startingMounts.Count; i++)
    {
      if (startingMounts[_index].IsFinalised)
      {
        SelectStartingMount(_index);
        return;
      }
      
      _index = (_index + 1) % count;
    }
  }
/// <summary>
/// Looks for a mount that is both complete and finalised, first from the next index to the end and
/// then from 0. It returns true only if a different mount was selected: with three mounts and
/// selection 2 the search begins at 0.
/// </summary>
public bool SelectNexUnlocktStartingMount()
  {
    int _originalSelectedIndex = GetSelectedStartingMountIndex() + 1;
    if (_originalSelectedIndex >= startingMounts.Count)
    {
      _originalSelectedIndex = 0;
    }
    
    int _index = SelectNexUnlocktStartingMount(_originalSelectedIndex);

    if (_index == -1)
    {
      _index = SelectNexUnlocktStartingMount(0);
    }

    if (_index != -1 && _index != GetSelectedStartingMountIndex())
    {
      SelectStartingMount(_index);
      return true;
    }
    return false;
  }

  /// <summary>
  /// Returns the first index from the start index onward whose mount is complete and finalised, or
  /// -1.
  /// </summary>
  private int SelectNexUnlocktStartingMount(int index)
  {
    for (int i = index; i < startingMounts.Count; i++)
    {
      if (startingMounts[i].IsComplete && startingMounts[i].IsFinalised)
      {
        return i;
      }
    }
    return -1;
  }
  
  public void SelectStartingMount(MissionStartingMount startingMount)
  {
    PlayerPrefs.SetString(SelectedStartingMountKey, startingMount.name);
    if (Instance.name == gameObject.name)
      Instance.LoadCurrentStartingMount();
  }

  /// <summary>
  /// A missing or unknown saved name gives -1 from FindIndex, which Max turns into 0, so the first
  /// mount is the default.
  /// </summary>
  public int GetSelectedStartingMountIndex()
  {
    string _startingMount = PlayerPrefs.GetString(SelectedStartingMountKey);
    return Mathf.Max(0, startingMounts.FindIndex(m => m.name == _startingMount));
  }

  public StartingMount GetCurrentStartingMount()
  {
    return m_currentStartingMount;
  }

  /// <summary>
  /// Prefers the config of the loaded mount and falls back to the saved selection when none is
  /// loaded.
  /// </summary>
  public MissionStartingMount GetCurrentStartingMountConfig()
  {
    if(m_currentStartingMount)
      return startingMounts[m_currentStartingMountIndex];

    return startingMounts[GetSelectedStartingMountIndex()];
  }

  /// <summary>
  /// Unloading first also despawns any mount NPC. The bounds check matters only for an empty list,
  /// where the default index 0 is out of range and nothing loads.
  /// </summary>
  private void LoadCurrentStartingMount()
  {
    UnloadCurrentStartingMount();

    int _index = GetSelectedStartingMountIndex();
    if (_index < startingMounts.Count)
    {
      string _startingMount = startingMounts[_index].startingMountName;
      m_currentStartingMount = AssetManager.LoadAsset<StartingMount>("StartingMounts/" + _startingMount, true);
      m_currentStartingMountIndex = _index;
    }
  }

  private void UnloadCurrentStartingMount()
  {
    if (m_currentStartingMount)
    {
      AssetManager.UnloadAsset(m_currentStartingMount);
      m_currentStartingMount = null;
    }

    if (m_currentStartingMountNPC)
    {
      Pool.Despawn(m_currentStartingMountNPC);
      m_currentStartingMountNPC = null;
    }
  }

  /// <summary>
  /// With a starting mount, the optional NPC appears after npcSpawnDelay and the player after
  /// playerSpawnDelay in total. For delays of 0.5 and 2 the NPC appears at 0.5 seconds, the
  /// coroutine waits 1.5 more, and the NPC is despawned just before the player spawns.
  /// </summary>
  private IEnumerator SpawnPlayer()
  {
    Player _playerPrefab = null;
    if (m_currentStartingMount)
    {
      float _playerSpawnDelay = m_currentStartingMount.playerSpawnDelay;

      GameObject _npc = m_currentStartingMount.npc;
      if (!_npc && m_currentStartingMount.useDefaultPlayerNPC && m_defaultPlayerReference)
        _npc = m_defaultPlayerReference.npcPrefab;

      if (_npc)
      {
        yield return new WaitForSeconds(m_currentStartingMount.npcSpawnDelay);
        m_currentStartingMountNPC = Pool.Spawn(_npc, Instance.StartPos + (Vector3)m_currentStartingMount.npcOffset, Quaternion.identity);
        _playerSpawnDelay -= m_currentStartingMount.npcSpawnDelay;
      }

      yield return new WaitForSeconds(_playerSpawnDelay);

      if (m_currentStartingMountNPC)
      {
        Pool.Despawn(m_currentStartingMountNPC);
        m_currentStartingMountNPC = null;
      }

      _playerPrefab = m_currentStartingMount.playerPrefab;
    }

    // The default player prefab is used when there is no mount or the mount has no prefab.
    if (!_playerPrefab)
      _playerPrefab = GetDefaultPlayerPrefab();

    Player _player = PlayerManager.SpawnPlayer(_playerPrefab, PlayerManager.PlayerType.Human_Local, Instance.StartPos, Quaternion.identity);

    if (m_currentStartingMount)
    {
      foreach(Attachment attachment in m_currentStartingMount.playerAttachments)
        _player.TryAttach(attachment);
    }

    if(m_startingBooster)
    {
      m_startingBooster.Use();

      // After the booster the reference is read again from Player.Instance, so PlayerSpawned gets
      // the current player.
      _player = Player.Instance;
    }

    GUIPiece.Get<GUIPiece_GameBooster>().ShowIfNeeded();

    OnPlayerSpawned();

    if (PlayerSpawned != null)
      PlayerSpawned(_player);
  }

  private void OnCoinCollected(Collectable_Coin coin)
  {
    AddCoins(coin.count);
    currntPendingCoinCountChanged = true;
  }

  private void OnTokenCollected(Collectable_Token token)
  {
    AddTokens(token.count);
  }

  /// <summary>
  /// Saves only positive pending amounts and zeroes them; the HUD then shows the saved totals
  /// without any pending part.
  /// </summary>
  private void CommitCoinsAndTokens()
  {
    // The recent counts are always set, so a run with zero coins or tokens reports zero.
    m_recentCoinsGained = m_pendingCoinCount;
    m_recentTokensGained = m_pendingTokenCount;
    if (m_pendingCoinCount > 0)
    {
      SaveGameManager.AddCoinsToCurrentDevice(m_pendingCoinCount);
      m_pendingCoinCount = 0;
    }

    if (m_pendingTokenCount > 0)
    {
      SaveGameManager.AddTokensToCurrentDevice(m_pendingTokenCount);
      m_pendingTokenCount = 0;
    }

    GUIPiece.Get<GUIPiece_GameCoinCount>().SetCoinCount(SaveGameManager.Coins);
    GUIPiece.Get<GUIPiece_GameCoinCount>().SetTokenCount(SaveGameManager.Tokens);
  }

  /// <summary>
  /// Only equipment changes reload the default player reference.
  /// </summary>
  private void OnItemEquipped(Item item)
  {
    if (item is Item_Equipment)
      LoadDefaultPlayerReference();
  }

  /// <summary>
  /// The mission becomes Instance and replaces the collectable chains. It subscribes to the screen
  /// and manager events that OnDestroy removes, then loads assets, modifiers, player reference,
  /// mount and location before resetting to None.
  /// </summary>
  public override void OnInstantiated()
  {
    base.OnInstantiated();
    Instance = this;

    Singleton<CollectableManager>.Instance.Clear();
    Singleton<CollectableManager>.Instance.AddChainPrefabs(collectableChains);
    Singleton<CollectableManager>.Instance.AddChainPrefabs(collectableChainsTrickShots);

    if (EnablePowerups)
    {
      Singleton<CollectableManager>.Instance.AddChainPrefabs(collectableChainsPowerups);
    }

    GUIScreen.Get<GUIScreen_GameLoad>().GameLoaded += OnGameLoaded;
    GUIScreen.Get<GUIScreen_Game>().Opening += OnGameScreenOpening;
    GUIScreen.Get<GUIScreen_Game>().Closing += OnGameScreenClosing;
    GUIScreen.Get<GUIScreen_GamePause>().Opening += OnPauseScreenOpening;
    GUIScreen.Get<GUIScreen_GamePause>().Closing += OnPauseScreenClosing;
    GUIScreen.Get<GUIScreen_GamePhoto>().Opening += OnTrickShotScreenOpening;
    GUIScreen.Get<GUIScreen_GamePhoto>().Closing += OnTrickShotScreenClosing;
    GUIScreen.Get<GUIScreen_GameDead>().SecondChanceUsed += OnSecondChanceUsed;
    GUIScreen.Get<GUIScreen_GameDead>().Finished += OnDeadScreenFinished;
    GUIScreen.Get<GUIScreen_GameRestart>().ReadyToRestart += OnReadyToRestart;
    TrickShotManager.PhotoTaken += OnPhotoTaken;
    ItemManager.ItemEquipped += OnItemEquipped;

    GetCurrentEquipmentSet();

    LoadAssets();

    foreach (Modifier modifier in modifiers)
    {
      TransformUtils.Instantiate(modifier, transform, true, false);
    }

    LoadDefaultPlayerReference();
    LoadCurrentStartingMount();

    Location.Load(locationName);
    // The spawn point is the world origin raised by the location's offset: an offset of 2 gives
    // (0, 2, 0).
    m_startPos = Vector3.zero;
    m_startPos.y += Location.Instance.spawnSettings.playerSpawnHeightOffset;

    m_stateMachine.SetState(MissionState.None);
    
  }
  /// <summary>
  /// Only Running does work. Distance is the floored x travel from the start, so a player at x
  /// 123.7 from start x 0 gives 123, and time adds up scaled frame time.
  /// </summary>
  private void OnStateUpdated(MissionState state, float stateRealTime, float stateGameTime)
  {
    switch (state)
    {
      case MissionState.Running:

        if (Player.Instance)
        {
          m_currentDistance = Mathf.FloorToInt(Player.Instance.transform.position.x - m_startPos.x);
          m_currentTime += Time.deltaTime;

          // Death by avalanche needs a player who can die that way, no open dead screen, an
          // unblocked screen manager, and a threat that contains the player.
          if (Player.Instance.CanDieByAvalanche()
            && !GUIScreen.Get<GUIScreen_GameDead>().IsOpen
            && !GUIScreenManager.IsBlocked
            && Threat.Instance
            && Threat.Instance.Contains(Player.Instance.transform.position))
          {
            Player _deadPlayer = Location.Instance.GetDeadPlayerPrefab();
            // Without a dead-player prefab the player is only removed; no dead screen or kill hook
            // follows here.
            if (!_deadPlayer)
            {
              PlayerManager.RemovePlayer(PlayerManager.PlayerType.Human_Local);
            }
            else
            {
              Player.Instance.Dismount(false);
              PlayerManager.ReplacePlayer(Player.Instance, _deadPlayer, Player.Instance.transform.position, Player.Instance.transform.rotation, Player.Instance.Actor.Velocity);
              // When a second chance item is allowed the dead screen opens, and its Finished event
              // later calls OnDeadScreenFinished; otherwise the death is reported at once.
              if (AllowSecondChanceItem)
              {
                GUIScreenManager.PushScreen(GUIScreen.Get<GUIScreen_GameDead>());
              }
              else
              {
                OnDeadScreenFinished();
              }
            }
          }
        }

        // The subclass update runs on every Running update, even when no player exists.
        OnUpdateMission();
        break;
    }
  }

  /// <summary>
  /// Subscribing in Awake makes sure the handler is attached before Update first drives the
  /// machine.
  /// </summary>
  protected virtual void Awake()
  {
    m_stateMachine.StateUpdated += OnStateUpdated;
  }

  /// <summary>
  /// Removes each subscription made in OnInstantiated, then releases assets, the player reference,
  /// the starting mount and the leaderboard link.
  /// </summary>
  protected virtual void OnDestroy()
  {
    GUIScreen.Get<GUIScreen_GameLoad>().GameLoaded -= OnGameLoaded;
    GUIScreen.Get<GUIScreen_Game>().Opening -= OnGameScreenOpening;
    GUIScreen.Get<GUIScreen_Game>().Closing -= OnGameScreenClosing;
    GUIScreen.Get<GUIScreen_GamePause>().Opening -= OnPauseScreenOpening;
    GUIScreen.Get<GUIScreen_GamePause>().Closing -= OnPauseScreenClosing;
    GUIScreen.Get<GUIScreen_GamePhoto>().Opening -= OnTrickShotScreenOpening;
    GUIScreen.Get<GUIScreen_GamePhoto>().Closing -= OnTrickShotScreenClosing;
    GUIScreen.Get<GUIScreen_GameDead>().SecondChanceUsed -= OnSecondChanceUsed;
    GUIScreen.Get<GUIScreen_GameDead>().Finished -= OnDeadScreenFinished;
    GUIScreen.Get<GUIScreen_GameRestart>().ReadyToRestart -= OnReadyToRestart;
    TrickShotManager.PhotoTaken -= OnPhotoTaken;
    ItemManager.ItemEquipped -= OnItemEquipped;

    GetCurrentEquipmentSet();

    UnloadAssets();
    UnloadDefaultPlayerReference();
    UnloadCurrentStartingMount();
    UnlinkLeaderboardGroup();
  }

  private void Update()
  {
    m_stateMachine.UpdateState();
  }
  /// <summary>
  /// Shares the revive counter with token revives, so the two paths together raise the price and
  /// set the flag after the fourth use.
  /// </summary>
  public void OnAdvertReviceUsed(Item_Booster AdvertReviceBooster)
  {
    AdvertReviceBooster.FreeUse();
    m_hasUsedAdvertRevice = secondChanceCount >= 3;
    GUIPiece.Get<GUIPiece_GameBooster>().Show();
    secondChanceCount ++;
  }

  /// <summary>
  /// The price rises with revives used this run: 10, 30, 80, then 150 from the fourth on, since
  /// counts above 3 keep the default.
  /// </summary>
  public int GetSecondchanceCost()
  {
    int _count = 150;
    switch (secondChanceCount)
    {
      case 0:
        _count = 10;
        break;
      case 1:
        _count = 30;
        break;
      case 2:
        _count = 80;
        break;

      case 3:
        _count = 150;
        break;
    }

    return _count;
  }

  /// <summary>
  /// Calls to this method are removed at compile time unless LOCAL_DEBUG is defined.
  /// </summary>
  [Conditional("LOCAL_DEBUG")]
  private static void LocalLog(string format, params object[] args)
  {
  }

  /// <summary>
  /// Zeroes the per-run coin and token totals kept in the save game.
  /// </summary>
  public void ResetPartSaveGameValue()
  {
    SaveGameManager.CurrentMissionTotalCoins = 0;
    SaveGameManager.CurrentMissionTotalTokens = 0;
  }


  /// <summary>
  /// Compares ascending for descending sorting and the other way otherwise; only descending lists
  /// reach it from GenerateTargetScores.
  /// </summary>
  int CompareTargetScores(TargetScore s1, TargetScore s2)
  {
    return Sorting == LeaderboardSorting.Descending ? s1.Score.CompareTo(s2.Score) : s2.Score.CompareTo(s1.Score);
  }
}
