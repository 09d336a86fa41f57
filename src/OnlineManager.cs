/*
 * Runs online tasks one at a time from a queue sorted by priority, stepping once per frame in
 * Update after Init has been called. Awake queues the server status task and the login task. A
 * successful login sets the player and then looks up friends, merging save game friends with
 * friends from linked accounts. Failing results passed to HandleRequestError can open a timed
 * block, during which dequeued tasks are aborted with ServerBlocked. A logout or a login restart
 * aborts everything queued, and listeners learn of each outcome through the public Action fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OnlineManager : MonoBehaviour
{
    /// <summary>
    /// Set by HandleRequestError when the server reports that an update is needed. Awake resets
    /// them, and nothing else here clears them.
    /// </summary>
    public static bool IsGameUpdateRequiredForLogin { get; set; }
    public static bool IsGameUpdateRequiredForScores { get; set; }

    /// <summary>
    /// Assigned in Awake, so the last instance to wake is the one used.
    /// </summary>
    public static OnlineManager Instance;

    public System.Action LoggedIn;
    public System.Action LoggedOut;
    public System.Action<OnlineClient.Result> LoginFailed;
    public System.Action AccountsChanged;
    public System.Action FriendPlayersChanged;
    public System.Action<OnlineClient.Result> NewsItemsLoaded;

    /// <summary>
    /// Starts as an empty player and is replaced through SetPlayer, which can also set it to null.
    /// </summary>
    private OnlinePlayer m_player = new OnlinePlayer();
    private OnlineClient.Result m_lastLoginError;
    private OnlineClient.Result m_lastFriendLookupError;
    private List<OnlinePlayer> m_allFriendPlayers = new List<OnlinePlayer>();
    private List<OnlinePlayer> m_saveGameFriendPlayers = new List<OnlinePlayer>();
    private List<OnlinePlayer> m_accountFriendPlayers = new List<OnlinePlayer>();
    private List<OnlineNewsItem> m_newsItems = new List<OnlineNewsItem>();
    /// <summary>
    /// The same two task objects are reused for every login, and IsLoggingIn and ProcessTasks
    /// identify them by reference.
    /// </summary>
    private OnlineTask_ServerStatus m_serverStatusTask = new OnlineTask_ServerStatus();
    private OnlineTask_Login m_loginTask = new OnlineTask_Login();
    /// <summary>
    /// At most one task runs at a time. It is cleared on the first ProcessTasks step that sees it
    /// Finished.
    /// </summary>
    private OnlineTask m_currentTask;
    /// <summary>
    /// Kept sorted by ascending Priority after each AddTask, so index 0 runs next.
    /// </summary>
    private List<OnlineTask> m_queuedTasks = new List<OnlineTask>();
    /// <summary>
    /// False from Awake until Init. Until then Update neither counts down the block nor runs tasks.
    /// </summary>
    private bool m_canProcessTasks;

    /// <summary>
    /// Each value is a number of seconds used as a request block duration.
    /// </summary>
    public const float RetryIntervalImmediate = 2f;
    public const float RetryIntervalUserNetwork = 60f;
    public const float RetryIntervalMaintenance = 60f;
    public const float RetryIntervalServerError = 60f;
    public const float RetryIntervalGameCodeException = 60f;
    public const float RetryIntervalOtherError = 60f;
    public const float DelayAfterAwake = 3f;

    /// <summary>
    /// The last player id goes to PlayerPrefs, while the name and avatar go through
    /// SaveGameManager.
    /// </summary>
    private static string LastPlayerIdKey = "last_online_player_id";
    private static string SaveGamePlayerNameKey = "online_player_name";
    private static string SaveGamePlayerAvatarKey = "online_player_avatar";

    public List<OnlineTask> QueuedTasks { get { return m_queuedTasks; } }
    public bool IsLoggedIn { get; protected set; }
    public OnlineClient.Result LastLoginError { get { return m_lastLoginError; } }
    public OnlineClient.Result LastFriendLookupError { get { return m_lastFriendLookupError; } }

    public OnlineTask CurrentTask { get { return m_currentTask; } }
    /// <summary>
    /// True only while one of the login tasks is the running task. A login still waiting in the
    /// queue does not count.
    /// </summary>
    public bool IsLoggingIn { get { return (m_currentTask == (OnlineTask)m_serverStatusTask || m_currentTask == (OnlineTask)m_loginTask); } }
    public string LastPlayerId { get { return PlayerPrefs.GetString(LastPlayerIdKey); } }
    public string PlayerName
    {
        get { return SaveGameManager.GetString(SaveGamePlayerNameKey); }
        // The value is also copied onto the current player, so the change shows without calling
        // SetPlayer again.
        set
        {
            SaveGameManager.SetString(SaveGamePlayerNameKey, value);
            if (m_player != null)
            {
                m_player.name = value;
            }
        }
    }
    public string PlayerAvatar
    {
        get { return SaveGameManager.GetString(SaveGamePlayerAvatarKey); }
        set
        {
            SaveGameManager.SetString(SaveGamePlayerAvatarKey, value);
            if (m_player != null)
            {
                m_player.avatar = value;
            }
        }
    }
    public OnlinePlayer Player { get { return m_player; } }
    public List<OnlinePlayer> FriendPlayers { get { return m_allFriendPlayers; } }
    public List<OnlineNewsItem> NewsItems { get { return m_newsItems; } }
    /// <summary>
    /// In seconds. Update counts it down with unscaled time and keeps it at 0 or above.
    /// </summary>
    public float BlockRequestsTimeRemaining { get; set; }
    public OnlineClient.Result BlockRequestsReason { get; protected set; }

    public void Init()
    {
        m_canProcessTasks = true;
    }


    /// <summary>
    /// TimeToLogin is moved even when the login task is already pending, so calling again changes
    /// its time. For example, a delay of 3 at realtime 100 gives 103. The task is queued only if it
    /// is neither running nor queued.
    /// </summary>
    public void TestLogin(float loginDelay = 0f)
    {
        m_loginTask.TimeToLogin = Time.realtimeSinceStartup + loginDelay;
        if (!HasTask(m_loginTask))
        {

            m_loginTask.Restart();
            AddTask(m_loginTask);
        }
    }

    /// <summary>
    /// Only clears the flag and queues a login, after 3 seconds by default. Tasks are not aborted
    /// and LoggedOut is not raised.
    /// </summary>
    public void TestLogout(float loginDelay = 3f)
    {
        IsLoggedIn = false;
        TestLogin(loginDelay);
    }

    public void UpdatePlayerAfterLinkingAccount(OnlineAccount account, OnlinePlayer player)
    {
        // All other accounts are unlinked when a save game account is linked,
        // so we need to relink them to the new save game account.

        if (m_player.id != player.id)
        {
            // The account that was just linked is skipped, and only accounts that are still
            // authenticated are linked again.
            foreach (OnlineAccount acc in OnlineAccount.Instances)
            {
                if (account != acc && acc.IsAuthenticated)
                {
                    acc.Link(true);
                }
            }

            SaveGameManager.Synchronise(true);
        }

        // Runs whether or not the player id changed. When the ids match, nothing is relinked or
        // synchronised.
        SetPlayer(player);
    }

    /// <summary>
    /// Removes and aborts every queued task of type T. The running task is left alone.
    /// </summary>
    public void RemoveAllTasks<T>() where T : OnlineTask
    {
        List<OnlineTask> abortedTasks = null;

        int i = 0;
        // The index advances only when nothing was removed, because RemoveAt shifts the next task
        // into slot i.
        while (i < m_queuedTasks.Count)
        {
            if (m_queuedTasks[i] is T)
            {
                if (abortedTasks == null)
                {
                    abortedTasks = new List<OnlineTask>();
                }
                abortedTasks.Add(m_queuedTasks[i]);
                m_queuedTasks.RemoveAt(i);
            }
            else
            {
                ++i;
            }
        }

        if (abortedTasks != null)
        {
            // Tasks are aborted only after they have left the queue, so their Abort handlers see a
            // queue without them.
            abortedTasks.ForEach((t) => t.Abort(OnlineClient.Result.Aborted));
        }
    }

    /// <summary>
    /// Works like the overload above, but the predicate decides which tasks go, and it is called
    /// only on tasks of type T.
    /// </summary>
    public void RemoveAllTasks<T>(Predicate<T> predicate) where T : OnlineTask
    {
        List<OnlineTask> abortedTasks = null;

        int i = 0;
        while (i < m_queuedTasks.Count)
        {
            if ((m_queuedTasks[i] is T) && predicate((T)m_queuedTasks[i]))
            {
                if (abortedTasks == null)
                {
                    abortedTasks = new List<OnlineTask>();
                }
                abortedTasks.Add(m_queuedTasks[i]);
                m_queuedTasks.RemoveAt(i);
            }
            else
            {
                ++i;
            }
        }

        if (abortedTasks != null)
        {
            abortedTasks.ForEach((t) => t.Abort(OnlineClient.Result.Aborted));
        }
    }

    public bool HasTask(OnlineTask task)
    {
        return (m_currentTask == task || m_queuedTasks.Contains(task));
    }

    /// <summary>
    /// Checks the running task first, then returns the first queued match in priority order, or
    /// null when there is none.
    /// </summary>
    public T FindTask<T>() where T : OnlineTask
    {
        if (m_currentTask is T)
        {
            return (T)m_currentTask;
        }
        return m_queuedTasks.Find(t => t is T) as T;
    }

    public T FindTask<T>(Predicate<T> predicate) where T : OnlineTask
    {
        if (m_currentTask is T && predicate((T)m_currentTask))
        {
            return (T)m_currentTask;
        }
        return m_queuedTasks.Find(t => t is T && predicate(t as T)) as T;
    }

    /// <summary>
    /// Nothing checks for duplicates, so callers such as LoadNews and TestLogin check with FindTask
    /// or HasTask first. Passing the same callback again subscribes it twice.
    /// </summary>
    public void AddTask(OnlineTask task, System.Action<OnlineTask> finishedCallback = null)
    {
        if (finishedCallback != null)
        {
            task.Finished += finishedCallback;
        }

        m_queuedTasks.Add(task);
        // List.Sort is not stable, so tasks with equal Priority may not keep the order in which
        // they were added.
        m_queuedTasks.Sort(delegate (OnlineTask a, OnlineTask b) { return a.Priority.CompareTo(b.Priority); });
    }

    public void LoadNews()
    {
        // Skips the request while a news task is running or queued, so repeated calls do not stack
        // requests.
        if (Instance.FindTask<OnlineTask_LoadNews>() == null)
        {
            Instance.AddTask(new OnlineTask_LoadNews(), OnLoadNewsFinished);
        }
    }

    /// <summary>
    /// On failure the old news list is kept, but NewsItemsLoaded is still raised with the failing
    /// result.
    /// </summary>
    void OnLoadNewsFinished(OnlineTask task)
    {
        if (task.LastResult == OnlineClient.Result.OK)
        {
            m_newsItems = ((OnlineTask_LoadNews)task).NewsItems;
        }

        if (NewsItemsLoaded != null)
        {
            NewsItemsLoaded(task.LastResult);
        }
    }

    void OnAccountLinked(OnlineAccount account)
    {
        LookupFriends();
    }

    void OnAccountUnlinked(OnlineAccount account)
    {
        LookupFriends();
    }

    /// <summary>
    /// Does nothing before login. OnLoginTaskFinished calls it after a successful login, and
    /// account link changes call it as well.
    /// </summary>
    public void LookupFriends()
    {
        if (!IsLoggedIn)
        {
            return;
        }

        LookupSaveGameFriends();
        LookupAccountFriends();
    }

    /// <summary>
    /// With no save game friends, the list is cleared and the merge redone at once, without a
    /// request.
    /// </summary>
    void LookupSaveGameFriends()
    {
        if (SaveGameManager.Friends.Count > 0)
        {
            if (Instance.FindTask<OnlineTask_LookupFriendsById>() == null)
            {
                List<string> playerIds = new List<string>(SaveGameManager.Friends.Count);
                SaveGameManager.Friends.ForEach((f) => playerIds.Add(f.id));

                Instance.AddTask(new OnlineTask_LookupFriendsById(playerIds), OnLookupFriendsByIdTaskFinished);
            }
        }
        else
        {
            m_saveGameFriendPlayers.Clear();
            CombineFriendPlayers();
        }
    }

    /// <summary>
    /// On failure the previous save game friends are kept and no change event is raised.
    /// m_lastFriendLookupError is not touched here.
    /// </summary>
    void OnLookupFriendsByIdTaskFinished(OnlineTask task)
    {
        if (task.LastResult == OnlineClient.Result.OK)
        {
            OnlineTask_LookupFriendsById findTask = (OnlineTask_LookupFriendsById)task;
            m_saveGameFriendPlayers = findTask.FriendPlayers;
            CombineFriendPlayers();
        }
    }

    void LookupAccountFriends()
    {
        if (OnlineTask_LookupAccountFriends.DoesAnyAccountHaveFriends())
        {
            if (Instance.FindTask<OnlineTask_LookupAccountFriends>() == null)
            {
                Instance.AddTask(new OnlineTask_LookupAccountFriends(), OnLookupFriendsTaskFinished);
            }
        }
        else
        {
            m_accountFriendPlayers.Clear();
            CombineFriendPlayers();
        }
    }

    /// <summary>
    /// Records the result whatever it is, so LastFriendLookupError reflects only lookups of account
    /// friends.
    /// </summary>
    void OnLookupFriendsTaskFinished(OnlineTask task)
    {
        m_lastFriendLookupError = task.LastResult;
        if (task.LastResult == OnlineClient.Result.OK)
        {
            OnlineTask_LookupAccountFriends findTask = (OnlineTask_LookupAccountFriends)task;
            m_accountFriendPlayers = findTask.FriendPlayers;
            CombineFriendPlayers();
        }
    }

    /// <summary>
    /// Account friends come first, then save game friends whose id is not already present. For
    /// example, account friends [A, B] and save game friends [B, C] give [A, B, C], with B taken
    /// from the account list. FriendPlayersChanged is raised every time, even when nothing changed.
    /// </summary>
    void CombineFriendPlayers()
    {
        m_allFriendPlayers.Clear();
        m_allFriendPlayers.AddRange(m_accountFriendPlayers);

        foreach (OnlinePlayer saveGameFriend in m_saveGameFriendPlayers)
        {
            if (m_allFriendPlayers.Find(f => f.id == saveGameFriend.id) == null)
            {
                m_allFriendPlayers.Add(saveGameFriend);
            }
        }

        if (FriendPlayersChanged != null)
        {
            FriendPlayersChanged();
        }
    }

    /// <summary>
    /// IsLoggedIn is set first because LookupFriends returns early while it is false.
    /// </summary>
    void OnLoginTaskFinished(OnlineTask task)
    {
        m_lastLoginError = task.LastResult;
        if (task.LastResult == OnlineClient.Result.OK)
        {
            IsLoggedIn = true;
            SetPlayer(m_loginTask.Player);

            if (LoggedIn != null)
            {
                LoggedIn();
            }

            LookupFriends();
        }
        else
        {
            // Login failure is handled by OnLoginTaskRestarted().
        }
    }

    /// <summary>
    /// The queue is copied and cleared before the aborts, so a task that an abort handler adds
    /// lands in the empty queue and is not aborted. The login task itself stays as the running
    /// task.
    /// </summary>
    void OnLoginTaskRestarted(OnlineTask task)
    {
        m_lastLoginError = task.LastResult;
        List<OnlineTask> queuedTasks = new List<OnlineTask>(m_queuedTasks);
        m_queuedTasks.Clear();
        queuedTasks.ForEach((t) => t.Abort(OnlineClient.Result.Aborted));

        if (LoginFailed != null)
        {
            LoginFailed(task.LastResult);
        }
    }

    /// <summary>
    /// Makes one step per frame. A finished task is cleared on one frame, and the next task starts
    /// only on the following frame. Tasks that are neither Waiting nor Finished are left running.
    /// </summary>
    void ProcessTasks()
    {
        bool requestsBlocked = (BlockRequestsTimeRemaining > 0f);

        if (m_currentTask != null)
        {
            switch (m_currentTask.Status)
            {
                // A restarted current task goes back to Waiting and is started again here on a
                // later frame.
                // The login waits out the block instead, so it is tried again after it.
                case OnlineTaskStatus.Waiting:
                    if (requestsBlocked && m_currentTask != m_loginTask)
                    {
                        m_currentTask.Abort(OnlineClient.Result.ServerBlocked);
                    }
                    else
                    {
                        m_currentTask.Start();
                    }
                    break;
                case OnlineTaskStatus.Finished:
                    m_currentTask = null;
                    break;
            }
        }
        else if (m_queuedTasks.Count > 0)
        {
            // This branch has no exception for the login task, so while requests are blocked every
            // dequeued task, login included, is aborted, one per frame.
            m_currentTask = m_queuedTasks[0];
            m_queuedTasks.RemoveAt(0);
            if (requestsBlocked)
            {
                m_currentTask.Abort(OnlineClient.Result.ServerBlocked);
            }
            else
            {
                m_currentTask.Start();
            }
        }
    }

    /// <summary>
    /// Maps a failing result to a block duration. Results in the first group neither block nor
    /// change any state.
    /// </summary>
    public void HandleRequestError(OnlineTask task)
    {
        float blockDuration = 0f;
        switch (task.LastResult)
        {
            case OnlineClient.Result.AlreadyExists:
            case OnlineClient.Result.ValidationFailed:
            case OnlineClient.Result.PlayerNotFound:
            case OnlineClient.Result.AccountNotFound:
            case OnlineClient.Result.EventNotFound:
            case OnlineClient.Result.LeaderboardNotFound:
            case OnlineClient.Result.LeaderboardClosed:
            case OnlineClient.Result.DataUnavailable:
            case OnlineClient.Result.DataConflict:
            case OnlineClient.Result.NoEffect:
            case OnlineClient.Result.ResolveLinkConflict:
            case OnlineClient.Result.AccountLogInAgain:
        case OnlineClient.Result.AccountBlocked:
        case OnlineClient.Result.AccountUpdateSSO:
        case OnlineClient.Result.AccountNoPermission:
        case OnlineClient.Result.AccountAuthoriseApp:
        case OnlineClient.Result.DNSError:
            case OnlineClient.Result.CouldNotConnect:
            case OnlineClient.Result.RequestCanceled:
            case OnlineClient.Result.Aborted:
            case OnlineClient.Result.OK:
            case OnlineClient.Result.InProgress:
                break;

            case OnlineClient.Result.NotLoggedIn:
                // HandleLoggedOut aborts m_currentTask directly, so this path needs a running task
                // whenever the player is logged in.
                if (IsLoggedIn)
                {
                    HandleLoggedOut();
                }
                // If any task other than the login itself fails with NotLoggedIn, the login is
                // restarted and queued, and the method returns without setting a block.
                if (task != m_loginTask)
                {
                    m_loginTask.Restart();
                    AddTask(m_loginTask);
                    return;
                }
                break;

            case OnlineClient.Result.SendError:
            case OnlineClient.Result.ReceiveError:
            case OnlineClient.Result.WebClientPending:
            case OnlineClient.Result.OtherWebException:
                blockDuration = RetryIntervalUserNetwork;
                break;

            case OnlineClient.Result.Maintenance:
                blockDuration = RetryIntervalMaintenance;
                break;

            case OnlineClient.Result.ServerError:
            case OnlineClient.Result.UnexpectedResponse:
                blockDuration = RetryIntervalServerError;
                break;

            case OnlineClient.Result.GameCodeException:
                blockDuration = RetryIntervalGameCodeException;
                break;

            case OnlineClient.Result.GameUpdateRequiredForLogin:
                OnlineManager.IsGameUpdateRequiredForLogin = true;
                break;

            case OnlineClient.Result.GameUpdateRequiredForScores:
                OnlineManager.IsGameUpdateRequiredForScores = true;
                break;

            // Any result not listed above blocks for RetryIntervalOtherError seconds.
            default:
                blockDuration = RetryIntervalOtherError;
                break;
        }

        // A block can only be lengthened, never shortened. For example, with 20 seconds left a
        // ServerError raises it to 60 and records ServerError as the reason. With 80 seconds left
        // nothing changes, and the earlier reason stays.
        if (task.LastResult != OnlineClient.Result.OK &&
            blockDuration > 0 &&
            BlockRequestsTimeRemaining < blockDuration)
        {
            BlockRequestsTimeRemaining = Mathf.Max(blockDuration, BlockRequestsTimeRemaining);
            BlockRequestsReason = task.LastResult;
        }
    }

    /// <summary>
    /// Aborts the running task and all queued tasks, then raises LoggedOut. IsLoggedIn is not
    /// changed here.
    /// </summary>
    void HandleLoggedOut()
    {
        m_currentTask.Abort(OnlineClient.Result.Aborted);
        m_currentTask = null;
        List<OnlineTask> queuedTasks = new List<OnlineTask>(m_queuedTasks);
        m_queuedTasks.Clear();
        queuedTasks.ForEach((t) => t.Abort(OnlineClient.Result.Aborted));

        if (LoggedOut != null)
        {
            LoggedOut();
        }
    }

    /// <summary>
    /// Stores the player id as the last player id. The player's name and avatar are replaced by the
    /// locally saved values. A null player clears m_player and leaves PlayerPrefs alone.
    /// </summary>
    public void SetPlayer(OnlinePlayer player)
    {
        m_player = player;

        if (player != null)
        {
            PlayerPrefs.SetString(LastPlayerIdKey, player.id);
            player.name = PlayerName;
            player.avatar = PlayerAvatar;
        }
    }

    void Awake()
    {
        Instance = this;
        IsLoggedIn = false;
        BlockRequestsTimeRemaining = 0f;
        BlockRequestsReason = OnlineClient.Result.OK;
        IsGameUpdateRequiredForLogin = false;
        IsGameUpdateRequiredForScores = false;
        m_lastLoginError = OnlineClient.Result.InProgress;
        m_lastFriendLookupError = OnlineClient.Result.InProgress;

        // These handlers are attached once, here, and the login task object is reused, so every
        // later login reports through them.
        m_loginTask.Finished += OnLoginTaskFinished;
        m_loginTask.Restarted += OnLoginTaskRestarted;

        OnlineAccount.Linked += OnAccountLinked;
        OnlineAccount.Unlinked += OnAccountUnlinked;

        // Which of these two runs first is decided by the Priority sort in AddTask, not by the
        // order of these calls.
        AddTask(m_serverStatusTask);
        AddTask(m_loginTask);

        // Tasks stay queued and the block does not count down until Init turns processing on.
        m_canProcessTasks = false;
    }

    void Update()
    {
        if (m_canProcessTasks)
        {
            // Uses unscaled time, so the block ends on schedule even when the game's time scale is
            // changed or set to zero.
            BlockRequestsTimeRemaining = Mathf.Max(0f, BlockRequestsTimeRemaining - Time.unscaledDeltaTime);
            ProcessTasks();
        }
    }
}
