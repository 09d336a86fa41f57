using UnityEngine;

// Main world hub screen.
public class GUIScreen_Hub : GUIScreen
{
    [Header("Camera transition")]

		public AnimationClip cameraTransitionAnim;
		public float cameraTransitionAnimSpeed = 1.5f; // seconds per second
        public float cameraTransitionBlendDuration = 0.25f;
        /// <summary>
        /// This is the fraction of the camera animation after which a queued sub screen is
        /// revealed. At 0.8, the last fifth of the animation plays under the new screen.
        /// </summary>
        public float cameraTransitionFinishedRatio = 0.8f;
        public float cameraTransitionFadeUIRatio = 0.6f;
        
		public Sound[] cameraTransitionSounds;

        public GoEaseType cameraEaseType = GoEaseType.EaseInOutQuad;
        public float cameraEaseDuration = 0.5f; // How long it takes for the target camera settings to become exact.
    [Header("Camera target")]
        public CameraTargetSettings cameraTargetSettings;

    [Header("Camera idle")]
    
        public FloatRange cameraIdlePeriod = new FloatRange(2.0f, 4.0f);
        /// <summary>
        /// Both ends share z = 0. Only x and y sway, and idle updates add nothing on z.
        /// </summary>
        public Vector3Range cameraIdleOffset = new Vector3Range(
            new Vector3(-0.25f, -0.15f, 0),
            new Vector3( 0.25f,  0.15f, 0)
        );
        public Vector3Range cameraIdleRotation = new Vector3Range();
    
        private Vector3 m_cameraIdleOffset = Vector3.zero;
        private Vector3 m_cameraIdleTargetOffset = Vector3.zero;
        private Vector3 m_cameraIdleRotation = Vector3.zero;
        private Vector3 m_cameraIdleTargetRotation = Vector3.zero;
        private float m_cameraIdlePeriod = 0.0f;
        private float m_cameraIdleTimer = 0.0f;

        private bool m_hasUpdatedCameraSinceClosing = false;

	[Header("Touch interaction")]

		public GUITouchInteraction touchInteraction;
		
	[Header("Go button")]

		public float goButtonTransitionDelay = 2.0f;
	
        public GUITransition backButtonTransition;
        public Vector2 showBackButtonDragDistance = new Vector2(15.0f, 15.0f);
        public Vector2 hideBackButtonDragDistance = new Vector2(10.0f, 10.0f);

    public const string HasEnteredHubKey = "gui_entered_hub";

		bool m_isTransitioningFromTitle = false;
		/// <summary>
		/// This returns whether a sub screen is still queued, not m_isTransitioningFromTitle. It
		/// stays true after the camera animation finishes, until OnClosing clears
		/// m_subScreenToShow.
		/// </summary>
		public bool IsTransitioningFromTitleToScreen { get { return m_subScreenToShow; } }

        private GUIScreen m_subScreenToShow = null;
        private string m_subScreenBackgroundName = "";

    public void TransitionFromTitle(GUIScreen subScreen = null, string backgroundName = "")
    {
		m_isTransitioningFromTitle = true;
		
        m_subScreenToShow = subScreen;
        m_subScreenBackgroundName = backgroundName;
    
		// Focus on this screen
		GUIScreenManager.SetScreens(new GUIScreen[] { this, Get<GUIScreen_Title>() });

		// Play the camera animation to arrive at this screen
		MainCamera.Instance.transitionHelper.Play(cameraTransitionAnim, cameraTransitionAnimSpeed);
        
        // Reset idle camera movement.
        m_cameraIdleTimer = m_cameraIdlePeriod = 0.0f;
        m_cameraIdleOffset = m_cameraIdleTargetOffset = Vector3.zero;
        m_cameraIdleRotation = m_cameraIdleTargetRotation = Vector3.zero;

		// Play some sounds
		SoundManager.Instance.PlayRandomSound(cameraTransitionSounds, SoundGroup.UI);
    }

