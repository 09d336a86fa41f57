/*
 * Owns the mission prefabs (main, event and multiplayer lists) and keeps exactly one live Mission
 * instance parented under itself, swapping it behind a screen fade. Start registers save records,
 * medals and leaderboards for every prefab, and Load then restores the saved main mission. Online
 * events are fetched through an online task; a successful fetch is cached to disk with a UTC
 * stamp, and that cache is reused on connection failures while it is fresh. Subscribers to
 * EventsLoaded hear the outcome of every fetch attempt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class MissionManager : Singleton<MissionManager>
{
    public List<Mission> mainMissions;
    public List<Mission> eventMissions;
    public List<Mission_Multiplayer> multiplayerMissions;
    public Mission creditsMission;

    /// <summary>
    /// Raised at the end of each finished event-load task, including failed ones, with the current
    /// Events list and the task result.
    /// </summary>
    public Action<List<OnlineEvent>, OnlineClient.Result> EventsLoaded;

    const string CurrentMainMissionKey = "current_mission";

    DateTime m_eventsDate;
    /// <summary>
    /// Name of the mission whose fade-out is in progress; empty or null means no load is pending.
    /// IsLoadingMission reads it.
    /// </summary>
    string m_loadingMissionName;
    Mission m_currentMainMission;

    public int offlineEventExpiryHours = 24;

    public Mission CurrentMainMission
    {
        get { return m_currentMainMission; }
    }

    string EventsFilePath
    {
        get { return Path.Combine(FileManager.Instance.LocalDocumentsPath, "events.dat"); }
    }

    public List<OnlineEvent> Events { get; private set; }

    public bool IsLoadingMission
    {
        get { return !String.IsNullOrEmpty(m_loadingMissionName); }
    }

    public void Load()
    {
        // Costs are refreshed before the Unlocked check below.
        mainMissions.ForEach(m => m.RefreshCurrentCost());

        // The saved profile string holds a prefab name; no match leaves the field null.
        m_currentMainMission = mainMissions.Find(m => m.name == SaveGameManager.GetProfileString(CurrentMainMissionKey));

        // Falls back to the first main mission when the saved one is missing or locked, and writes
        // it back so the profile stays consistent. mainMissions must not be empty.
        if(!m_currentMainMission || !m_currentMainMission.Unlocked)
        {
            m_currentMainMission = mainMissions[0];
            SaveGameManager.SetProfileString(CurrentMainMissionKey, m_currentMainMission.name);
        }

        // Builds the instance directly with no fade and without calling Begin.
        CreateMissionInstance(m_currentMainMission);
    }

    public void SelectMainMission(Mission mission)
    {
        // Only members of mainMissions can become the saved current mission.
        if(!mainMissions.Contains(mission))
        {
            return;
        }

        AnalyticsManager.SendEvent("select_location", "name", mission.MissionId);

        m_currentMainMission = mission;

        SaveGameManager.SetProfileString(CurrentMainMissionKey, m_currentMainMission.name);

        // Not temporary, unlike missions started through StartTemporaryMission.
        StartMission(m_currentMainMission, false);
    }

    public bool StartMultiplayerMission(string missionName)
    {
        var mission = multiplayerMissions.Find(m => m.name == missionName);

        if(mission)
        {
            Singleton<GUIWorldHub>.Instance.HideTitleModel();
            StartTemporaryMission(mission);
            return true;
        }

        return false;
    }

    public void StartTemporaryMission(Mission mission)
    {
        StartMission(mission, true);
    }

    /// <summary>
    /// While a fade is pending, any further request is dropped, whichever mission it names.
    /// </summary>
    void StartMission(Mission mission, bool isTemporary)
    {
        if(IsLoadingMission)
        {
            if(mission.name == m_loadingMissionName)
            {
                return;
            }
            return;
        }

        m_loadingMissionName = mission.name;

        // The swap happens inside the fade callback, so the old instance stays on screen until the
        // fade completes. IsTemporary is set before Begin so the mission sees it when it starts.
        ScreenTransitionManager.Instance.FadeOut(() =>
            {
                CreateMissionInstance(mission);

                m_loadingMissionName = String.Empty;
                Mission.Instance.IsTemporary = isTemporary;
                Mission.Instance.Begin();
            }, mission.transitionName);
    }

    void CreateMissionInstance(Mission mission)
    {
        // Reselecting the mission already live keeps that instance and skips the select sound.
        if(Mission.Instance)
        {
            if(Mission.Instance.name == mission.name)
            {
                return;
            }
            Destroy(Mission.Instance.gameObject);
        }

        var instance = Instantiate(mission) as Mission;

        // Unity appends "(Clone)" to instantiated names; restoring the prefab name keeps the name
        // comparison above and the name-keyed save lookups working.
        instance.name = mission.name;
        instance.transform.parent = transform;
        instance.OnInstantiated();

        SoundManager.Instance.PlaySound(mission.selectSound, SoundGroup.UI);
    }

    /// <summary>
    /// Counts finalised medals of this name, keyed by event Id for loaded events and by prefab name
    /// for main missions. Each finalised entry adds one, so two events and one main mission
    /// finalised give 3.
    /// </summary>
    public int GetMedalCount(string medalName)
    {
        int count = 0;

        foreach(var evt in Events)
        {
            if(SaveGameManager.GetMedalIsFinalised(evt.Id, medalName))
            {
                ++count;
            }
        }

        foreach(var m in mainMissions)
        {
            if(SaveGameManager.GetMedalIsFinalised(m.name, medalName))
            {
                ++count;
            }
        }

        return count;
    }

    /// <summary>
    /// Runs from Start, after Awake.
    /// </summary>
    public void InitMissionData()
    {
        mainMissions.ForEach(m =>
            {
                InitMissionData(m);
            });

        eventMissions.ForEach(m =>
            {
                InitMissionData(m);
            });

        multiplayerMissions.ForEach(m =>
            {
                InitMissionData(m);
            });
    }

    public void LoadEvents()
    {
        // At most one event-load task is queued at a time; a second call while one exists does
        // nothing.
        if(OnlineManager.Instance.FindTask<OnlineTask_LoadEvents>() == null)
        {
            OnlineManager.Instance.AddTask(new OnlineTask_LoadEvents(), OnLoadEventsTaskFinished);
        }
    }

    /// <summary>
    /// Exceptions anywhere in handling are swallowed so EventsLoaded still fires. Results other
    /// than OK and the two connection errors leave Events as it was.
    /// </summary>
    void OnLoadEventsTaskFinished(OnlineTask task)
    {
        try
        {
            switch(task.LastResult)
            {
                case OnlineClient.Result.OK:
                    {
                        var eventDataList = (ArrayList)task.ResultObj;

                        // Stamped before saving so the cache file records this fetch time.
                        m_eventsDate = DateTime.UtcNow;

                        SaveEventsFromArray(eventDataList);
                        LoadEventsFromArray(eventDataList);
                    }
                    break;

                case OnlineClient.Result.DNSError:
                case OnlineClient.Result.CouldNotConnect:
                    {
                        var filePath = EventsFilePath;
                        if(File.Exists(filePath))
                        {
                            var json = File.ReadAllText(filePath, Encoding.UTF8);
                            var rootData = json.hashtableFromJson();

                            var date = rootData.GetDate("date");
                            // The stored date was stamped with UtcNow, so the age is taken in UTC too.
                            var timeSpan = DateTime.UtcNow - date;
                            // With offlineEventExpiryHours at 24, a cache stamped 20 hours ago is
                            // loaded, and one stamped 30 hours ago empties Events.
                            if(timeSpan.TotalHours <= offlineEventExpiryHours)
                            {
                                LoadEventsFromArray(rootData.GetArrayList("events"));
                                // The cache's own date is kept, not the current time.
                                m_eventsDate = date;
                            }
                            else
                            {
                                // Cached events are too old
                                Events.Clear();
                            }
                        }
                        break;
                    }
            }
        }
        catch(Exception)
        {
        }

        if(EventsLoaded != null)
        {
            EventsLoaded(Events, task.LastResult);
        }
    }

    void SaveEventsFromArray(ArrayList eventDataList)
    {
        try
        {
            var rootData = new Hashtable();

            // Writes JSON holding the fetch date and the raw event array, the format the offline
            // branch reads back.
            rootData.SetDate("date", m_eventsDate);
            rootData["events"] = eventDataList;

            File.WriteAllText(EventsFilePath, rootData.toJson(), Encoding.UTF8);
        }
        catch(Exception)
        {
        }
    }

    void LoadEventsFromArray(ArrayList eventDataList)
    {
        // Events is rebuilt from scratch on each load.
        Events.Clear();

        foreach(Hashtable eventData in eventDataList)
        {
            var evt = new OnlineEvent();

            evt.FromHashtable(eventData);

            // Events whose Mission does not resolve are dropped.
            if(evt.Mission)
            {
                Events.Add(evt);
            }
        }
    }

    void InitMissionData(Mission missionPrefab)
    {
        var missionId = missionPrefab.MissionId;

        // Save records are keyed by MissionId.
        SaveGameManager.CreateMission(missionId, missionPrefab.Units, missionPrefab.Sorting);

        foreach(var medal in missionPrefab.medals)
        {
            SaveGameManager.CreateMedal(missionId, medal.name);
        }

        if(missionPrefab.HasLeaderboard)
        {
            Singleton<LeaderboardManager>.Instance.AddLeaderboardGroup(missionId, missionPrefab);
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // Created in Awake so Events is never null when GetMedalCount or the event handlers run.
        Events = new List<OnlineEvent>();
    }

    void Start()
    {
        InitMissionData();
    }
}
