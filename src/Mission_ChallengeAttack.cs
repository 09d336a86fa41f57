/*
 * A timed score attack that runs the inherited challenge list one at a time through a state
 * machine: Starting waits startDelay, then each challenge goes Active, Finished and Hiding before
 * the next. Finishing a challenge in time scores scorePerChallenge plus a rounded time bonus;
 * running out of time scores nothing. Once no challenge is left after Hiding, or the player dies,
 * the mission finishes.
 */
using UnityEngine;

public class Mission_ChallengeAttack : Mission_Singleplayer
{
    enum State
    {
        Starting,
        ChallengeActive,
        ChallengeFinished,
        ChallengeHiding
    }

    [Header("Challenge attack")]
    public float startDelay = 3f;
    public float challengeFinishDuration = 3f;
    public float challengeHideDuration = 0.5f;
    public int scorePerChallenge = 100;
    public float minTimeForBonus = 5f;
    public FloatRange timeBonusScoreRange = new FloatRange(100f, 1000f);
    public string challengeCompleteText = "CHALLENGE_COMPLETE";
    public string timeBonusText = "TIME_BONUS";

    SimpleStateMachine<State> m_stateMachine = new SimpleStateMachine<State>();

    /// <summary>
    /// Index of the next challenge to instantiate, not of the current one.
    /// </summary>
    int m_challengeIndex;
    Challenge m_challenge;
    bool m_ranOutOfTime;

    public override bool ShowDistanceSigns { get { return true; } }
    public override bool ShowBestDistanceSign { get { return false; } }
    public override LeaderboardUnits Units { get { return LeaderboardUnits.Point; } }

    protected override void OnStartMission()
    {
        base.OnStartMission();

        GUIPiece.Get<GUIPiece_GameChallengeAttack>().Show();
        // The coin counter is kept from showing itself during this mode and released in
        // OnStopMission.
        GUIPiece.Get<GUIPiece_GameCoinCount>().BlockAutoShow = true;

        m_stateMachine.SetState(State.Starting, true);
        m_challengeIndex = 0;
        m_challenge = null;
    }

    protected override void OnStopMission(StopMissionResult result)
    {
        GUIPiece.Get<GUIPiece_GameChallengeAttack>().Hide();
        GUIPiece.Get<GUIPiece_GameCoinCount>().BlockAutoShow = false;

        base.OnStopMission(result);
    }

    protected override void OnPauseMission()
    {
        if(GUIScreen.Get<GUIScreen_Game>().IsOpen)
        {
            GUIScreenManager.PushScreen<GUIScreen_GamePause>();
            GUIPiece.Get<GUIPiece_GameChallengeAttack>().HideAttention();
        }
    }

    protected override void OnResumeMission()
    {
        if(GUIScreen.Get<GUIScreen_GamePause>().IsOpen)
        {
            GUIScreenManager.PopScreen();
        }
    }

    protected override void OnUpdateMission()
    {
        m_stateMachine.UpdateState();
    }

    protected override void OnPlayerKilled()
    {
        Finish();
    }

    void InstantiateNextChallenge()
    {
        if(m_challengeIndex < challenges.Count)
        {
            // Post-increment, so the index already points to the following challenge.
            m_challenge = InstantiateChallenge(challenges[m_challengeIndex++], false);
        }
        else
        {
            // Null marks the list as exhausted; ChallengeHiding relies on it to finish the
            // mission.
            m_challenge = null;
        }
    }

    void OnStateEntered(State state)
    {
        switch(state)
        {
            case State.ChallengeActive:
                GUIPiece.Get<GUIPiece_GameChallengeAttack>().SetChallenge(m_challenge);
                break;

            case State.ChallengeFinished:
                // The finished challenge is replaced here, at the start of the finish pause, so
                // m_challenge already holds the next one, or null, when hiding ends.
                DestroyChallenge(m_challenge);
                InstantiateNextChallenge();
                break;

            case State.ChallengeHiding:
                GUIPiece.Get<GUIPiece_GameChallengeAttack>().HideChallenge();
                break;
        }
    }

    void OnStateUpdated(State state, float stateRealTime, float stateGameTime)
    {
        switch(m_stateMachine.State)
        {
            case State.Starting:
                if(stateGameTime >= startDelay)
                {
                    InstantiateNextChallenge();
                    m_stateMachine.SetState(State.ChallengeActive);
                }
                break;

            case State.ChallengeActive:
                // The timeout is checked first, so a challenge completed on the frame its time
                // runs out earns no points.
                if(stateGameTime >= m_challenge.multiplayerRequirements.activeDuration)
                {
                    GUIPiece.Get<GUIPiece_GameChallengeAttack>().UpdateTimer(0f);
                    m_stateMachine.SetState(State.ChallengeFinished);
                }
                else if(m_challenge.CompletionRatio >= 1f)
                {
                    var points = scorePerChallenge;

                    var duration = m_challenge.multiplayerRequirements.activeDuration;

                    var timeLeftForBonus = duration - stateGameTime;

                    // A bonus needs at least minTimeForBonus seconds left and a challenge longer
                    // than that minimum, which also keeps the divisor below positive.
                    if(timeLeftForBonus >= minTimeForBonus && duration > minTimeForBonus)
                    {
                        // Scales the spare time past the minimum to 0..1. Duration 20,
                        // minTimeForBonus 5, completed at 5 seconds: 15 left, t = (15 - 5) / (20 -
                        // 5) = 0.667.
                        var t = (timeLeftForBonus - minTimeForBonus) / (duration - minTimeForBonus);

                        var v = timeBonusScoreRange.GetValue(t);

                        // Rounds the bonus up to a multiple of 10, e.g. 703.2 becomes ceil(70.32)
                        // * 10 = 710.
                        var bonus = (int)Mathf.Ceil(v / 10f) * 10;

                        points += bonus;
                    }

                    GUIPiece.Get<GUIPiece_GameChallengeAttack>().ShowChallengePoints(points);
                    AddScore(points, true);

                    m_stateMachine.SetState(State.ChallengeFinished);
                }
                else
                {
                    // Fraction of time remaining, e.g. 5 of 20 seconds elapsed gives 0.75.
                    var remainingSecondsRatio = 1f - stateGameTime / m_challenge.multiplayerRequirements.activeDuration;
                    GUIPiece.Get<GUIPiece_GameChallengeAttack>().UpdateTimer(remainingSecondsRatio);
                }
                break;

            case State.ChallengeFinished:
                if(stateGameTime >= challengeFinishDuration)
                {
                    m_stateMachine.SetState(State.ChallengeHiding);
                }
                break;

            case State.ChallengeHiding:
                if(stateGameTime >= challengeHideDuration)
                {
                    if(m_challenge)
                    {
                        m_stateMachine.SetState(State.ChallengeActive);
                    }
                    else
                    {
                        Finish();
                    }
                }
                break;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // Handlers are hooked once in Awake, before any mission start sets a state.
        m_stateMachine.StateEntered += OnStateEntered;
        m_stateMachine.StateUpdated += OnStateUpdated;
    }
}
