/*
 * Lets the player frame and capture a photo of the current scene, or takes one automatically when
 * IsAutomaticPhoto is set. While open, the "game_photo" time scale is zero. The touch
 * interaction's drag and zoom are turned by UpdateCameraTarget into an orbit rotation, pan offset
 * and depth around the player's look-at point. A state machine updated from OnUpdate moves from
 * WaitingForUser to BeforeShot (controls hiding), then WaitingForShot (screenshot requested), then
 * AfterShot (photo shown). It then raises the static PhotoTaken callback; cancelling and the
 * timeout raise PhotoCancelled. Camera movement also triggers rate-limited camera sounds.
 */
using UnityEngine;

public class GUIScreen_GamePhoto : GUIScreen
{
	public enum State
	{
		WaitingForUser,
		BeforeShot,
		WaitingForShot,
		AfterShot,
	}
	
	private enum Tool
	{
		Rotate,
		Pan,
		Eye,
	}

	[Header("Initial transition")]
	public GoEaseType initialCameraEaseType = GoEaseType.BackOut;
	public float initialCameraEaseDuration = 0.5f;
	
	[Header("Frame")]
	public UIWidget viewWidget;
	/// <summary>
	/// Local position the crop frame slides to. Its x divided by the UI width also gives the
	/// horizontal crop fraction passed to the screenshot.
	/// </summary>
	public Vector3 cropShowPosition = new Vector3(-150F, 0F, 0F);
	public Vector3 cropHidePosition = Vector3.zero;
	public float cropShowDuration = 1f, cropHideDuration = 0.8f;
	public GoEaseType cropShowEaseType = GoEaseType.ExpoOut;
	public GoEaseType cropHideEaseType = GoEaseType.BackOut;
	public GUITransition[] viewTransitions;
	
	[Header("Touch interaction")]
	public GUITouchInteraction touchInteraction;
	public string touchSettingsRotate = "rotate";
	public string touchSettingsPan = "pan";
	/// <summary>
	/// These ranges are used only for automatic photos; each shot draws new random values from
	/// them.
	/// </summary>
	public FloatRange automaticOrbitPitchRange = new FloatRange(-5F, 10F);
	public FloatRange automaticOrbitYawRange = new FloatRange(-30F, 5F);
	public float minPan = 1f;
	public FloatRange automaticPanXRange = new FloatRange(-0.75F, 0.75F);
	public FloatRange automaticPanYRange = new FloatRange(-0.75F, 0.75F);
	/// <summary>
	/// Camera depth at zoom 1, divided by the zoom: zoom 0.8 gives -25 and zoom 2 gives -10, so a
	/// larger zoom brings the camera closer.
	/// </summary>
	public float defaultZ = -20F;
	public float zoomDefault = 0.8F;
	public FloatRange automaticZoomRange = new FloatRange(0.4F, 2F);
	
	[Header("Buttons")]
	public GUIButton takePhotoButton;
	public GUIButton cancelButton;
	public GUIButton rotateButton;
	public GUIButton panButton;
	public GUIButton eyeButton;
	
	[Header("Supersampling")]
	public float highQualitySamplingRatio = 1f;

	[Header("Transitions")]
	public GUITransition[] cameraControlsTransitions;
	public GUITransition flashTransition;
	public float flashDuration = 0.2f;
	
	[Header("Audio")]
	public Sound[] focusSounds;
	public Sound[] shootSounds;
	public Sound[] quietCameraSounds, loudCameraSounds;
	/// <summary>
	/// Minimum change between updates that counts as movement and flags a camera sound.
	/// </summary>
	public float panNoiseThreshold = 0.03f, rotateNoiseThreshold = 1, zoomNoiseThreshold = 0.01f;
	
	/// <summary>
	/// Both callbacks are invoked directly, so they must be assigned before the screen runs.
	/// </summary>
	public static System.Action<int> PhotoTaken;
	public static System.Action PhotoCancelled;
	
	private SimpleStateMachine<State> m_stateMachine = new SimpleStateMachine<State>();
	private Tool m_currentTool;
	private Vector2 m_rotateDrag = Vector2.zero, m_panDrag = Vector2.zero;
	private bool m_playPanSound, m_playRotateSound, m_playZoomSound;
	/// <summary>
	/// Zoom from the previous update, used to detect zoom changes for the zoom sound.
	/// </summary>
	private float m_nextQuietSoundTime, m_nextLoudSoundTime, m_previousZoom;
	private float m_screenshotDelay = 0F;
	/// <summary>
	/// Reused target filled by UpdateCameraTarget; GetAutomaticCameraTarget hands out this same
	/// instance.
	/// </summary>
	private CameraTarget m_cameraTarget = new CameraTarget();
	private int m_screenshotId;

