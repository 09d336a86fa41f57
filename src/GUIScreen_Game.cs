/*
 * Drives the in-game camera and player input for the main gameplay screen. Each camera update
 * first probes terrain along a predicted flight path to get a smoothed height above the floor. It
 * then builds a raw target from the player (or, lacking one, the starting mount, the threat or the
 * mission start), blending ground, air, threat-distance and intro settings. Finally it smooths
 * that raw target into a filtered one that the caller eases toward. A snap flag, set on opening or
 * by SnapNextCameraUpdate, makes the next update copy values instead of smoothing them; per-frame
 * input reads the jump and trick buttons, and swipe gestures also start tricks.
 */
using UnityEngine;

public class GUIScreen_Game : GUIScreen
{
    /// <summary>
    /// Returned instead of the base commentator position whenever the mission is multiplayer.
    /// </summary>
    public Transform multiplayerCommentatorPosition;

    //---------------------------------
	// Camera
	//---------------------------------

    public GoEaseType cameraEaseType = GoEaseType.SineInOut;
    /// <summary>
    /// Seconds spent easing from the initial camera target into the filtered one after opening;
    /// once elapsed, the filtered target is used directly.
    /// </summary>
    public float cameraEaseDuration = 0.5f;

    /// <summary>
    /// Added to the blended centre while the matching GUI piece shows; the three offsets are
    /// exclusive and checked in the order event, challenge, points.
    /// </summary>
    public Vector2 eventCameraCentreOffset;
    public Vector2 multiplayerChallengeCameraCentreOffset;
    public Vector2 multiplayerScoresOnlyCameraCentreOffset;

    /// <summary>
    /// Smoothing rates: each is multiplied by the frame time and used as a Lerp factor, so 4.0 at
    /// 60 fps closes about 6.7% of the gap per frame, and a product of 1 or more snaps because
    /// Mathf.Lerp clamps its factor.
    /// </summary>
    public float positionYFilter = 4.0f;
    public float offsetFilter = 4.0f;
    public float centreFilter = 4.0f;
    public float zoomFilter = 4.0f;

    /// <summary>
    /// Rate at which the offset built up by AddPlayerChangeOffset decays back to zero.
    /// </summary>
    public float playerChangeOffsetFilter = 4.0f;

    /// <summary>
    /// The camera aspect is normalised within aspectRatioRange, and the result picks a value from
    /// zoomRatioRange that scales the target offset's z on every update.
    /// </summary>
    public FloatRange aspectRatioRange = new FloatRange(4.0f/3.0f, 16.0f/9.0f);
    public FloatRange zoomRatioRange = new FloatRange(1.0f, 0.85f);

    private CameraSettings m_cameraSettings;

    /// <summary>
    /// Starts true so the very first update copies the target rather than smoothing from default
    /// values.
    /// </summary>
    private bool m_snapNextCameraUpdate = true;
    /// <summary>
    /// Raw target rebuilt on every update; m_filteredCameraTarget is its smoothed copy handed to
    /// the caller.
    /// </summary>
    private CameraTarget m_cameraTarget = new CameraTarget();
    private CameraTarget m_filteredCameraTarget = new CameraTarget();

    /// <summary>
    /// Accumulates negated offsets passed to AddPlayerChangeOffset, is added to the filtered
    /// position and decays to zero; a snap clears it.
    /// </summary>
    private Vector3 m_playerChangeOffset;

    /// <summary>
    /// Single-slot buffer, so the downward height ray records only its first hit.
    /// </summary>
    private RaycastHit2D[] m_heightRaycastHits = new RaycastHit2D[1];
    private LookAheadCheck[] m_lookAheadChecks;
    private Vector2 m_heightRayStartPos;
    private int m_heightRaycastHitCount;

    private float m_filteredHeightAboveFloor;

    /// <summary>
    /// Smoothed gap between the mission's current distance and the threat's x position, floored at
    /// zero.
    /// </summary>
    public float m_filteredThreatDistance;

    private CameraTargetSettings m_groundTargetSettings = new CameraTargetSettings();
    private CameraTargetSettings m_airTargetSettings = new CameraTargetSettings();

    /// <summary>
    /// One step of the predicted flight path: its start, the velocity used, the ray length and what
    /// it hit; kept per step so the gizmos can draw the path.
    /// </summary>
    [System.Serializable]
    private struct LookAheadCheck
    {
        public Vector2 startPos;
        public Vector2 velocity;
        public float stepDistance;

        public RaycastHit2D[] raycastHits;
        public int raycastHitCount;
    }

