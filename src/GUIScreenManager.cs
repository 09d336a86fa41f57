using UnityEngine;
using System.Collections.Generic;
using KTPlayLeaderboard;

/// <summary>
/// Keeps the stack of screens; only the top one is open. A change closes the open screen and
/// opens the new top together: the closing screen's pieces that the new one does not use hide,
/// the new one's pieces show, and the manager stays blocked until the longest of these
/// transitions (at least each screen's minTransitionDuration) ends in real time. Touches that hit
/// no widget fall through to it: it counts them, hands them to the current screen and turns
/// swipes into gestures. Back goes to the pieces first, then to the current screen.
/// </summary>
public class GUIScreenManager : Singleton<GUIScreenManager>
{
	public Camera uiCamera;
	public UIRoot uiRoot;

	// The screen opened at start.
	public GUIScreen firstScreen;

	// A drag of this fraction of the screen height makes a swipe.
	public float swipeDistance = 0.08f;

	// The leaderboard loading the KTPlay result, which OnLeaderBoardFromKT hands on.
	public System.Action<OnlineClient.Result, KTLeaderboardPaginator> CallLeaderBoardBack;

	private List<GUIScreen> m_stack = new List<GUIScreen>();
	private GUIScreen m_openScreen;
	private GUIScreen m_openingScreen;
	private List<GUIScreen> m_closingScreens = new List<GUIScreen>();
	private float m_transitionEndTime;
	private int m_fallThroughPressCount;
	private bool m_hasSwiped;

	public static GUIScreen CurrentScreen
	{
		get { return Instance.m_stack.Count > 0 ? Instance.m_stack[Instance.m_stack.Count - 1] : null; }
	}

	public static bool IsBlocked
	{
		get { return Instance.m_openingScreen || Instance.m_closingScreens.Count > 0; }
	}

	public static int FallThroughPressCount
	{
		get { return Instance.m_fallThroughPressCount; }
	}

	public static bool IsScreenInStack(GUIScreen screen)
	{
		return Instance.m_stack.Contains(screen);
	}

	public static void SetScreen<T>() where T : GUIScreen
	{
		SetScreens(GUIScreen.Get<T>());
	}

	/// <summary>
	/// Replaces the whole stack; the first screen given is the top.
	/// </summary>
	public static void SetScreens(params GUIScreen[] screens)
	{
		Instance.m_stack.Clear();
		for (int i = screens.Length - 1; i >= 0; --i)
		{
			Instance.m_stack.Add(screens[i]);
		}
		Instance.OpenTopScreen();
	}

	/// <summary>
	/// Refused when the screen is already stacked.
	/// </summary>
	public static bool PushScreen(GUIScreen screen)
	{
		if (IsScreenInStack(screen))
		{
			return false;
		}
		Instance.m_stack.Add(screen);
		Instance.OpenTopScreen();
		return true;
	}

	public static bool PushScreen<T>() where T : GUIScreen
	{
		return PushScreen(GUIScreen.Get<T>());
	}

	/// <summary>
	/// Refused when the top is the only screen.
	/// </summary>
	public static bool PopScreen()
	{
		if (Instance.m_stack.Count < 2)
		{
			return false;
		}
		Instance.m_stack.RemoveAt(Instance.m_stack.Count - 1);
		Instance.OpenTopScreen();
		return true;
	}

	/// <summary>
	/// Replaces the top screen, so the one beneath is never reopened on the way.
	/// </summary>
	public static bool PopAndPushScreen(GUIScreen screen)
	{
		if (IsScreenInStack(screen) || Instance.m_stack.Count == 0)
		{
			return false;
		}
		Instance.m_stack[Instance.m_stack.Count - 1] = screen;
		Instance.OpenTopScreen();
		return true;
	}

	/// <summary>
	/// Pops every screen above the given one, which must be stacked.
	/// </summary>
	public static void PopToScreen(GUIScreen screen)
	{
		List<GUIScreen> stack = Instance.m_stack;
		stack.RemoveRange(stack.IndexOf(screen) + 1, stack.Count - stack.IndexOf(screen) - 1);
		Instance.OpenTopScreen();
	}

