/*
 * Runs the credits as a mission: entry prefabs are spawned on the ground ahead of the camera at
 * spaced x positions and destroyed once they fall far enough behind it. When every entry has
 * spawned and been culled, or the player dies, the mission finishes and opens the credits screen
 * instead of the usual stop handling. Score, powerups, distance signs and restart are all turned
 * off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Mission_Credits : Mission
{
    [Serializable]
    public class Entry
    {
        public GameObject prefab;
        /// <summary>
        /// Gap in x from the previous entry's spawn position; the first entry's offset is not used.
        /// </summary>
        public int offset;
        /// <summary>
        /// Second ground sample is taken this far ahead of the spawn point.
        /// </summary>
        public int radius = 20;
    }

    [Header("Credits")]
    public Entry[] entries;

    int m_nextEntryIndex;
    /// <summary>
    /// Starts at 0, so the first entry spawns on the first frame whose spawn point is at x &gt;= 0
    /// and passes the ground checks.
    /// </summary>
    int m_nextSpawnPos;

    public int spawnDistance = 100;
    public int cullDistance = 100;
    public float heightOffset = 20f;
    public float depthOffset = -10f;
    public float maxSlope = 45f;

    List<GameObject> m_entryInstances = new List<GameObject>();

    public override int Score { get { return 0; } }
    public override bool IsMultiplayer { get { return false; } }
    public override bool EnablePowerups { get { return false; } }
    public virtual bool AllowStuntPoints { get { return false; } }
    public override bool ShowDistanceSigns { get { return false; } }
    public override bool ShowBestDistanceSign { get { return false; } }
    public override bool AllowRestart { get { return false; } }

    protected override void OnStartMission()
    {
        m_nextEntryIndex = 0;
        m_nextSpawnPos = 0;
    }

    protected override void OnStopMission(StopMissionResult result)
    {
        GUIPiece.Get<GUIPiece_GameNotification>().Hide();
        GUIPiece.Get<GUIPiece_GameScore>().Hide();

        foreach(var entryInstance in m_entryInstances)
        {
            Destroy(entryInstance);
        }
        m_entryInstances.Clear();

        // A normal finish shows the credits screen; other results take the base path.
        if(result == StopMissionResult.Finish)
        {
            GUIScreenManager.SetScreens(GUIScreen.Get<GUIScreen_GameCredits>());
        }
        else
        {
            base.OnStopMission(result);
        }
    }

    protected override void OnUpdateMission()
    {
        UpdateSpawning();

        // Waits for spawned entries to be culled as well, so the last one scrolls off before
        // finishing.
        if(m_nextEntryIndex >= entries.Length &&
            m_entryInstances.Count == 0)
        {
            Finish();
        }
    }

    protected override void OnPauseMission()
    {
        if(GUIScreen.Get<GUIScreen_Game>().IsOpen)
        {
            GUIScreenManager.PushScreen<GUIScreen_GamePause>();
        }
    }

    protected override void OnResumeMission()
    {
        if(GUIScreen.Get<GUIScreen_GamePause>().IsOpen)
        {
            GUIScreenManager.PopScreen();
        }
    }

    protected override void OnGameLoaded()
    {
        InvokeSpawnPlayer();
    }

    protected override void OnPlayerSpawned()
    {
        GUIScreenManager.SetScreen<GUIScreen_Game>();
    }

    protected override void OnPlayerKilled()
    {
        Finish();
    }

    protected override void OnGameScreenOpening(GUIScreen screen)
    {
        base.OnGameScreenOpening(screen);
    }

    void UpdateSpawning()
    {
        var rightPosX = MainCamera.Instance.GetCameraRightPosX();

        var leftPosX = MainCamera.Instance.GetCameraLeftPosX(transform.position.z);

        // Update cull list

        var instanceIndex = 0;

        while(instanceIndex < m_entryInstances.Count)
        {
            var entryInstance = m_entryInstances[instanceIndex];

            // Cull when the entryInstance goes behind the camera
            var distance = leftPosX - Mathf.FloorToInt(entryInstance.transform.position.x);

            if(distance > cullDistance)
            {
                Destroy(entryInstance);
                // The index is not advanced after removal, because the next element shifts into
                // this slot.
                m_entryInstances.RemoveAt(instanceIndex);
            }
            else
            {
                ++instanceIndex;
            }
        }

        // Update spawning

        if(m_nextEntryIndex < entries.Length)
        {
            // Spawn point sits spawnDistance beyond the camera's right edge; rightPosX 500 and
            // spawnDistance 100 give 600.
            var nextPos = rightPosX + spawnDistance;

            if(nextPos >= m_nextSpawnPos)
            {
                var entry = entries[m_nextEntryIndex];

                // Cave and missing-ground cases skip this frame without advancing, so the same
                // entry is retried as the camera moves on.
                if(!PhysicsManager.Instance.IsPositionInOrAboveCave(nextPos))
                {
                    float groundHeight = 0f;

                    if(PhysicsManager.Instance.GetGroundHeight(nextPos + entry.radius, ref groundHeight))
                    {
                        float positionHeight = 0f;
                        PhysicsManager.Instance.GetGroundHeight(nextPos, ref positionHeight);

                        var instanceRotation = Quaternion.identity;

                        // Averaging the two ground samples lays the entry between them on a slope.
                        var instanceHeight = (positionHeight + groundHeight) * 0.5f;

                        var instancePosition = new Vector3(nextPos, instanceHeight + heightOffset, depthOffset);

                        var entryInstance = Instantiate(entry.prefab, instancePosition, instanceRotation) as GameObject;

                        m_entryInstances.Add(entryInstance);

                        ++m_nextEntryIndex;

                        // Determine the next entry position

                        if(m_nextEntryIndex < entries.Length)
                        {
                            // With nextPos 600 and the next entry's offset 50, the next spawn
                            // waits until the spawn point reaches 650.
                            m_nextSpawnPos = nextPos + entries[m_nextEntryIndex].offset;
                        }
                    }
                }
            }
        }
    }
}
