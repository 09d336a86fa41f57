/*
 * Provides the base for single-player missions. It keeps an integer score that is mirrored to the
 * score and notification pieces, and turns mission events into screen changes: loading spawns the
 * player, a spawned player opens the game screen, and a killed player finishes the mission. When a
 * subclass enables stunt points, StuntManager events pass through the score piece, which calls
 * back to add points times combo. Fractional score from subclasses is banked until whole points
 * build up.
 */
using UnityEngine;

public abstract class Mission_Singleplayer : Mission
{
    int m_score;

    public override int Score {
        get { return m_score; }
    }

    public override bool IsMultiplayer {
        get { return false; }
    }

    public override bool EnablePowerups {
        get { return false; }
    }

    public virtual bool AllowStuntPoints {
        get { return false; }
    }

    protected override void OnStartMission ()
    {
        // Both the whole score and the fractional carry are reset, so a restarted mission does not
        // inherit values from the previous run.
        m_score = 0;
        m_scoreToAdd = 0.0f;

        GUIPiece.Get<GUIPiece_GameScore>().SetScore(0, false);

        // AllowStuntPoints is read here and again in OnStopMission. It must return the same value
        // both times, or the StuntManager handlers stay subscribed after the mission stops.
        if (AllowStuntPoints)
        {
            Singleton<StuntManager>.Instance.ComboBroken += OnStuntComboBroken;
            Singleton<StuntManager>.Instance.PointsAdded += OnStuntPointsAdded;
        }

        // The event piece is shown only when the mission needs tokens to play.
        // OnTrickShotScreenClosing repeats the same check.
        if (Mission.Instance.tokensToPlay > 0)
        {
            GUIPiece.Get<GUIPiece_GameEvent>().Show();
        }
    }

    protected override void OnStopMission (StopMissionResult result)
    {
        GUIPiece.Get<GUIPiece_GameNotification>().Hide();
        GUIPiece.Get<GUIPiece_GameScore>().Hide();

        if (AllowStuntPoints)
        {
            Singleton<StuntManager>.Instance.ComboBroken -= OnStuntComboBroken;
            Singleton<StuntManager>.Instance.PointsAdded -= OnStuntPointsAdded;
        }

        base.OnStopMission (result);
    }

    protected override void OnPauseMission ()
    {
        // Pausing only pushes the pause screen over an open game screen, and resuming only pops
        // when the pause screen is open. Pausing from any other screen therefore changes nothing.
        if (GUIScreen.Get<GUIScreen_Game>().IsOpen)
            GUIScreenManager.PushScreen<GUIScreen_GamePause>();
    }

    protected override void OnResumeMission ()
    {
        if (GUIScreen.Get<GUIScreen_GamePause>().IsOpen)
            GUIScreenManager.PopScreen();
    }

    protected override void OnGameLoaded ()
    {
        GUIPiece.Get<GUIPiece_GameNotification>().ShowForGame();
        InvokeSpawnPlayer();
    }

    protected override void OnPlayerSpawned ()
    {
        GUIScreenManager.SetScreen<GUIScreen_Game>();
    }

    protected override void OnPlayerKilled ()
    {
        Finish();
    }

    protected override void OnGameScreenOpening (GUIScreen screen)
    {
        base.OnGameScreenOpening (screen);
        GUIPiece.Get<GUIPiece_GameNotification>().ShowForGame();
        GUIPiece.Get<GUIPiece_GameScore>().Show();
    }

    protected override void OnTrickShotScreenOpening (GUIScreen screen)
    {
        // An automatic photo leaves the pause toggle, score and event pieces visible; only a
        // manual trick shot hides them. Closing shows them again in either case.
        if (!GUIScreen.Get<GUIScreen_GamePhoto>().IsAutomaticPhoto)
        {
            GUIPiece.Get<GUIPiece_GamePauseToggle>().Hide();
            GUIPiece.Get<GUIPiece_GameScore>().Hide();
            GUIPiece.Get<GUIPiece_GameEvent>().Hide();
        }
    }

    protected override void OnTrickShotScreenClosing (GUIScreen screen)
    {
        GUIPiece.Get<GUIPiece_GamePauseToggle>().Show();
        GUIPiece.Get<GUIPiece_GameScore>().Show();

        if (Mission.Instance.tokensToPlay > 0)
        {
            GUIPiece.Get<GUIPiece_GameEvent>().Show();
        }
    }

    protected override void OnReadyToRestart ()
    {
        GUIPiece.Get<GUIPiece_GameEvent>().Hide();
        base.OnReadyToRestart();
    }

    /// <summary>
    /// A negative value subtracts from the total. The new total goes to both pieces, but highlight
    /// only affects the score piece.
    /// </summary>
    public void AddScore (int scoreToAdd, bool highlight = false)
    {
        m_score += scoreToAdd;
        GUIPiece.Get<GUIPiece_GameScore>().SetScore(m_score, highlight);
        GUIPiece.Get<GUIPiece_GameNotification>().SetScore(m_score);
    }

    float m_scoreToAdd;
    /// <summary>
    /// Only whole points are forwarded. For example, 0.4 then 0.8 gives 1.2, so 1 is added and 0.2
    /// is carried. A negative sum floors below one and is kept in the carry rather than taken off
    /// the score.
    /// </summary>
    protected void AddScoreFloat (float scoreToAdd)
    {
        m_scoreToAdd += scoreToAdd;
        int intScoreToAdd = Mathf.FloorToInt(m_scoreToAdd);
        if (intScoreToAdd > 0)
        {
            m_scoreToAdd -= intScoreToAdd;
            AddScore(intScoreToAdd);
        }
    }

    void OnStuntComboBroken ()
    {
        GUIPiece.Get<GUIPiece_GameScore>().BreakCombo();
    }

    void OnStuntPointsAdded (int points, int combo, string description, bool ignited)
    {
        AddStuntPoints(points, combo, description, ignited);
    }

    protected void AddStuntPoints (int points, int combo, string description, bool ignited)
    {
        // Points are not added here. The score piece receives OnStuntPointsFinishAdded as a
        // callback, and the score changes only when that callback runs.
        GUIPiece.Get<GUIPiece_GameScore>().AddStuntPoints(points, combo, description, ignited, OnStuntPointsFinishAdded);
    }

    void OnStuntPointsFinishAdded (int points, int combo)
    {
        // A combo below 1 counts as 1, so 50 points adds 50 at combo 0 and 150 at combo 3. The
        // total is always highlighted.
        AddScore(points * Mathf.Max(1, combo), true);
    }
}