    public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
    {
        // Always watch the mission start position.
		currentTarget.Copy(initialTarget);
		currentTarget.pos  = Mission.Instance.StartPos;
        
		if (MainCamera.Instance.transitionHelper.IsPlaying)
		{
			// Blend to a specific target.
			float blendRatio = MathUtils.GetEaseRatio(cameraEaseType, elapsedTime, cameraTransitionBlendDuration);

			// The blend goes from the settled target toward the animation's values over
			// cameraTransitionBlendDuration. This avoids a snap when the animation starts.
			currentTarget.offset = Vector3.Lerp(currentTarget.offset, MainCamera.Instance.transitionHelper.offset, blendRatio);
			currentTarget.rotation = Vector3.Lerp(currentTarget.rotation, MainCamera.Instance.transitionHelper.rotation, blendRatio);
			currentTarget.fovScale = Mathf.Lerp(currentTarget.fovScale, MainCamera.Instance.transitionHelper.fovScale, blendRatio);
		}
		else
		{
			// Gradually become exact.
			currentTarget.EaseToSettings(cameraTargetSettings, cameraEaseType, elapsedTime, Mathf.Max(0.1f, cameraEaseDuration));

			// Always apply subtle idle animation.
			UpdateCameraIdle(deltaTime, ref currentTarget);
			// Apply subtle user input manipulation.
			UpdateCameraUserInput(ref currentTarget);
		}
		
		m_hasUpdatedCameraSinceClosing = true;
        
        return true;
    }

    void UpdateCameraIdle(float deltaTime, ref CameraTarget currentTarget)
    {
        m_cameraIdleTimer += deltaTime;
        // The period is reset to zero on arrival, so the first update immediately picks a new
        // target. That first swing eases out from a zero offset and rotation.
        if (m_cameraIdleTimer >= m_cameraIdlePeriod)
        {
            m_cameraIdleOffset = m_cameraIdleTargetOffset;
            m_cameraIdleRotation = m_cameraIdleTargetRotation;
            m_cameraIdleTargetOffset = cameraIdleOffset.GetRandomValue();
            m_cameraIdleTargetRotation = cameraIdleRotation.GetRandomValue();
            m_cameraIdlePeriod = cameraIdlePeriod.GetRandomValue();
            m_cameraIdleTimer = 0.0f;
        }

        // This guards the ease call against a zero period, which is only possible if
        // cameraIdlePeriod allows zero.
        if (m_cameraIdlePeriod > 0.0f)
        {
            var easeFunc = GoTweenUtils.easeFunctionForType(GoEaseType.EaseInOutQuad);
            float ratio = easeFunc(m_cameraIdleTimer, 0.0f, 1.0f, m_cameraIdlePeriod);

            currentTarget.offset += Vector3.Lerp(m_cameraIdleOffset, m_cameraIdleTargetOffset, ratio);
            currentTarget.rotation += Vector3.Lerp(m_cameraIdleRotation, m_cameraIdleTargetRotation, ratio);
        }
    }
    
    void UpdateCameraUserInput(ref CameraTarget currentTarget)
    {
		// Do a bit of camera panning when the user drags the screen.
		currentTarget.rotation += new Vector3(touchInteraction.DragY, touchInteraction.DragX, 0.0f);
    }

	public override void OnOpening()
	{
		base.OnOpening();

		// This flag is set only by UpdateCameraTarget and cleared on closing. Panning is reset
		// only when the camera hasn't been driven since the last close.
		if (!m_hasUpdatedCameraSinceClosing)
		{
			// Reset panning so it doesn't have any hints of natural swaying (was causing unintentional camera movement).
			touchInteraction.Reset();
		}

		// Persist the fact that the player went past this screen.
		PlayerPrefs.SetInt(HasEnteredHubKey, 1);

		// Monitor button interactions.
		GUIPiece.Get<GUIPiece_CommonGoButton>().button.Clicked += OnGoButtonClicked;
		
		// Reveal the current screen state.
		if (!m_subScreenToShow)
			Invoke("ShowGoButton", m_isTransitioningFromTitle ? goButtonTransitionDelay : 0.0f);

		GUIPiece.Get<GiftBag_Button>().Show();
		GUIPiece.Get<GiftBag_Button>().SetParenScreentUI<GUIScreen_Hub>(this);
	}

	public override void OnOpened()
	{
		base.OnOpened();

		// Sync save game with Facebook and other devices.
		SaveGameManager.Synchronise(false);

		// Load products in case the store screen was loaded and we bought a product outside of the app while in the previous login session.
		ItemManager.Instance.LoadProductList();
	}

