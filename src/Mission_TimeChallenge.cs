/*
 * Runs a survival mode scored in elapsed time, adding 1000 score per second. A threat is spawned
 * relative to the start position when the player spawns, and the mission finishes as soon as any
 * fail challenge completes. Challenge instances are created from failChallenges at start and
 * destroyed at stop.
 */
using UnityEngine;
using System.Collections.Generic;

public class Mission_TimeChallenge : Mission_Singleplayer
{
    public Challenge[] failChallenges;
    public float threatStartDistance = -200.0f;

    List<Challenge> m_challengeInstances = new List<Challenge>();

    public override bool ShowDistanceSigns {
        get { return false; }
    }

    public override bool ShowBestDistanceSign {
        get { return false; }
    }

    public override LeaderboardUnits Units {
        get { return LeaderboardUnits.Second; }
    }

    protected override void OnStartMission ()
    {
        base.OnStartMission ();

        foreach (Challenge c in failChallenges)
        {
            Challenge inst = InstantiateChallenge(c, false);
            m_challengeInstances.Add(inst);
        }
    }

    protected override void OnStopMission (StopMissionResult result)
    {
        foreach (Challenge c in m_challengeInstances)
        {
            DestroyChallenge(c);
        }
        // Clearing the list stops a later start from adding to, or destroying again, the old
        // instances.
        m_challengeInstances.Clear();

        base.OnStopMission (result);
    }

    protected override void OnUpdateMission ()
    {
        // The score counts milliseconds through the fractional carry. For example, a 0.0167 s
        // frame gives 16.7, which adds 16 and carries 0.7.
        AddScoreFloat(Time.deltaTime * 1000.0f);

        // Check if any challenges are complete
        foreach (Challenge c in m_challengeInstances)
        {
            // A challenge that has become null ends the mission, as does one with CompletionRatio
            // at 1 or above. The break stops Finish being called twice in one frame.
            if (c == null || c.CompletionRatio >= 1.0f)
            {
                Finish();
                break;
            }
        }
    }

    protected override void InvokeSpawnPlayer ()
    {
        base.InvokeSpawnPlayer ();
        // The threat is placed threatStartDistance along x from StartPos, so the default of -200
        // puts it 200 units below StartPos.x.
        Location.Instance.SpawnThreat(StartPos.x + threatStartDistance);
    }
}