	/// <summary>
	/// OnOpening and the camera and state logic branch on this, so it must be set before the screen
	/// opens.
	/// </summary>
	public bool IsAutomaticPhoto
		{ get; set; }
	
	/// <summary>
	/// Only for a manual photo with a player present. The centre comes from the crop widget's
	/// viewport position (0–1), in the same form as the automatic (0.5, 0.5). The target is
	/// recomputed every call and eased from the initial target according to elapsedTime.
	/// </summary>
	public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
	{
		if(Player.Instance && !IsAutomaticPhoto)
		{
			Vector3 cropCentre = viewWidget.transform.position; // can't use GUIUtils because crop is a 3D gameObject instead of being a UI widget
			Vector3 cropCentrePercent = GUIScreenManager.Instance.uiCamera.GetComponent<Camera>().WorldToViewportPoint(cropCentre);
			UpdateCameraTarget(cropCentrePercent);
			currentTarget.Copy(initialTarget);
			currentTarget.EaseTo(m_cameraTarget, initialCameraEaseType, elapsedTime, initialCameraEaseDuration);
			return true;
		}
		return false;
	}

	public override bool UseCameraShake()
	{
		return false;
	}
	
	/// <summary>
	/// Starts the frame at full UI width and the hide position, then tweens its width down to the
	/// UI height while sliding to the show position. Running tweens are killed first so an
	/// unfinished hide tween cannot fight the show.
	/// </summary>
	private float ShowCrop()
	{
		viewWidget.gameObject.SetActive(true);
		viewWidget.width = GUIUtils.UIWidth;
		viewWidget.transform.localPosition = cropHidePosition;

		Go.killAllTweensWithTarget(viewWidget);
		Go.killAllTweensWithTarget(viewWidget.transform);
		
		Go.to(viewWidget, cropShowDuration, new GoTweenConfig().intProp("width", GUIUtils.UIHeight).setEaseType(cropShowEaseType));
		Go.to(viewWidget.transform, cropShowDuration, new GoTweenConfig().localPosition(cropShowPosition).setEaseType(cropShowEaseType));

		GUITransitionUtils.ShowAll(viewTransitions);

		return cropShowDuration;
	}
	
	/// <summary>
	/// Reverses ShowCrop. The optional delay lets the flash begin before the frame widens back out.
	/// </summary>
	private float HideCrop(float initialDelay = 0F)
	{
		Go.killAllTweensWithTarget(viewWidget);
		Go.killAllTweensWithTarget(viewWidget.transform);
		
		Go.to(viewWidget, cropHideDuration, new GoTweenConfig().intProp("width", GUIUtils.UIWidth).setEaseType(cropHideEaseType).setDelay(initialDelay));
		Go.to(viewWidget.transform, cropHideDuration, new GoTweenConfig().localPosition(cropHidePosition).setEaseType(cropHideEaseType).setDelay(initialDelay));
		
		return cropHideDuration;
	}