    public override Transform CurrentCommentatorPosition
    {
        get 
        {
            if (Mission.Instance.IsMultiplayer)
                return multiplayerCommentatorPosition;
            else
                return base.CurrentCommentatorPosition;
        }
    }

    /// <summary>
    /// Settings are fetched first because both helpers read them. The height pass must run before
    /// the target pass, which uses the smoothed height. While elapsedTime is below
    /// cameraEaseDuration, the result is eased from initialTarget toward the filtered target; true
    /// is returned in every case.
    /// </summary>
    public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
    {
        m_cameraSettings = Location.Instance.environmentSettings.cameraSettings;

        UpdateHeightAboveFloor();
        UpdateFilteredCameraTarget(deltaTime);

        if (elapsedTime < cameraEaseDuration)
        {
            currentTarget.Copy(initialTarget);
            currentTarget.EaseTo(m_filteredCameraTarget, cameraEaseType, elapsedTime, cameraEaseDuration);
        }
        else
        {
            currentTarget.Copy(m_filteredCameraTarget);
        }

        return true;
    }

    public void SnapNextCameraUpdate()
    {
        m_snapNextCameraUpdate = true;
    }

    /// <summary>
    /// Subtracts rather than adds, so the filtered position is pushed back by the given offset and
    /// then glides forward as the stored offset decays.
    /// </summary>
    public void AddPlayerChangeOffset(Vector3 offset)
    {
        m_playerChangeOffset -= offset;
    }

