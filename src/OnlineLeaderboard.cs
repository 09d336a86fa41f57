/*
 * Loads one leaderboard, with friends or global scope, from the KTPlayLeaderboard service, with
 * GUIScreenManager as the host. The reply goes through the screen manager's shared callback into
 * LeaderBoardFromKTBack. That method turns the paginator's users into hashtables and hands them to
 * a new OnlineTask_LoadLeaderboard. The task's Finished event reaches
 * OnLoadLeaderboardTaskFinished, which stores the entries and the sorting, sets IsLoaded and
 * reports to the onLoaded callback given at construction. ClearCachedData drops the client cache
 * for ListUrl and marks the board as not loaded.
 */
using KTPlayLeaderboard;


using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class OnlineLeaderboard : ILeaderboard
{
    /// <summary>
    /// Concatenating onto an empty string turns a null result from GetKTLeaderBoardID into an empty
    /// string, so the IsNullOrEmpty check in LoadFromKT also catches a missing mapping.
    /// </summary>
    string leaderboardId
    {
        get
        {
            string lb_id = string.Empty;
            lb_id =lb_id+ GameTools.GetKTLeaderBoardID(m_id);
            return lb_id;
        }
    }
    /// <summary>
    /// Holds the last paginator received, which is null when the reply carried none.
    /// </summary>
    private KTLeaderboardPaginator KTPaginator;
    public KTLeaderboardPaginator GetKTKTPaginator()
    {
        return KTPaginator;
    }
    private string m_id;
    private LeaderboardScope m_scope;
    private List<OnlineLeaderboardEntry> m_entries = new List<OnlineLeaderboardEntry>();
    private Action<OnlineLeaderboard, OnlineClient.Result> m_onLoaded;
    private LeaderboardUnits m_units;
    private LeaderboardSorting m_sorting;

    public OnlineLeaderboard()
    {
    }

    /// <summary>
    /// This is the constructor to use for a board that will be loaded or cached. The parameterless
    /// one leaves m_id null, and ListUrl calls ToString on it.
    /// </summary>
    public OnlineLeaderboard(string id, LeaderboardUnits units, LeaderboardScope scope, Action<OnlineLeaderboard, OnlineClient.Result> onLoaded)
    {
        m_id = id;
        m_units = units;
        m_scope = scope;
        m_onLoaded = onLoaded;

        IsLoaded = false;
    }

    public string Id { get { return m_id; } }
    public LeaderboardScope Scope { get { return m_scope; } }
    public LeaderboardUnits Units { get { return m_units; } }
    public LeaderboardSorting Sorting { get { return m_sorting; } }
    public int EntryCount { get { return m_entries.Count; } }
    /// <summary>
    /// For example, id "7" with Friends scope gives "/scores/list/friends?lb_id=7". Every scope
    /// other than Friends gives "global". The same string is the cache key in ClearCachedData and
    /// is passed to the load task.
    /// </summary>
    public string ListUrl { get { return "/scores/list/" + (m_scope == LeaderboardScope.Friends ? "friends" : "global") + "?lb_id=" + m_id.ToString(); } }
    public bool IsLoaded { get; private set; }
    /// <summary>
    /// Throws ArgumentOutOfRangeException for an index outside 0 to EntryCount - 1.
    /// </summary>
    public ILeaderboardEntry GetEntry(int index) { return m_entries[index]; }
    public ILeaderboardEntry FindEntry(Predicate<OnlineLeaderboardEntry> func) { return m_entries.Find(func); }

    public void ForEach(Action<ILeaderboardEntry> action)
    {
        foreach (ILeaderboardEntry e in m_entries)
        {
            action(e);
        }
    }

    public void Load()
    {
        LoadFromKT();
    }

    /// <summary>
    /// On failure the previous entries, sorting and IsLoaded stay as they were, but onLoaded is
    /// still called with the failing result.
    /// </summary>
    void OnLoadLeaderboardTaskFinished(OnlineTask task)
    {
        if (task.LastResult == OnlineClient.Result.OK)
        {
            OnlineTask_LoadLeaderboard loadTask = (OnlineTask_LoadLeaderboard)task;
            m_entries = loadTask.Entries;
            m_sorting = loadTask.Sorting;
            IsLoaded = true;
        }

        if (m_onLoaded != null)
        {
            m_onLoaded(this, task.LastResult);
        }
    }

    /// <summary>
    /// Only the exact, case-sensitive "ASC" gives Ascending. Null, empty, "asc" or any other text
    /// gives Descending.
    /// </summary>
    public static LeaderboardSorting ParseLeaderboardSorting(string val)
    {
        if (!string.IsNullOrEmpty(val) && val == "ASC")
        {
            return LeaderboardSorting.Ascending;
        }
        return LeaderboardSorting.Descending;
    }

    /// <summary>
    /// Only the flag is reset. m_entries is kept, so EntryCount and GetEntry still return the old
    /// rows until the next successful load.
    /// </summary>
    public void ClearCachedData()
    {
        OnlineClient.Instance.ClearCacheUrl(ListUrl);
        IsLoaded = false;
    }

    private void LoadFromKT()
    {
        // When there is no mapped id, no request is sent and onLoaded is never called.
        if (string.IsNullOrEmpty(leaderboardId))
        {
            return;
        }

        // Scopes other than Friends and Global send nothing, so onLoaded is not called for them
        // either.
        switch (m_scope)
        {
            case LeaderboardScope.Friends:
                KTPlayLeaderboard.KTPlayLeaderboard.FriendsLeaderboard(leaderboardId, 0, 20, GUIScreenManager.Instance, OnLeaderBoardFromKT);
                break;
            case LeaderboardScope.Global:
                KTPlayLeaderboard.KTPlayLeaderboard.GlobalLeaderboard(leaderboardId, 0, 20, GUIScreenManager.Instance, OnLeaderBoardFromKT);
                break;
            default:
                break;
        }
    }

    // The screen manager holds one shared callback, so each board points it at itself when its own
    // result arrives, and two boards loading at the same time each get their own result.
    void OnLeaderBoardFromKT(KTLeaderboardPaginator paginator, KTError error)
    {
        GUIScreenManager.Instance.CallLeaderBoardBack =LeaderBoardFromKTBack;
        GUIScreenManager.Instance.OnLeaderBoardFromKT(paginator, error);
    }

    /// <summary>
    /// Wraps the service reply in the same task type used for server loads, so
    /// OnLoadLeaderboardTaskFinished handles both sources in the same way.
    /// </summary>
    void LeaderBoardFromKTBack(OnlineClient.Result result, KTLeaderboardPaginator paginator)
    {
        OnlineTask_LoadLeaderboard task = new OnlineTask_LoadLeaderboard(this.Id, this.m_scope, this.ListUrl);
        // The handler is attached before OnRequestFinishedFromKT is called at the end of this
        // method, so the finish is not missed.
        task.Finished += OnLoadLeaderboardTaskFinished;
        KTPaginator = paginator;
        Hashtable data = new Hashtable();
        // With a null paginator the hashtable stays empty, and the task receives the result with
        // no scores and no sorting.
        if (paginator!=null)
        {
        
        ArrayList scores = LeadboardScoreData(paginator.items);
        // The service reply carries no sort order here, so Descending is stored as lb_sorting. On
        // success it comes back through the task's Sorting.
        m_sorting = LeaderboardSorting.Descending;
        data.Add("lb_sorting", m_sorting);
        data.Add("scores", scores);
        }
        task.OnRequestFinishedFromKT(result, data, null);
    }

    /// <summary>
    /// Every element of users must be a KTUser, or the cast in the foreach throws
    /// InvalidCastException. The keys match those that OnlineLeaderboardEntry reads, with rank
    /// added.
    /// </summary>
    private ArrayList LeadboardScoreData(ArrayList users)
    {
        ArrayList array = new ArrayList();
        int count = users.Count;
        foreach (KTPlayLeaderboard.KTUser ktUser in users)
        {
            Hashtable data = new Hashtable();
            data.Add("player_avatar", ktUser.headerUrl);
            data.Add("player_id", ktUser.userId);
            data.Add("player_name", ktUser.nickname);
            double score = 0;
            // The service gives the score as a string. For example, "1500" becomes 1500.0, while
            // text that does not parse, such as "abc", becomes 0.
            data.Add("score", (double.TryParse(ktUser.score, out score ) ? score : 0));
            data.Add("rank", ktUser.rank);
            array.Add(data);
        }
        return array;
    }

    private ArrayList TestKTData()
    {
        ArrayList array = new ArrayList();
        Hashtable data1 = new Hashtable();
        data1.Add("player_avatar", "4552");
        data1.Add("player_id", "adfa");
        data1.Add("player_name","aaaaaaa");
        data1.Add("score", (double)50000);
        array.Add(data1);

        Hashtable data2 = new Hashtable();
        data2.Add("player_avatar", "8823");
        data2.Add("player_id", "iup");
        data2.Add("player_name", "hhgj");
        data2.Add("score", (double)40000);
        array.Add(data2);

        Hashtable data3 = new Hashtable();
        data3.Add("player_avatar", "04553");
        data3.Add("player_id", "sfdsf");
        data3.Add("player_name", "erwt");
        data3.Add("score", (double)30000);
        array.Add(data3);

        Hashtable data4 = new Hashtable();
        data4.Add("player_avatar", "920473");
        data4.Add("player_id", "rwrwr");
        data4.Add("player_name", "reqw");
        data4.Add("score", (double)20000);
        array.Add(data4);

        Hashtable data5 = new Hashtable();
        data5.Add("player_avatar", "65410");
        data5.Add("player_id", "qerr");
        data5.Add("player_name", "eae");
        data5.Add("score", (double)10000);
        array.Add(data5);


        return array;
    }

}
