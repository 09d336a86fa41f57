/*
 * Runs a distance race against a fixed clock. Each frame the distance gained since the last frame
 * is added to the score, and the mission finishes when gameBaseDuration runs out, with the
 * remaining time shown on the timer piece.
 */
using UnityEngine;

public class Mission_TimeTrial : Mission_Singleplayer
{
    public float gameBaseDuration = 60.0f;

    float m_lastDistance;
    float m_gameTime;

    public override bool ShowDistanceSigns {
        get { return false; }
    }

    public override bool ShowBestDistanceSign {
        get { return true; }
    }

    public override LeaderboardUnits Units {
        get { return LeaderboardUnits.Metre; }
    }

    protected override void OnStartMission ()
    {
        base.OnStartMission ();

        m_lastDistance = 0.0f;
        m_gameTime = gameBaseDuration;
    }

    protected override void OnStopMission (StopMissionResult result)
    {
        GUIPiece.Get<GUIPiece_GameTimer>().Hide();
        base.OnStopMission (result);
    }

    protected override void OnUpdateMission ()
    {
        // Only the change in CurrentDistance is scored, so m_lastDistance must start at 0. For
        // example, moving from 10.6 to 11.3 sends 0.7 to the fractional carry.
        float distanceTravelled = CurrentDistance - m_lastDistance;
        m_lastDistance = CurrentDistance;
        AddScoreFloat(distanceTravelled);

        // Distance is scored before the time check, so movement in the frame that ends the trial
        // still counts.
        m_gameTime -= Time.deltaTime;
        if (m_gameTime <= 0.0f)
        {
            Finish();
        }
        else
        {
            GUIPiece.Get<GUIPiece_GameTimer>().SetTime(m_gameTime, true);
        }
    }

    protected override void OnGameScreenOpening (GUIScreen screen)
    {
        base.OnGameScreenOpening (screen);
        GUIPiece.Get<GUIPiece_GameTimer>().Show();
    }
}
