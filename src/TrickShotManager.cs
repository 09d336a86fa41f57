using UnityEngine;
using System;

/// <summary>
/// Drives the automatic trick photo: Offering, optionally WaitingForTrick, Entering (time slows),
/// Photographing (time paused), Exiting (time recovers), then None. A pause trick shot jumps
/// straight from None to Photographing.
/// </summary>
public class TrickShotManager : MonoBehaviour
{

	#region Types

	public delegate void OnComboChangedDelegate(int combo);

	public enum State
	{
		None = 0,		// No trick shot opportunity is available
		Offering,		// Trick shot is offered. This doesn't mean no time pauses are taken
		WaitingForTrick,	// Waiting for the player to perform trick or wait for a time-out
		Entering,		// Slowing down time on the way to the 'Photographing' phase
		Photographing,		// Trick shot screen item is shown, with time paused
		Exiting,		// Speed up time on the way out to 'None'
	};

	#endregion

	#region Public

	/// <summary>
	/// Set in Awake, so the last instance to wake replaces any earlier one.
	/// </summary>
	public static TrickShotManager		Instance;		// Singleton reference to our unique object
	public OnComboChangedDelegate		OnComboChanged;

	/** What collectable categories do we allow for trickshotting? */
	public string			collectableCategory = "trickshot";

	/** How long do we offer time to do a trickshot after you pick up a collectable? */
	public float			offeringDuration = 1.5f;	
	/** How long does time slowdown / speed-up to take? */
	public float			timeEffectDuration = 0.3f; 

	/// <summary>
	/// The second argument is true for an automatic photo and false for a pause trick shot.
	/// </summary>
	public static Action<int, bool> PhotoTaken;
	public static Action TrickShotTaken;

	public State CurrentState
	{
		get{ return m_state; }
	}

	public bool IsTakingPauseTrickShot
	{
		get{ return m_isPauseTrickShot; }
	}

	public float OfferingTimer
	{
		get
		{
			// Reads as elapsed time only while offering and as the full duration otherwise, so the
			// timer shows as expired outside the offer.
			return m_state == State.Offering ? StateTime : offeringDuration;
		}
	}
	#endregion

	#region Private

	// Duration consideration for this state
	float			StateTime{ get{ return Time.realtimeSinceStartup - m_stateBeginTime; } }

	#endregion

	#region Methods

	/** 
	 * Take a Pause Trickshot
	 * This is taken outside of the 'regular' question mark talk path
	 * Not necessarily related to the white collectable 'offering' path but can be
	 */
	public void TakePauseTrickShot()
	{
		// Only starts from None, so it never interrupts a shot already in progress. It skips
		// Entering, so no slowdown ramp runs first.
		if( m_state == State.None )
		{
			m_isPauseTrickShot = true;

			SetState(State.Photographing);
		}
	}
	
	// Event handler for when a valid collectable has been picked up
	void OnPlayerCollect( Player player, Collectable collectable )
	{
		// An empty category accepts every collectable.
		if( string.IsNullOrEmpty(collectableCategory) == true || collectable.category == collectableCategory )
		{
			// Further pickups during an active shot are ignored rather than restarting the offer.
			if( m_state == State.None )
			{
				m_isPauseTrickShot = false;
				m_hasPerformedTrick = false;

				SetState(State.Offering);
			}
		}
	}

	void OnTakeDamage( Player previousPlayer, Player player )
	{
	}

	void OnTrickStarted( Player player, Player.Trick trick )
	{
		if( m_state == State.Offering )
		{
			// Trick has been started, give chance for the trick to conclude - shouldn;t be long
			// Can't be sure of the trick, it coudl end up crashing!
			SetState(State.WaitingForTrick);

			// SetState has just reset the state start time, so this is about the random delay
			// alone. A delay of 0.4 takes the photo 0.4 real seconds after the trick starts.
			m_waitForTrickDuration = StateTime + trick.trickShotDelay.GetRandomValue();
		}
	}

	void OnTrickFinished( Player player, Player.Trick trick, bool success )
	{
		// No action required
	}

	void OnPhotoTaken(int photoId)
	{
		SetState(State.Exiting);

		if (PhotoTaken != null)
		{
			PhotoTaken(photoId, !m_isPauseTrickShot);
		}

		// The trick reward only fires for an automatic shot whose trick ran its full wait.
		if (m_isPauseTrickShot == false && m_hasPerformedTrick == true && TrickShotTaken != null)
			TrickShotTaken();
	}

	void OnPhotoCancelled()
	{
		SetState(State.Exiting);
	}

	// New screen opening, the player is pausing!
	void OnPauseScreenOpening( GUIScreen screen )
	{
		// Rare - but if the player is pausing, end cleanly
		SetState(State.None);
	}

	#endregion

	#region MonoBehaviour

	void Awake()
	{
		Instance = this;
	}

	// Component initialisation
	void Start()
	{
        m_state = State.None;

		Collectable.OnPlayerCollect += OnPlayerCollect;
		
		// Player events
		Player.DamageTaken	+= OnTakeDamage;
		Player.TrickStarted	+= OnTrickStarted;
		Player.TrickFinished += OnTrickFinished;

		// UI Callbacks
		GUIScreen_GamePhoto.PhotoTaken += OnPhotoTaken;
		GUIScreen_GamePhoto.PhotoCancelled += OnPhotoCancelled;
		GUIScreen.Get<GUIScreen_GamePause>().Opening += OnPauseScreenOpening;
	}

