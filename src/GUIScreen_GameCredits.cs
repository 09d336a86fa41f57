/*
 * Runs the credits screen. The camera eases from its initial target to fixed settings while
 * following the player, or a smoothed threat target when there is no player, and camera shake is
 * switched off. Opening schedules commentator remarks and shows the content window and home
 * button, whose click pushes the restart screen. Closing saves the game and unsubscribes the click
 * handler.
 */
using UnityEngine;

public class GUIScreen_GameCredits : GUIScreen
{
    //---------------------------------
    // Content
    //---------------------------------
    [Header("Content window")]
    public GUITransition contentWindowTransition;

    [Header("Buttons")]

    public GUITransition homeButtonTransition;
    public GUIButton homeButton;

    [Header("Comments")]

    public CommentMessageBag introComments;
    public CommentMessageBag boredComments;

    public FloatRange timeBeforeIntroComment = new FloatRange(2.0f, 4.0f);
    public FloatRange timeBetweenBoredComments = new FloatRange(30.0f,60.0f);

    [Header("Camera")]

    public CameraTargetSettings cameraTargetSettings;
    public GoEaseType cameraEaseType = GoEaseType.QuintOut;
    public float cameraEaseDuration = 2.0f;

    /// <summary>
    /// Height added above the threat's target, applied only when ground is found beneath it.
    /// </summary>
    public float threatCameraVerticalOffset = 5.0f;

    //---------------------------------
    // Private data
    //---------------------------------

    private Vector3 m_filteredThreatTargetPos;
    private float m_timeUntilIntroComment;
    private float m_timeUntilBoredComment;

    //---------------------------------
	// GUIScreen overrides
	//---------------------------------

    public override bool UpdateCameraTarget( float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget )
    {
        // With neither a player nor a threat, the current position is kept as the goal.
        Vector3 playerWorldPos = currentTarget.pos;
        if(Player.Instance)
        {
            playerWorldPos = Player.Instance.transform.position;
        }
        else if(Threat.Instance)
        {
            float filterValue = 5;
            // The threat goal is smoothed at a fixed rate of 5 times the frame time; OnOpening
            // seeds it from the threat so the smoothing does not start from zero.
            m_filteredThreatTargetPos = Vector3.Lerp( m_filteredThreatTargetPos, GetThreatTargetPos(), filterValue * deltaTime );
            playerWorldPos = m_filteredThreatTargetPos;
        }

        currentTarget.Copy(initialTarget);
        currentTarget.EaseToSettings( cameraTargetSettings, cameraEaseType, elapsedTime, cameraEaseDuration);
        // Settings and position share one ease curve and duration, but the position goal can move
        // each frame, so the ease chases a moving point.
        currentTarget.pos = MathUtils.Ease( initialTarget.pos, playerWorldPos, this.cameraEaseType, elapsedTime, cameraEaseDuration );
        return true;
    }

    public override bool UseCameraShake()
    {
        return false;
    }

    private Vector3 GetThreatTargetPos()
    {
        Vector3 threatTargetPos = Threat.Instance.GetCameraTarget();

        float groundHeight = 0;
        // Ground is probed one unit above the threat's camera target; only when ground is found is
        // Y raised to at least ground level and then lifted by threatCameraVerticalOffset.
        if(Singleton<PhysicsManager>.Instance.GetGroundHeight( (Vector2)(threatTargetPos + Vector3.up), ref groundHeight ))
        {
            threatTargetPos.y = Mathf.Max( groundHeight, threatTargetPos.y );
            threatTargetPos.y += threatCameraVerticalOffset;
        }

        return threatTargetPos;
    }

    //---------------------------------
    // GUIScreen overrides
    //---------------------------------

    public override void OnOpening()
    {
        base.OnOpening();

        m_timeUntilIntroComment = timeBeforeIntroComment.GetRandomValue();
        // The first bored remark is timed from after the intro delay, for example 3 s intro plus
        // 45 s gives 48 s; later remarks use a fresh interval alone.
        m_timeUntilBoredComment = m_timeUntilIntroComment + timeBetweenBoredComments.GetRandomValue();

        if(Threat.Instance)
        {
            m_filteredThreatTargetPos = GetThreatTargetPos();
            if (Threat.Instance.cameraShake)
            {
                // Shake is also refused through UseCameraShake returning false.
                Threat.Instance.cameraShake.enabled = false;
            }
        }

        // Subscribed here and removed in OnClosing, so repeated opens leave only one handler
        // attached.
        homeButton.Clicked += OnContinueButtonClicked;
        ShowNormalButtons();
        ShowNormalTransitions();
    }

    public override void OnClosing()
    {
        base.OnClosing();

        SaveGameManager.Save();

        homeButton.Clicked -= OnContinueButtonClicked;
    }

    public override bool OnBack()
    {
        return false;
    }

    private void ShowNormalTransitions()
    {
        contentWindowTransition.Show();
    }

    private void ShowNormalButtons()
    {
        homeButtonTransition.Show();
    }

    private void OnContinueButtonClicked( GUIButton button )
    {
        if(button == homeButton)
        {
            GUIScreenManager.PushScreen(GUIScreen.Get<GUIScreen_GameRestart>());
        }
    }

    protected override void Awake()
    {
        base.Awake();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        if(m_timeUntilIntroComment > 0.0f)
        {
            // Unscaled time keeps the comment timers running even when the time scale is reduced
            // or zero.
            m_timeUntilIntroComment = Mathf.Max(0.0f, m_timeUntilIntroComment - Time.unscaledDeltaTime);
            if(m_timeUntilIntroComment <= 0.0f)
            {
                // Spoken once, on the frame this timer first reaches zero.
                introComments.Speak();
            }
        }

        m_timeUntilBoredComment = Mathf.Max(0.0f, m_timeUntilBoredComment - Time.unscaledDeltaTime);
        if(m_timeUntilBoredComment <= 0.0f)
        {
            boredComments.Speak();
            // The bored timer restarts with a new random interval each time it fires.
            m_timeUntilBoredComment = timeBetweenBoredComments.GetRandomValue();
        }
    }
}