	/// <summary>
	/// Example at zoom 0.8: depth = -20/0.8 = -25. With a 60° field of view, tan(60°)*25*0.5 ≈
	/// 21.65 is the half-width. maxPan is that minus the player's visual radius, but never below
	/// minPan. A full pan drag of 1 then shifts the offset by -maxPan. Drag y becomes pitch and
	/// drag x becomes yaw. The whole offset is rotated, so pan and depth follow the orbit.
	/// </summary>
	private void UpdateCameraTarget(Vector2 centre)
	{
		m_cameraTarget.pos = Player.Instance.LookAtPos;
		m_cameraTarget.centre = centre;
		
		float zoom = (float)touchInteraction.zoom, depth = defaultZ / zoom;
		MainCamera camera = MainCamera.Instance;
		float viewHalfWidth = Mathf.Max(0F, Mathf.Tan(camera.GetComponent<Camera>().fieldOfView * Mathf.Deg2Rad) * -depth * 0.5F); // Half-width in units, based on field of view and depth (negative, just like z)
		
		float maxPan = Mathf.Max(minPan, viewHalfWidth - Player.Instance.cameraSettings.visualRadius);
		
		// Only the active tool's drag is read. The other tool keeps its stored value, so switching
		// tools preserves both rotation and pan; the Eye tool changes neither.
		switch(m_currentTool)
		{
			case Tool.Rotate:
				Vector2 rotateDrag = new Vector2((float)touchInteraction.DragX, (float)touchInteraction.DragY);
				// Squared lengths are compared to avoid a square root; the sound flags are
				// consumed by UpdateSounds.
				if((m_rotateDrag - rotateDrag).sqrMagnitude >= rotateNoiseThreshold * rotateNoiseThreshold)
					{ m_playRotateSound = true; }
				m_rotateDrag = rotateDrag;
				break;
			case Tool.Pan:
				Vector2 panDrag = new Vector2((float)touchInteraction.DragX, (float)touchInteraction.DragY);
				if((m_panDrag - panDrag).sqrMagnitude >= panNoiseThreshold * panNoiseThreshold)
					{ m_playPanSound = true; }
				m_panDrag = panDrag;
				break;
		}
		
		if(Mathf.Abs(m_previousZoom - zoom) >= zoomNoiseThreshold)
			{ m_playZoomSound = true; }
		
		m_previousZoom = zoom;
		
		Vector3 rotation = new Vector3(m_rotateDrag.y, m_rotateDrag.x);
		Vector3 offset = new Vector3(m_panDrag.x * -maxPan, m_panDrag.y * -maxPan, depth);
		offset = Quaternion.Euler(rotation) * offset;
		
		m_cameraTarget.offset = offset;
		m_cameraTarget.rotation = rotation;
	}

	/// <summary>
	/// Called back by the screenshot manager. The flash snaps visible and then fades, and the crop
	/// frame reopens after 0.1 s. The photo piece is shown, with the second argument true only for
	/// manual photos. The state then moves to AfterShot.
	/// </summary>
	private void OnScreenshotTaken(int screenshotId)
	{
		m_screenshotId = screenshotId;
		
		// start flash straight away and hide at end
		flashTransition.SnapShow();
		flashTransition.Hide();

		HideCrop(0.1f);

		// play sound effect
		SoundManager.Instance.PlayRandomSound(shootSounds, SoundGroup.UI);

		// show photo piece
		GUIPiece_GameTrickShotPhoto trickShotPhotoPiece = GUIPiece.Get<GUIPiece_GameTrickShotPhoto>();
		trickShotPhotoPiece.ShowPhoto(m_screenshotId, !IsAutomaticPhoto);
		
		m_stateMachine.SetState(State.AfterShot);
	}
	
	/// <summary>
	/// Passed as the screenshot's camera callback for automatic photos. It draws a random yaw,
	/// pitch and zoom and syncs m_previousZoom so the jump does not flag a zoom sound. It then
	/// frames the target centred on the screen.
	/// </summary>
	private CameraTarget GetAutomaticCameraTarget()
	{
		touchInteraction.ApplyDragSettings(touchSettingsRotate);
		touchInteraction.ResetDrag(automaticOrbitYawRange.GetRandomValue(), automaticOrbitPitchRange.GetRandomValue());

		touchInteraction.zoom.Reset(automaticZoomRange.GetRandomValue());
		m_previousZoom = (float)touchInteraction.zoom;

		UpdateCameraTarget(new Vector2(0.5F, 0.5F));
		return m_cameraTarget;
	}
	
	/// <summary>
	/// Ignored outside WaitingForUser, so repeated taps cannot request a second shot. BeforeShot
	/// waits for the controls to finish hiding so they stay out of the picture.
	/// </summary>
	private void OnTakePhotoClick(GUIButton button)
	{
		if(m_stateMachine.State == State.WaitingForUser)
		{
			// capture photo
			SoundManager.Instance.PlayRandomSound(focusSounds, SoundGroup.UI);
			touchInteraction.gameObject.SetActive(false);
			GUITransitionUtils.HideAll(cameraControlsTransitions);
			m_stateMachine.SetState(State.BeforeShot);
		}
	}
	
	private void OnCancelClicked(GUIButton button)
	{
		PhotoCancelled();
	}
	
