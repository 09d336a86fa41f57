/*
 * A distance mission that scores the distance travelled each frame and runs a set of fail
 * challenges alongside. The run ends as soon as any fail challenge completes or its instance is
 * gone, and all fail challenge instances are destroyed when the mission stops.
 */
using System.Collections.Generic;
using UnityEngine;

public class Mission_DistanceChallenge : Mission_Singleplayer
{
    public Challenge[] failChallenges;

    /// <summary>
    /// Distance at the previous update, reset to 0 at start so the first delta is measured from the
    /// start.
    /// </summary>
    float m_lastDistance;

    List<Challenge> m_challengeInstances = new List<Challenge>();

    public override bool ShowDistanceSigns { get { return true; } }

    public override bool ShowBestDistanceSign { get { return true; } }

    public override LeaderboardUnits Units { get { return LeaderboardUnits.Metre; } }

    protected override void OnStartMission()
    {
        base.OnStartMission();

        m_lastDistance = 0f;

        foreach(var failChallenge in failChallenges)
        {
            var challenge = InstantiateChallenge(failChallenge, false);
            m_challengeInstances.Add(challenge);
        }
    }

    protected override void OnStopMission(StopMissionResult result)
    {
        foreach(var challenge in m_challengeInstances)
        {
            DestroyChallenge(challenge);
        }

        m_challengeInstances.Clear();

        base.OnStopMission(result);
    }

    protected override void OnUpdateMission()
    {
        // Only the frame's delta is added; going from 118 to 120.5 adds 2.5.
        float distance = CurrentDistance - m_lastDistance;
        m_lastDistance = CurrentDistance;

        AddScoreFloat(distance);

        foreach(var challenge in m_challengeInstances)
        {
            // A destroyed instance counts as failed, like a completed one; one hit is enough to
            // finish, so the loop stops there.
            if(!challenge || challenge.CompletionRatio >= 1f)
            {
                Finish();
                break;
            }
        }
    }
}
