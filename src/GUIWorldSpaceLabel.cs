/*
 * Runs a label that follows a world object. Its root widget fades in and out, driven by a small
 * state machine that Update advances. The background width follows the text. After each enable, a
 * warning object flashes up to warningCount times, with a sound each time. The side icon fades out
 * once the follower first reaches the screen. LateUpdate clamps the label inside padded screen
 * bounds.
 */
using UnityEngine;

public class GUIWorldSpaceLabel : MonoBehaviour
{
	private enum State
	{
		Init = 0,
		Showing,
		Hiding,
		Hidden,
	}
	
	public UISprite costumeIcon;
	public UILabel label;
	public UISprite icon;
	public UIWidget root;
	public UIWidget background;
	public GameObject warningObject;
	public Sound warningSound;
	
	public float showDuration = 0.15f;
	public float hideDuration = 0.4f;
	public float baseWidth = 200.0f;
	public float minWidth = 400.0f;
	public float maxWidth = 600.0f;
	public bool constrainToScreen = true;
	public float screenPaddingLeft = 150.0f;
	public float screenPaddingRight = 150.0f;
	public float screenPaddingTop = 400.0f;
	public float screenPaddingBottom = 150.0f;

	public float warningInterval = 0.5f;
	public int warningCount = 3;
	
	SimpleStateMachine<State> m_state = new SimpleStateMachine<State>();
	private GUIGameObjectFollower m_follower;
	/// <summary>
	/// Compared against the integer warningCount and counted up by 1 for each warning.
	/// </summary>
	private float m_warningsShown;
	private float m_timeUntilWarning;
	
	private bool m_iconIsVisible;
	
	public bool IsShowing
	{
		get
		{
			return m_state.State == State.Showing;
		}
	}
	
	public bool IsHidden
	{
		get
		{
			return m_state.State == State.Hidden;
		}
	}
	
	public GUIGameObjectFollower Follower
	{
		get
		{
			return m_follower;
		}
	}
	
	public string CostumeIconName
	{
		get
		{
			return costumeIcon.spriteName;
		}
		set
		{
			costumeIcon.spriteName = value;
		}
	}
	
	public string Text
	{
		get
		{
			return label.text;
		}
		set
		{
			label.text = value;
			// The width is the printed text width plus baseWidth, clamped to a range. For example,
			// text 150 wide gives 350, which becomes 400. Text 500 wide gives 700, which becomes
			// 600.
			background.width = (int)Mathf.Clamp(label.printedSize.x + baseWidth, minWidth, maxWidth);
		}
	}
	
	public string IconName
	{
		get
		{
			return icon.spriteName;
		}
		set
		{
			icon.spriteName = value;
		}
	}
	
	public int Width
	{
		get
		{
			return background.width;
		}
	}
	
	/// <summary>
	/// Restores full icon alpha so that LateUpdate can fade the icon again once it is on screen. It
	/// resets only the warning delay, not the count.
	/// </summary>
	public void ShowLabel()
	{
		m_timeUntilWarning = warningInterval;
		m_iconIsVisible = true;
		
		Go.killAllTweensWithTarget(icon);
		icon.alpha = 1.0f;
		
		Go.killAllTweensWithTarget(root);
		root.alpha = 0.0f;
		Go.to(root, showDuration, new GoTweenConfig().floatProp("alpha", 1.0f).setEaseType(GoEaseType.Linear));
		m_state.SetState(State.Showing);
	}
	
	public void HideLabel()
	{
		Go.killAllTweensWithTarget(root);
		Go.to(root, hideDuration, new GoTweenConfig().floatProp("alpha", 0.0f).setEaseType(GoEaseType.Linear));
		m_state.SetState(State.Hiding);
	}
	
	private void OnEnable()
	{
		m_state.StateEntered += OnStateEntered;
		
		root.alpha = 0.0f;
		// A timer of 0 makes the first warning fire on the first Update.
		m_state.SetState(State.Init);
		
		m_warningsShown = 0;
		m_timeUntilWarning = 0;
		HideWarning();
	}
	
	private void OnDisable()
	{
		Go.killAllTweensWithTarget(root);
		
		root.alpha = 0.0f; // Just to make sure we're hidden
		m_state.SetState(State.Hidden);

		m_state.StateEntered -= OnStateEntered;
	}
	
	private void Awake()
	{
		m_follower = GetComponent<GUIGameObjectFollower>();
	}
	
	private void ShowWarning()
	{
		warningObject.SetActive(true);
		SoundManager.Instance.PlaySound(warningSound, SoundGroup.UI);
	}

	private void HideWarning()
	{
		warningObject.SetActive(false);
	}
	
	// Update is called once per frame
	private void Update()
	{
		m_state.UpdateState();
		switch (m_state.State)
		{
		case State.Hiding:
		{
			// The label becomes Hidden after hideDuration seconds in Hiding, as measured by
			// StateRealTime.
			if (m_state.StateRealTime >= hideDuration)
			{
				m_state.SetState(State.Hidden);
			}
		} break;
		}
		
		// With an interval of 0.5 and a count of 3, a warning fires at once and hides when under
		// 0.2 s remains, which is 0.3 s later. It then fires again at 0, and so on. After the
		// third warning, the loop keeps running while time remains, so the last warning still
		// hides.
		if (m_warningsShown < warningCount || m_timeUntilWarning > 0.0f)
		{
			m_timeUntilWarning -= Time.deltaTime;
			if (m_warningsShown < warningCount && m_timeUntilWarning <= 0.0f)
			{
				m_timeUntilWarning = warningInterval;
				m_warningsShown += 1;
				ShowWarning();
			}
			else if (warningObject.activeSelf && m_timeUntilWarning < 0.2f)
			{
				HideWarning();
			}
		}
	}
	
	private void LateUpdate()
	{
		// Check if we're on-screen
		if (m_follower.IsOnScreen && m_iconIsVisible)
		{
			m_iconIsVisible = false;
			Go.to(icon, hideDuration, new GoTweenConfig().floatProp("alpha", 0.0f).setEaseType(GoEaseType.Linear));
		}
		
		// Constraint position
		if (constrainToScreen)
		{
			Vector3 position = transform.localPosition;
			
			// Backgrounds wider than 300 move the right-hand limit inward by the extra width.
			float extraWidth = Mathf.Max(background.width - 300, 0);
			// Half the screen size in UI units. For example, 1920 pixels with an adjustment of 1
			// gives 960, so x is clamped to [-810, 810 - extraWidth] with the default padding.
			int width = (int)(UICamera.mainCamera.pixelWidth * UIRoot.GetPixelSizeAdjustment(gameObject) / 2.0f);
			int height = (int)(UICamera.mainCamera.pixelHeight * UIRoot.GetPixelSizeAdjustment(gameObject) / 2.0f);
			
			position.x = Mathf.Clamp(position.x, -width + screenPaddingLeft, width - screenPaddingRight - extraWidth);
			position.y = Mathf.Clamp(position.y, -height + screenPaddingBottom, height - screenPaddingTop);
			
			transform.localPosition = position;
		}
	}
	
	private void OnStateEntered(State state)
	{
	}
}
