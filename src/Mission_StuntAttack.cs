/*
 * Runs a timed stunt mode. It enables stunt points, temporarily caps the combo at maxCombo, counts
 * down gameDuration on the timer piece, and finishes the mission when the time runs out.
 */
using UnityEngine;

public class Mission_StuntAttack : Mission_Singleplayer
{
    public float gameDuration = 60.0f;
    public int maxCombo = 12;

    float m_gameTimer;
    int m_oldMaxCombo;

    public override bool ShowDistanceSigns {
        get { return false; }
    }

    public override bool ShowBestDistanceSign {
        get { return false; }
    }

    public override bool AllowStuntPoints {
        get { return true; }
    }

    protected override void OnStartMission ()
    {
        base.OnStartMission ();
        m_gameTimer = gameDuration;
        // The temporary cap is cleared in OnStopMission before the base stop unhooks the stunt
        // events.
        Singleton<StuntManager>.Instance.SetTemporaryMaxCombo(maxCombo);
    }

    protected override void OnStopMission (StopMissionResult result)
    {
        Singleton<StuntManager>.Instance.ClearTemporaryMaxCombo();
        GUIPiece.Get<GUIPiece_GameTimer>().Hide();
        base.OnStopMission (result);
    }

    protected override void OnUpdateMission ()
    {
        // The countdown uses scaled frame time and does not call the base update. Once it reaches
        // zero, Finish is called instead of showing a zero or negative time.
        m_gameTimer -= Time.deltaTime;
        if (m_gameTimer <= 0.0f)
        {
            Finish();
        }
        else
        {
            GUIPiece.Get<GUIPiece_GameTimer>().SetTime(m_gameTimer, true);
        }
    }

    protected override void OnGameScreenOpening (GUIScreen screen)
    {
        base.OnGameScreenOpening (screen);
        GUIPiece.Get<GUIPiece_GameTimer>().Show();
    }
}