	/// <summary>
	/// KTPlay's leaderboard answer, passed on to the board that asked.
	/// </summary>
	public void OnLeaderBoardFromKT(KTLeaderboardPaginator paginator, KTError error)
	{
		if (CallLeaderBoardBack != null)
		{
			CallLeaderBoardBack(error == null ? OnlineClient.Result.Success : OnlineClient.Result.DataUnavailable, paginator);
		}
	}

	private void OpenTopScreen()
	{
		GUIScreen top = CurrentScreen;
		GUIScreen closing = m_openScreen;
		if (top == closing)
		{
			return;
		}
		m_openScreen = top;

		float duration = 0f;
		if (closing)
		{
			m_openingScreen = null;
			m_closingScreens.Add(closing);
			closing.OnClosing();
			foreach (GUIPiece piece in closing.pieces)
			{
				// Pieces the new screen also uses stay up.
				if (!top || System.Array.IndexOf(top.pieces, piece) < 0)
				{
					duration = Mathf.Max(duration, piece.Hide());
				}
			}
			duration = Mathf.Max(duration, GUITransitionUtils.HideAll(closing.LocalTransitions), closing.minTransitionDuration);
		}

		if (top)
		{
			m_closingScreens.Remove(top);
			m_openingScreen = top;
			top.OnOpening();
			// A screen changed within OnOpening has taken over.
			if (m_openScreen != top)
			{
				return;
			}
			foreach (GUIPiece piece in top.pieces)
			{
				duration = Mathf.Max(duration, piece.Show());
			}
			foreach (GUITransition transition in top.LocalTransitions)
			{
				if (transition.autoShow)
				{
					duration = Mathf.Max(duration, transition.Show());
				}
			}
			duration = Mathf.Max(duration, top.minTransitionDuration);
		}

		// A change made mid-transition waits for the earlier one as well.
		m_transitionEndTime = Mathf.Max(m_transitionEndTime, Time.realtimeSinceStartup + duration);
	}

	protected override void Awake()
	{
		base.Awake();
		UICamera.fallThrough = gameObject;
	}

	private void Start()
	{
		SetScreens(firstScreen);
	}

	private void Update()
	{
		if (IsBlocked && Time.realtimeSinceStartup >= m_transitionEndTime)
		{
			List<GUIScreen> closed = new List<GUIScreen>(m_closingScreens);
			m_closingScreens.Clear();
			closed.ForEach(screen => screen.OnClosed());

			GUIScreen opened = m_openingScreen;
			m_openingScreen = null;
			if (opened)
			{
				opened.OnOpened();
			}
		}

		// Android's back key.
		if (Input.GetKeyDown("escape") && !IsBlocked && CurrentScreen && !GUIPiece.HasPopPieces())
		{
			CurrentScreen.OnBack();
		}
	}

	// NGUI sends presses and drags that hit no widget here (UICamera.fallThrough).
	private void OnPress(bool isPressed)
	{
		m_fallThroughPressCount = Mathf.Max(0, m_fallThroughPressCount + (isPressed ? 1 : -1));
		if (isPressed)
		{
			m_hasSwiped = false;
		}
		if (CurrentScreen)
		{
			CurrentScreen.OnPress(isPressed);
		}
	}

	// One gesture per press, along the drag's longer axis.
	private void OnDrag(Vector2 delta)
	{
		Vector2 drag = UICamera.currentTouch.totalDelta;
		if (m_hasSwiped || !CurrentScreen || drag.magnitude < swipeDistance * Screen.height)
		{
			return;
		}
		m_hasSwiped = true;
		if (Mathf.Abs(drag.x) > Mathf.Abs(drag.y))
		{
			CurrentScreen.OnGesture(drag.x < 0f ? GUIGestureType.SwipeLeft : GUIGestureType.SwipeRight);
		}
		else
		{
			CurrentScreen.OnGesture(drag.y < 0f ? GUIGestureType.SwipeDown : GUIGestureType.SwipeUp);
		}
	}
}