	public override void OnClosing()
	{
		base.OnClosing();

        // This is cleared so a later opening of the hub doesn't push the same sub screen again.
        m_subScreenToShow = null;
        
        GUIPiece.Get<GUIPiece_CommonGoButton>().button.Clicked -= OnGoButtonClicked;

		// A pending ShowGoButton from OnOpening is cancelled, so the button can't appear after the
		// hub has closed.
		CancelInvoke("ShowGoButton");

		// Hide the go button.
		GUIPiece.Get<GUIPiece_CommonGoButton>().Hide();

		m_isTransitioningFromTitle = false;
		m_hasUpdatedCameraSinceClosing = false;
		GUIPiece.Get<GiftBag_Button>().Hide();
		// This restores a one second show duration for the gift button's next showing.
		GUIPiece.Get<GiftBag_Button>().transition.showDuration = 1.0f;
	}

	public override void OnClosed()
	{
        base.OnClosed();
    }


    public override bool OnBack()
    {
		// Back is ignored while a sub screen is still queued from the title transition.
		if (IsTransitioningFromTitleToScreen)
			return false;

		// Kill title's drive continuation.
		GUIWorldHub.Instance.ShowTitleModel(false);

        return GUIScreenManager.PopScreen();
    }
	
    public override void OnUpdate()
    {
		// Give the camera transition a bit of time to have an effect before displaying the new screen.
		// This way the change isn't so jarring.
        if (m_isTransitioningFromTitle && MainCamera.Instance.transitionHelper.AnimationRatio >= cameraTransitionFinishedRatio)
        {
			m_isTransitioningFromTitle = false;

            // Actually reveal the screen we were going to show.
            if (m_subScreenToShow)
            {
				// A background name routes through the hub transition screen. Without one, the sub
				// screen is pushed directly.
				if (!string.IsNullOrEmpty(m_subScreenBackgroundName))
				{
					Get<GUIScreen_HubScreenTransition>().TransitionTo(m_subScreenToShow, m_subScreenBackgroundName);
				}
				else
					GUIScreenManager.PushScreen(m_subScreenToShow);
				
				// Returning skips the back-button and conflict checks for this frame, so nothing
				// competes with the screen just pushed.
				return;
			}
        }

		// Reveal back button when user does a certain “look away” gesture.
		if (!MainCamera.Instance.transitionHelper.IsPlaying)
		{
			if (backButtonTransition.IsShowing)
			{
				// Hiding uses smaller thresholds (10) than showing (15). A drag hovering near one
				// value therefore can't flicker the button on and off. Drag past -15 in X to show
				// it, then return inside -10 to hide it.
				if (touchInteraction.DragX > -hideBackButtonDragDistance.x && touchInteraction.DragY < hideBackButtonDragDistance.y)
					backButtonTransition.Hide();
			}
			else
				if (touchInteraction.DragX < -showBackButtonDragDistance.x || touchInteraction.DragY > showBackButtonDragDistance.y)
					backButtonTransition.Show();
		}

		// Ensure map labels don't fade away while this screen is visible.
		GUIWorldHub.Instance.KeepLabelsVisible();

		// If a conflict was encountered while transitioning from the Title screen, show this screen now.
		if (!GUIScreenManager.IsBlocked)
		{
			// Account link conflicts take priority, and at most one conflict screen is pushed per
			// frame.
			if (Get<GUIScreen_AccountLinkConflict>().ShouldShow)
				GUIScreenManager.PushScreen<GUIScreen_AccountLinkConflict>();
			else if (Get<GUIScreen_SaveGameConflict>().ShouldShow)
				GUIScreenManager.PushScreen<GUIScreen_SaveGameConflict>();
		}
    }
    
    public override void OnClosingUpdate()
    {
		// Labels are also kept visible while closing, so they don't fade during the outgoing
		// transition.
		GUIWorldHub.Instance.KeepLabelsVisible();
	}
    
    void OnGoButtonClicked(GUIButton button)
    {
        Get<GUIScreen_HubScreenTransition>().TransitionTo(Get<GUIScreen_HubMainMissions>(), "map");
    }

	void ShowGoButton()
	{
		GUIPiece.Get<GUIPiece_CommonGoButton>().Show();
	}
}