	/// <summary>
	/// Each tool button deselects the other two. ResetDrag reloads the stored drag so the
	/// interaction resumes from the current rotation instead of jumping.
	/// </summary>
	private void OnRotateClicked(GUIButton button)
	{
		panButton.IsSelected = false;
		eyeButton.IsSelected = false;
		m_currentTool = Tool.Rotate;
		touchInteraction.ApplyDragSettings(touchSettingsRotate);
		touchInteraction.ResetDrag(m_rotateDrag.x, m_rotateDrag.y);
	}
	
	/// <summary>
	/// Resumes from the stored pan drag under the pan drag settings.
	/// </summary>
	private void OnPanClicked(GUIButton button)
	{
		rotateButton.IsSelected = false;
		eyeButton.IsSelected = false;
		m_currentTool = Tool.Pan;
		touchInteraction.ApplyDragSettings(touchSettingsPan);
		touchInteraction.ResetDrag(m_panDrag.x, m_panDrag.y);
	}
	
	/// <summary>
	/// The Eye tool applies no drag settings; while the touch is held, OnStateUpdated points the
	/// model look-at at the touch position.
	/// </summary>
	private void OnEyeClicked(GUIButton button)
	{
		rotateButton.IsSelected = false;
		panButton.IsSelected = false;
		m_currentTool = Tool.Eye;
	}
	