    /// <summary>
    /// Picks the raw target source in priority order: player, then starting mount NPC, then threat,
    /// then the mission start with loading settings. Only the player branch blends settings; the
    /// others apply fixed ones.
    /// </summary>
    private void UpdateFilteredCameraTarget( float deltaTime )
    {
        if(Player.Instance)
        {
            Vector3 playerPos = Player.Instance.LookAtPos;

            if(m_snapNextCameraUpdate)
                m_cameraTarget.pos = playerPos;
            else
            {
                m_cameraTarget.pos.x = playerPos.x;
                // X follows the player exactly while Y is smoothed, so vertical motion is damped
                // but horizontal tracking does not lag.
                m_cameraTarget.pos.y = Mathf.Lerp(m_cameraTarget.pos.y, playerPos.y, positionYFilter * Time.deltaTime);
            }

            // With no threat, the raw distance is threatFarDistance, which gives a ratio of 1 and
            // therefore the far settings.
            float threatDistance = m_cameraSettings.threatFarDistance;
            if(Threat.Instance)
                threatDistance = Mathf.Max( 0, Mission.Instance.CurrentDistance - Threat.Instance.transform.position.x );

            if(m_snapNextCameraUpdate)
                m_filteredThreatDistance = threatDistance;
            else
                m_filteredThreatDistance = Mathf.Lerp( m_filteredThreatDistance, threatDistance, m_cameraSettings.threatDistanceFilter * deltaTime );
            
            // 0 at or below threatCloseDistance and 1 at or beyond threatFarDistance; for example,
            // close 10, far 30 and a filtered 20 give 0.5, halfway from the close settings to the
            // far ones.
            float threatClosenessRatio = Mathf.Clamp01( (m_filteredThreatDistance - m_cameraSettings.threatCloseDistance) / (m_cameraSettings.threatFarDistance - m_cameraSettings.threatCloseDistance) );

            m_groundTargetSettings.Copy( m_cameraSettings.groundThreatClose );
            m_groundTargetSettings.LerpTo( m_cameraSettings.groundThreatFar, threatClosenessRatio );

            m_airTargetSettings.Copy( m_cameraSettings.airThreatClose );
            m_airTargetSettings.LerpTo( m_cameraSettings.airThreatFar, threatClosenessRatio );

            float currentDistance = Mission.Instance.CurrentDistance;
            // Near the start, settings are pulled toward the intro ones with weight one minus the
            // normalised distance, so the pull fades as distance rises; from
            // introDistanceTransition.max onward no intro blend is applied.
            if(currentDistance < m_cameraSettings.introDistanceTransition.max)
            {
                float introRatio = 1.0f - m_cameraSettings.introDistanceTransition.GetNormalisedValue(currentDistance);
                
                m_groundTargetSettings.LerpTo( m_cameraSettings.groundIntro, introRatio );
                m_airTargetSettings.LerpTo( m_cameraSettings.airIntro, introRatio );
            }

            // Ground settings are blended toward air settings by height; for example,
            // terrainHeightMin 2, terrainHeightMax 10 and a smoothed height of 6 give 0.5.
            float heightRatio = Mathf.Clamp01( (m_filteredHeightAboveFloor - m_cameraSettings.terrainHeightMin) / (m_cameraSettings.terrainHeightMax - m_cameraSettings.terrainHeightMin) );
            m_groundTargetSettings.LerpTo(m_airTargetSettings, heightRatio);

            // Centre offsets are added after all blending, and at most one of them per update.
            if (GUIPiece.Get<GUIPiece_GameEvent>().IsShowing)
            {
                m_groundTargetSettings.centre += eventCameraCentreOffset;
            }
            else if (GUIPiece.Get<GUIPiece_GameNetChallenge>().IsShowing)
            {
                m_groundTargetSettings.centre += multiplayerChallengeCameraCentreOffset;
            }
            else if (GUIPiece.Get<GUIPiece_GameNetPoints>().IsShowing)
            {
                m_groundTargetSettings.centre += multiplayerScoresOnlyCameraCentreOffset;
            }
            m_cameraTarget.ApplySettings(m_groundTargetSettings);
        }
        else if(Mission.Instance.CurrentStartingMountNPC)
        {
            m_cameraTarget.pos = Mission.Instance.CurrentStartingMountNPC.transform.position;

            // Drops the target onto the ground below the mount, then raises it by the offset used
            // for player spawning.
            Singleton<PhysicsManager>.Instance.GetGroundHeight( m_cameraTarget.pos.x, ref m_cameraTarget.pos.y );
            m_cameraTarget.pos.y += Location.Instance.spawnSettings.playerSpawnHeightOffset;

            m_groundTargetSettings.Copy(m_cameraSettings.groundThreatClose);
            m_cameraTarget.ApplySettings( m_groundTargetSettings );
        }
        else if(Threat.Instance)
        {
            m_cameraTarget.pos = Threat.Instance.transform.position;
            Singleton<PhysicsManager>.Instance.GetGroundHeight( m_cameraTarget.pos.x, ref m_cameraTarget.pos.y );

            m_cameraTarget.ApplySettings( m_cameraSettings.threat );
        }
        else
        {
            m_cameraTarget.pos = Mission.Instance.StartPos;
            m_groundTargetSettings.Copy(m_cameraSettings.loading);
            m_cameraTarget.ApplySettings(m_groundTargetSettings);
        }

        // Runs for every source branch, after settings are applied and before smoothing.
        m_cameraTarget.offset.z *= zoomRatioRange.GetValue( aspectRatioRange.GetNormalisedValue( MainCamera.Instance.GetComponent<Camera>().aspect ) );

        m_cameraTarget.pos.z = 0.0f;

        // A snap copies the whole raw target and clears the change offset, then clears the flag so
        // only one update snaps.
        if(m_snapNextCameraUpdate)
        {
            m_filteredCameraTarget.Copy(m_cameraTarget);
            m_playerChangeOffset = Vector3.zero;
            m_snapNextCameraUpdate = false;
        }
        else
        {
            // Position is copied unfiltered, while offset, centre and zoom are smoothed; the
            // decaying change offset is added last.
            m_filteredCameraTarget.pos = m_cameraTarget.pos;
            m_filteredCameraTarget.offset = Vector3.Lerp( m_filteredCameraTarget.offset, m_cameraTarget.offset, offsetFilter * deltaTime );
            m_filteredCameraTarget.centre = Vector2.Lerp( m_filteredCameraTarget.centre, m_cameraTarget.centre, centreFilter * deltaTime );
            m_filteredCameraTarget.zoom = Mathf.Lerp( m_filteredCameraTarget.zoom, m_cameraTarget.zoom, zoomFilter * deltaTime );

            m_playerChangeOffset = Vector3.Lerp( m_playerChangeOffset, Vector3.zero, playerChangeOffsetFilter * deltaTime );
            m_filteredCameraTarget.pos += m_playerChangeOffset;
        }
    }

