/*
 * Runs a multiplayer mode where each collected point adds one to the local client's blackboard
 * score and each tumble player that gets added costs a fixed number of points. The collect and
 * player-added handlers are hooked in OnStartMission and unhooked in OnStopMission, so the two
 * calls must stay paired. On the server, once a player has won or every player is dead, a
 * countdown moves the match to the podium. Challenge and points screens drop straight back to the
 * game or pause screen.
 */
using UnityEngine;

public class Mission_MultiplayerPointRush : Mission_Multiplayer
{
    [Header ("Point Rush")]
    public int pointsLostOnTumble = 5;

    public GameObject losePointsEffect;

    protected override void OnStartMission ()
    {
        base.OnStartMission ();
        // These are static events, so a stopped mission would keep counting collects and tumbles
        // without the matching removals in OnStopMission.
        Collectable_Point.OnCollectPoint += OnCollect;
        PlayerManager.PlayerAdded += OnPlayerAdded;
    }

    protected override void OnStopMission (StopMissionResult result)
    {
        GUIPiece.Get<GUIPiece_GameNetPoints>().HideNames();
        GUIPiece.Get<GUIPiece_GameNetPoints>().Hide();
        Collectable_Point.OnCollectPoint -= OnCollect;
        PlayerManager.PlayerAdded -= OnPlayerAdded;
        base.OnStopMission (result);
    }

    protected override void OnUpdateServer ()
    {
        base.OnUpdateServer ();

        ServerBlackboard blackboard = Singleton<NetServer>.Instance.ServerBlackboard;

        switch (blackboard.ScreenState)
        {
            case BlackboardScreenState.Game:
            {
                if ((blackboard.IsAnyPlayerWinner() || blackboard.AreAllPlayersDead()))
                {
                    // TimeUntilPodium only counts down while the end condition holds, and it is
                    // clamped at zero. For example, 0.5 left with a 0.2 s frame becomes 0.3, and a
                    // later 0.4 s frame becomes 0 rather than -0.1.
                    TimeUntilPodium = Mathf.Max(TimeUntilPodium - Time.deltaTime, 0.0f);
                    if (TimeUntilPodium <= 0.0f)
                    {
                        // Placements are worked out while the screen is still Game. Switching to
                        // Podium is what takes later updates out of this case, so this block runs
                        // once per countdown.
                        blackboard.CalculateGamePlacements();
                        blackboard.SetAllPlayerStates(BlackboardPlayer.State.NotReady);
                        blackboard.SetScreenState(BlackboardScreenState.Podium);
                    }
                }

                break;
            }

            // Neither of these screens is held. On the next server update each is replaced by
            // Pause if the blackboard is paused, otherwise by Game.
            case BlackboardScreenState.Challenge:
            case BlackboardScreenState.Points:
            {
                // Go back to game
                if (blackboard.IsPaused)
                    blackboard.SetScreenState(BlackboardScreenState.Pause);
                else
                    blackboard.SetScreenState(BlackboardScreenState.Game);

                break;
            }
        }
    }

    protected override void OnUpdateMission ()
    {
        base.OnUpdateMission ();
    }

    protected override void OnGameScreenOpening (GUIScreen screen)
    {
        base.OnGameScreenOpening (screen);
        GUIPiece.Get<GUIPiece_GameNetPoints>().Show();
    }

    protected override void OnPauseScreenOpening (GUIScreen screen)
    {
        base.OnPauseScreenOpening (screen);
        GUIPiece.Get<GUIPiece_GameNetPoints>().ShowNames();
    }

    protected override void OnPauseScreenClosing (GUIScreen screen)
    {
        base.OnPauseScreenClosing (screen);
        GUIPiece.Get<GUIPiece_GameNetPoints>().HideNames();
    }

    protected override void OnClientBlackboardUpdated (ClientBlackboard clientBlackboard)
    {
        base.OnClientBlackboardUpdated (clientBlackboard);
    }

    protected override bool SynchroniseScreen (ClientBlackboard clientBlackboard)
    {
        return base.SynchroniseScreen (clientBlackboard);
    }

    void OnCollect (Collectable_Point unused)
    {
        // The collectable passed in is ignored, and every collect adds exactly one point to this
        // client's blackboard.
        Singleton<NetClient>.Instance.ClientBlackboard.AddPoints(1);
    }

    void OnPlayerAdded (Player player)
    {
        // Only tumble players cost points. Any other player type added during the mission changes
        // nothing.
        if (player is Player_Tumble)
        {
            // This is read before the deduction, so the effect only plays when there were points
            // to lose. For example, 3 points with pointsLostOnTumble 5 shows the effect and calls
            // AddPoints(-5), while 0 points deducts with no effect.
            bool loseEffect = Singleton<NetClient>.Instance.ClientBlackboard.GetPoints() > 0;
            Singleton<NetClient>.Instance.ClientBlackboard.AddPoints(- pointsLostOnTumble);

            // losePointsEffect is optional. When it is unset, points are still deducted but
            // nothing is spawned.
            if (loseEffect && losePointsEffect)
                Pool.Spawn(losePointsEffect, player.transform.position, Quaternion.identity);
        }
    }
}