	private void OnStateUpdated(State state, float stateRealTime, float stateGameTime)
	{
		switch(state)
		{
			case State.WaitingForUser:
			{
				switch(m_currentTool)
				{
					case Tool.Eye:
					{
						if(touchInteraction.IsHeld)
						{
							MainCamera.Instance.SetModelLookAtFixed(MainCamera.Instance.ProjectScreenLookAtPos(touchInteraction.LastTouchCenter));
						}
						break;
					}
				}
				break;
			}
			case State.BeforeShot:
			{
				if(GUITransitionUtils.AreAllHidden(cameraControlsTransitions))
				{
					// Example: cropShowPosition.x of -150 on a UI width of 1500 gives -0.1.
					// Automatic photos use no crop and a ratio of 1.
					float cropX = IsAutomaticPhoto ? 0f : (float)cropShowPosition.x / (float)GUIUtils.UIWidth;
					float ratio = IsAutomaticPhoto ? 1f : highQualitySamplingRatio;
					ScreenshotManager.CameraTargetCallback onCameraUpdated = null;
					if(IsAutomaticPhoto)
						{ onCameraUpdated = GetAutomaticCameraTarget; }
					Singleton<ScreenshotManager>.Instance.TakeScreenshot(OnScreenshotTaken, cropX, ratio, onCameraUpdated);
					m_stateMachine.SetState(State.WaitingForShot);
				}
				break;
			}
			case State.WaitingForShot:
			{
				// Real time is used because game time is frozen; after 3 seconds without a
				// screenshot the photo is cancelled.
				if(stateRealTime > 3)
					{ PhotoCancelled(); }
				break;
			}
			case State.AfterShot:
			{
				GUIPiece_GameTrickShotPhoto trickShotPhotoPiece = GUIPiece.Get<GUIPiece_GameTrickShotPhoto>();
				// A manual photo waits until the player closes the photo piece; an automatic one
				// proceeds at once. Both also wait while the screen manager is blocked.
				if(!trickShotPhotoPiece.IsShowing || IsAutomaticPhoto)
				{
					if(!GUIScreenManager.IsBlocked)
					{
						PhotoTaken(m_screenshotId);
						m_stateMachine.SetState(State.WaitingForUser);
					}
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// Pan and rotate share the quiet sounds and zoom uses the loud ones. A new sound starts only
	/// after the previous clip's length, or 0.1 s when no sound is available. Flags are cleared
	/// either way, so movement during a clip is dropped rather than queued. Real time is used
	/// because the time scale is zero.
	/// </summary>
	private void UpdateSounds()
	{
		float realTime = Time.realtimeSinceStartup;
		
		if(m_playPanSound || m_playRotateSound)
		{
			if(realTime >= m_nextQuietSoundTime)
			{
				float nextSoundDelay = 0.1F;
				Sound cameraSound = quietCameraSounds.Length > 0 ? quietCameraSounds[Random.Range(0, quietCameraSounds.Length)] : null;
				if(cameraSound)
				{
					SoundManager.Instance.PlaySound(cameraSound, SoundGroup.UI);
					nextSoundDelay = cameraSound.clip.length;
				}
				m_nextQuietSoundTime = realTime + nextSoundDelay;
				m_playPanSound = m_playRotateSound = false;
			}
			else
				{ m_playPanSound = m_playRotateSound = false; }
		}
		
		if(m_playZoomSound)
		{
			if(realTime >= m_nextLoudSoundTime)
			{
				float nextSoundDelay = 0.1F;
				Sound cameraSound = loudCameraSounds.Length > 0 ? loudCameraSounds[Random.Range(0, loudCameraSounds.Length)] : null;
				if(cameraSound)
				{
					SoundManager.Instance.PlaySound(cameraSound, SoundGroup.UI);
					nextSoundDelay = cameraSound.clip.length;
				}
				m_nextLoudSoundTime = realTime + nextSoundDelay;
				m_playZoomSound = false;
			}
			else
				{ m_playZoomSound = false; }
		}
	}

	public override void OnOpening()
	{
		base.OnOpening();

		float realTime = Time.realtimeSinceStartup;
		
		TimeScaleManager.SetTimeScale("game_photo", 0);

		MainCamera.Instance.EnableModelLookAt = true;
		
		// Every opening starts on the rotate tool with zero drags and a reset touch interaction.
		m_currentTool = Tool.Rotate;
		touchInteraction.gameObject.SetActive(true);
		
		touchInteraction.ApplyDragSettings(touchSettingsRotate);
		rotateButton.IsSelected = true;
		panButton.IsSelected = false;
		eyeButton.IsSelected = false;
	
		m_rotateDrag = Vector2.zero;
		m_panDrag = Vector2.zero;
		touchInteraction.Reset();
		m_previousZoom = (float)touchInteraction.zoom;

		if(!IsAutomaticPhoto)
		{
			// Setting the flags and due times to now makes the first update play a camera sound as
			// the screen opens.
			m_playPanSound = m_playRotateSound = m_playZoomSound = true;
			m_nextQuietSoundTime = realTime;
			m_nextLoudSoundTime = realTime;
			
			// hide unwanted gui elements
			GUIPiece.Get<GUIPiece_GamePauseToggle>().Hide();
			
			ShowCrop();
			GUITransitionUtils.ShowAll(cameraControlsTransitions);

			GUIPiece.Get<GUIPiece_Commentator>().Hide();

			m_stateMachine.SetState(State.WaitingForUser, true);
		}
		else
		{
			// Automatic photos skip user interaction and the crop frame and go straight to
			// BeforeShot.
			touchInteraction.gameObject.SetActive(false);

			m_playPanSound = false;
			m_playRotateSound = false;
			m_playZoomSound = false;

			viewWidget.gameObject.SetActive(false);

			m_stateMachine.SetState(State.BeforeShot, true);
		}
	}
	
	public override void OnOpened()
	{
		base.OnOpened();
	}

	public override void OnClosing()
	{
		base.OnClosing();

		// Clears any fixed look-at left by the Eye tool. The time scale is restored later, in
		// OnClosed.
		MainCamera.Instance.ClearModelLookAtFixed();
		MainCamera.Instance.EnableModelLookAt = false;

		m_rotateDrag = Vector2.zero;
		m_panDrag = Vector2.zero;
		touchInteraction.Reset();
		HideCrop();
	}
	
	public override void OnClosed()
	{
		base.OnClosed();

		TimeScaleManager.SetTimeScale("game_photo", 1);
	}
	
	public override bool OnBack()
	{
		PhotoCancelled();
		return true;
	}

	public override void OnUpdate()
	{
		UpdateSounds();
		m_stateMachine.UpdateState();
	}

	protected override void Awake()
	{
		base.Awake();

		// These subscriptions last for the object's lifetime, unlike the pause screen, which adds
		// and removes its handlers on every open and close.
		m_stateMachine.StateUpdated += OnStateUpdated;
		
		takePhotoButton.Clicked += OnTakePhotoClick;
		cancelButton.Clicked += OnCancelClicked;
		rotateButton.Clicked += OnRotateClicked;
		panButton.Clicked += OnPanClicked;
		eyeButton.Clicked += OnEyeClicked;
		
		rotateButton.toggleMode = GUIButton.ToggleMode.StickyToggle;
		panButton.toggleMode = GUIButton.ToggleMode.StickyToggle;
		eyeButton.toggleMode = GUIButton.ToggleMode.StickyToggle;
	}
}