	void StartOfferingEffects()
	{
	}

	void StopOfferingEffects()
	{
	}

	void TakePhoto()
	{
		// Slow down time
		TimeScaleManager.SetTimeScale("game_trickshot", 0.0f );

		SetState(State.Entering);
	}

	void SetState( State newState )
	{
		// Setting the current state again is a no-op and does not restart the state timer.
		if( m_state != newState )
		{
			// Exit state
			switch (m_state)
			{
			case State.None:
				break;
			
			case State.Offering:
				StopOfferingEffects();
				break;
			
			case State.WaitingForTrick:
				break;
			
			case State.Entering:
				break;
			
			case State.Photographing:
				// Close screen (no action, mustn't have been opened)
				if (GUIScreen.Get<GUIScreen_GamePhoto>().IsOpen == true)
				{
					// This can only have been opened by us - we need to close it
					GUIScreenManager.PopScreen();
				}
				break;
			
			case State.Exiting:
				break;
			}
			
			// Enter State
			switch (newState)
			{
			case State.None:
				TimeScaleManager.SetTimeScale("game_trickshot", 1.0f );
				GUIPiece.Get<GUIPiece_GameTrickShotTimer>().Hide();
				MainCamera.Instance.EnableModelLookAt = false;
				break;
			
			case State.Offering:
				StartOfferingEffects();
				GUIPiece.Get<GUIPiece_GameTrickShotTimer>().Show();
				MainCamera.Instance.EnableModelLookAt = true;
				break;
			
			case State.WaitingForTrick:
				break;
			
			case State.Entering:
				break;
			
			case State.Photographing:
				// Open screen
				GUIScreen_GamePhoto photoScreen = GUIScreen.Get<GUIScreen_GamePhoto>();
								
				photoScreen.IsAutomaticPhoto = !IsTakingPauseTrickShot;
				
				if (GUIScreenManager.PushScreen(photoScreen) == false )
				{
					// Screen not pushed, abort the shot
					StopOfferingEffects();
					TimeScaleManager.SetTimeScale("game_trickshot", 1.0f ); 
					GUIPiece.Get<GUIPiece_GameTrickShotTimer>().Hide();

					// The assignment below uses this override, so a failed push leaves the manager
					// in None with normal time.
					newState = State.None;
				}
				break;
			
			case State.Exiting:
				// Note: Slow down is handled in Update code
				break;
			}
			
			m_state = newState;
			// Every state's timing is measured from this real-time stamp.
			m_stateBeginTime = Time.realtimeSinceStartup;
		}
	}

	
	void Update()
	{
		// Zero tolerance for death
		if( Player.Instance == null || Player.Instance is Player_Dead )
		{
			// While a screen blocks the UI, death does not cancel the shot, so the photo screen
			// can finish.
			if( GUIScreenManager.IsBlocked == false )
			{
				SetState(State.None);
				return;
			}
		}

		// Update state logic
		switch (m_state)
		{
		case State.None:
			break;
		
		case State.Offering:
			if( StateTime >= offeringDuration )
			{
				// Took too damn long, the player didn't perform the trick!
				TakePhoto();
			}
			break;
		
		case State.WaitingForTrick:
			{
				if( StateTime >= m_waitForTrickDuration )
				{
					// Player did the trick, trick is completed
					m_hasPerformedTrick = true;
					TakePhoto();
				}
				break;
			}
		
		case State.Entering:
			if( StateTime >= timeEffectDuration ) 
			{
				// Enforce slowdown
				TimeScaleManager.SetTimeScale("game_trickshot", 0.0f ); 
				// Trickshot screen is in the process of coming up, but is effectively a randomly shaped lerp eh?
				SetState( State.Photographing );
			}
			else
			{
				// Ramps the time scale down. With a duration of 0.3 and 0.15 s elapsed, the scale
				// is 0.5. A zero duration takes the branch above, so there is no division here.
				float lerp = StateTime / timeEffectDuration;
				TimeScaleManager.SetTimeScale("game_trickshot", 1.0f - lerp); 
			}
			break;
		
		case State.Photographing:
			// Poll for screen removal
			break;
		
		case State.Exiting:
			if( m_isPauseTrickShot == true )
			{
				// When taking a pause trickshot we will normally do so in the middle of a trickshot offering
				// In this case we want time to resume at 1.0 immediately to ensure that the offering period delay
				// stays synchronised and doesn't get confused thinking that more time has passed than actually has.
				SetState(State.None);
			}
			else
			{
				if( StateTime >= timeEffectDuration ) 
				{
					// Enforce normal speed
					TimeScaleManager.SetTimeScale("game_trickshot", 1.0f ); 
					SetState( State.None );
				}
				else
				{
					float lerp = StateTime / timeEffectDuration;
					// Ramps the time scale back up. At 0.15 of 0.3 s the scale is 0.5, and it
					// reaches 1.0 in the branch above.
					TimeScaleManager.SetTimeScale("game_trickshot", lerp); 
				}
			}
			break;
		}
	}
	#endregion

	#region Private
	bool				m_isPauseTrickShot;
	bool				m_hasPerformedTrick;
	State				m_state;
	float				m_stateBeginTime;
	float				m_waitForTrickDuration;
	#endregion 
}