    /// <summary>
    /// Lift is 1 while a screen fall-through press is counted, joystick button 0 is held or Jump is
    /// held, and 0 otherwise; it is written to the player every frame.
    /// </summary>
    private void UpdateJumpInput()
    {
        float liftInput = GUIScreenManager.FallThroughPressCount > 0 ? 1.0f : 0.0f;

        // The tutorial check sees only the on-screen press, because keyboard and joystick input
        // are folded in afterward.
        if (Yodo1TutorialManager.Instance.ifShowYodo1Tutorial() &&
            Yodo1TutorialManager.Step == Yodo1TutorialManager.Yodo1TutorialStep.Yodo1TutorialStep_Rotating)
        {
            if (liftInput == 1.0f)
            {
                Yodo1TutorialManager.Instance.RelaseAndHideTutorialMessage();
            }
            else
            {
                // Without a press, the rotating step advances once total rotation reaches 180 or
                // the player is at most 5 above ground; otherwise the message is shown.
                if (Yodo1TutorialManager.Total_Rotate < 180.0f)
                {
                    if (Player.Instance.Actor.HeightAboveGround > 5)
                    {
                        Yodo1TutorialManager.Instance.ShowTutorialMessage(string.Empty, 100, true);
                    }
                    else
                    {
                        Yodo1TutorialManager.Instance.NextStep();
                    }
                }
                else
                {
                    Yodo1TutorialManager.Instance.NextStep();
                }
            }
        }

        if(Input.GetKey("joystick button 0"))
            liftInput = 1.0f;

        if (Input.GetButton("Jump"))
            liftInput = 1.0f;

        Player.Instance.LiftInput = liftInput;
    }

    private void UpdateTrickInput()
    {
        // The else-if chain starts at most one trick per frame, with Left taking precedence over
        // Right, Up and Down.
        if (Input.GetButtonDown("Trick Left"))
            Player.Instance.StartTrick(Player.TrickDirection.Left);
        else if (Input.GetButtonDown("Trick Right"))
            Player.Instance.StartTrick(Player.TrickDirection.Right);
        else if (Input.GetButtonDown("Trick Up"))
            Player.Instance.StartTrick(Player.TrickDirection.Up);
        else if (Input.GetButtonDown("Trick Down"))
            Player.Instance.StartTrick(Player.TrickDirection.Down);
    }

    /// <summary>
    /// Predicts where the player is heading and measures the floor below that point. The path is
    /// integrated with gravity in lookAheadSamples steps spread over lookAheadTime; for example,
    /// 1.0 s and 4 samples give 0.25 s steps.
    /// </summary>
    private void UpdateHeightAboveFloor()
    {
        Vector3 lookAtPos = Player.Instance ? Player.Instance.LookAtPos : MainCamera.Instance.transform.position;
        lookAtPos.z = 0.0f;
        // Allocated on the first call and reallocated whenever lookAheadSamples grows beyond the
        // current array size.
        if(m_lookAheadChecks == null || m_lookAheadChecks.Length < m_cameraSettings.lookAheadSamples)
        {
            m_lookAheadChecks = new LookAheadCheck[m_cameraSettings.lookAheadSamples];
            // Each step gets its own one-slot hit buffer, which RaycastNonAlloc fills without
            // allocating.
            for (int i = 0; i < m_lookAheadChecks.Length; ++i)
                m_lookAheadChecks[i].raycastHits = new RaycastHit2D[1];
        }

        // Without a player, the path stays at the camera position and only the downward ray is
        // cast.
        Vector2 lastHit = lookAtPos;
        if (Player.Instance)
        {
            Vector2 velocity = Player.Instance.Actor.Velocity;
            float timeStep = m_cameraSettings.lookAheadTime / m_cameraSettings.lookAheadSamples;

            for(int i = 0; i < m_cameraSettings.lookAheadSamples; ++i)
            {
                // Gravity is applied before each step, and the ray is cast along the new velocity
                // for the distance covered in one step.
                velocity += Physics2D.gravity * timeStep;
                m_lookAheadChecks[i].startPos = lastHit;
                m_lookAheadChecks[i].velocity = velocity;
                m_lookAheadChecks[i].stepDistance = velocity.magnitude * timeStep;
                m_lookAheadChecks[i].raycastHitCount = Physics2D.RaycastNonAlloc( lastHit, velocity.normalized, m_lookAheadChecks[i].raycastHits, m_lookAheadChecks[i].stepDistance, (int)m_cameraSettings.terrainHeightLayerMask );

                if(m_lookAheadChecks[i].raycastHitCount == 0)
                    lastHit = lastHit + timeStep * velocity;
                else
                {
                    RaycastHit2D hit = m_lookAheadChecks[i].raycastHits[0];
                    // On a hit, the next start is pushed off the surface by
                    // lookAheadCollisionRadius. The velocity is redirected along the normal turned
                    // by RotateRight, flipped if it points left, and keeps its current speed.
                    lastHit = hit.point + hit.normal * m_cameraSettings.lookAheadCollisionRadius;

                    Vector2 newVelocityMajor = hit.normal.RotateRight();
                    if (Vector2.Dot( newVelocityMajor, Vector2.right) < 0.0f)
                        newVelocityMajor = -newVelocityMajor;

                    velocity = newVelocityMajor * velocity.magnitude;
                }
            }
        }

        m_heightRayStartPos = lastHit;
        float heightAboveFloor = 0.0f;
        // Unbounded downward ray from the path's end point; with no hit, the height stays 0.
        m_heightRaycastHitCount = Physics2D.RaycastNonAlloc(lastHit, -Vector2.up, m_heightRaycastHits, Mathf.Infinity, (int)m_cameraSettings.terrainHeightLayerMask );
        if(m_heightRaycastHitCount > 0)
        {
            // Measured from a Y between the current look-at and the predicted end point, chosen by
            // lookAheadHeightStartRatio (0 is current, 1 is predicted), then clamped to be
            // non-negative.
            heightAboveFloor = Mathf.Lerp(lookAtPos.y, m_heightRayStartPos.y, m_cameraSettings.lookAheadHeightStartRatio) - m_heightRaycastHits[0].point.y;
            heightAboveFloor = Mathf.Max(0.0f, heightAboveFloor);
        }
        // Always smoothed with no snap path, so even after a snap the height eases in from its
        // previous value.
        m_filteredHeightAboveFloor = Mathf.Lerp(m_filteredHeightAboveFloor, heightAboveFloor, m_cameraSettings.heightAboveFloorFilter * Time.deltaTime);
    }

