/*
 * Base class for a UI screen, registered in a static list so screens can be found by type or name.
 * Opening runs in two halves: OnOpening activates the object, plays sounds and music, ducks world
 * audio, optionally lowpasses music and sets both the open and transitioning flags; OnOpened then
 * clears the transitioning flag. OnClosing clears the open flag and undoes ducking and lowpass,
 * and OnClosed deactivates the object. Update calls OnUpdate while open and OnClosingUpdate only
 * while closing; the camera and input members are defaults for subclasses to override.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public enum GUIGestureType
{
	SwipeLeft,
	SwipeRight,
	SwipeUp,
	SwipeDown
}

public class GUIScreen : MonoBehaviour
{
	public Bundle[] bundles;
	
	public GUIPiece[] pieces;
	
	public Sound[] openSounds;
	public Sound music;
	
	public bool autoLowpassMusic;
	
	public virtual Transform CurrentCommentatorPosition
	{
		get { return commentatorPosition; }
	}
	
	public Transform commentatorPosition;

	protected string AudioDuckGroupName
	{
		get { return gameObject.name; }
	}
	
	/// <summary>
	/// The as cast yields null when the found screen is not a T.
	/// </summary>
	public static T Get<T>() where T : GUIScreen 
	{ 
		return s_screens.FindByType(typeof(T)) as T;
	}

	public static GUIScreen Find(System.Type type)
	{
		return s_screens.FindByType(type);
	}

	public static GUIScreen Find(string screenName)
	{
		return s_screens.FindByName(screenName);
	}

	public GUITransition[] LocalTransitions
	{
		get { return m_localTransitions; }
	}
	
	public virtual bool UseCustomWorldCamera
	{
		get { return false; }
	}
	
	public virtual bool ShouldLookAtUICamera
	{
		get { return false; }
	}

	public bool IsOpen
	{
		get { return m_isOpen; }
	}

	public float TimeSinceOpen
	{
		// Unscaled time, so it keeps counting while the game's time scale is zero or paused.
		get { return Time.realtimeSinceStartup - m_openTime; }
	}

	public bool IsTransitioning
	{
		get { return m_isTransitioning; }
	}

	/// <summary>
	/// The default leaves currentTarget untouched and returns false.
	/// </summary>
	public virtual bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
	{
		return false;
	}

	public virtual bool UseCameraShake()
	{
		return true;
	}

	public virtual bool GetCameraRotation(ref Quaternion targetRotation)
	{
		targetRotation = Quaternion.identity;
		return true;
	}

	public virtual void OnPress(bool isPressed) 
	{
	}

	public virtual void OnOpening()
	{
		gameObject.SetActive(true);
		
		SoundManager.Instance.PlayRandomSound(openSounds, SoundGroup.World);
		
		if (music)
			SoundManager.Instance.PlayMusic(music);

		// Ducking runs only with a target below 1, keyed by the object name; OnClosing restores
		// the channel to 1 under the same condition.
		if (sfxDuckTarget < 1f)
			SoundManager.Instance.DuckChannel(DuckGroup.World, AudioDuckGroupName, sfxDuckTarget);

		if (autoLowpassMusic)
			SoundManager.Instance.SetMusicLowpass(gameObject.name, true);
		
		m_isOpen = true;
		m_openTime = Time.realtimeSinceStartup;
		m_isTransitioning = true;

		if (Opening != null)
			Opening(this);
	}

	public virtual void OnOpened()
	{
		m_isTransitioning = false;

		if (Opened != null)
			Opened(this);
	}

	public virtual void OnClosing()
	{
		// IsOpen goes false as closing starts, while IsTransitioning stays true until OnClosed,
		// which routes Update to OnClosingUpdate.
		m_isOpen = false;
		m_isTransitioning = true;

		if (hideCommentatorOnClose)
			GUIPiece.Get<GUIPiece_Commentator>().Hide();

		if (sfxDuckTarget < 1f)
			SoundManager.Instance.DuckChannel(DuckGroup.World, AudioDuckGroupName, 1f);

		if (autoLowpassMusic)
			SoundManager.Instance.SetMusicLowpass(gameObject.name, false);

		if (Closing != null)
			Closing(this);
	}

	public virtual void OnClosed()
	{
		m_isTransitioning = false;
		
		gameObject.SetActive(false);
	}

	public virtual bool OnBack()
	{
		return false;
	}

	public virtual void OnGesture(GUIGestureType gesture)
	{
	}

	public virtual void OnStart()
	{
	}

	public virtual void OnUpdate()
	{
	}

	public virtual void OnClosingUpdate()
	{
	}

	public System.Action<GUIScreen> Opening;
	public System.Action<GUIScreen> Opened;
	public System.Action<GUIScreen> Closing;

	public float minTransitionDuration = 0.5f;
	/// <summary>
	/// 1 means no ducking; values below 1 duck world sounds while this screen is open.
	/// </summary>
	public float sfxDuckTarget = 1f;
	public bool hideCommentatorOnClose = true;

	protected virtual void Awake()
	{
		// Includes inactive children, since screens are deactivated while closed.
		m_localTransitions = GetComponentsInChildren<GUITransition>(true);
		// Registered here and removed again in OnDestroy.
		s_screens.Add(this);
	}

	protected virtual void OnDestroy()
	{
		s_screens.Remove(this);
	}

	/// <summary>
	/// Screens not opened by the time Start runs are deactivated, so they begin hidden.
	/// </summary>
	void Start()
	{
		OnStart();

		if (!m_isOpen)
			gameObject.SetActive(false);
	}

	void Update()
	{
		if (IsOpen)
			OnUpdate();
		else if (IsTransitioning)
		{
			OnClosingUpdate();
		}
	}

	GUITransition[] m_localTransitions;

	bool m_isOpen;
	float m_openTime;

	bool m_isTransitioning;

	public override string ToString()
	{
		return this.name + " (GUIScreen)";
	}

	/// <summary>
	/// Shared by all screens; Get and Find search it, and entries live from Awake to OnDestroy.
	/// </summary>
	static List<GUIScreen> s_screens = new List<GUIScreen>();
}