    //---------------------------------
	// GUIScreen overrides
	//---------------------------------
    public override void OnOpening()
    {
        base.OnOpening();

        // Makes the next camera update copy rather than smooth, so reopening does not glide from
        // stale values.
        m_snapNextCameraUpdate = true;

        SoundManager.Instance.PlayMusic(this.music, false);
    }

    public override void OnOpened()
    {
        base.OnOpened();
    }

    public override void OnClosing()
    {
        base.OnClosing();
    }

    public override bool OnBack()
    {
        Mission.Instance.Pause();
        return true;
    }

    /// <summary>
    /// Swipes map to the same trick directions as the trick buttons and are ignored when there is
    /// no player.
    /// </summary>
    public override void OnGesture(GUIGestureType gesture)
    {
        if(Player.Instance)
        {
            switch(gesture)
            {
            case GUIGestureType.SwipeLeft: Player.Instance.StartTrick(Player.TrickDirection.Left); break;
            case GUIGestureType.SwipeRight: Player.Instance.StartTrick(Player.TrickDirection.Right); break;

            case GUIGestureType.SwipeUp: Player.Instance.StartTrick(Player.TrickDirection.Up); break;
            case GUIGestureType.SwipeDown: Player.Instance.StartTrick(Player.TrickDirection.Down); break;
            }
        }
    }

    public override void OnUpdate()
    {
        if(Player.Instance)
        {
            UpdateJumpInput();
            UpdateTrickInput();
        }
    }

    private void OnApplicationPause(bool pause)
    {
        // Pausing the application pauses the mission, but nothing here resumes it.
        if(pause && Mission.Instance)
        {
            Mission.Instance.Pause();
        }
    }

    /// <summary>
    /// Red lines end at a look-ahead hit and yellow lines show a full unobstructed step; the height
    /// ray is red on a hit and magenta, drawn 1000 units down, otherwise.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        Player player = Player.Instance;
        if(!Singleton<PhysicsManager>.Instance || !player)
            return;

        for(int i = 0; i < m_cameraSettings.lookAheadSamples; ++i)
        {
            if(m_lookAheadChecks[i].raycastHitCount > 0)
            {
                Gizmos.color = Color.red;
                Gizmos.DrawLine( m_lookAheadChecks[i].startPos, m_lookAheadChecks[i].raycastHits[0].point );
            }
            else
            {
                Gizmos.color = Color.yellow;
                Gizmos.DrawLine( m_lookAheadChecks[i].startPos, m_lookAheadChecks[i].startPos + m_lookAheadChecks[i].velocity.normalized * m_lookAheadChecks[i].stepDistance );
            }
        }

        if(m_heightRaycastHitCount > 0)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawLine( m_heightRayStartPos, m_heightRaycastHits[0].point );
        }
        else
        {
            Gizmos.color = Color.magenta;
            Gizmos.DrawLine( m_heightRayStartPos, m_heightRayStartPos + new Vector2(0, -1000) );
        }
    }
}
