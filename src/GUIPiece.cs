/*
 * Manages UI pieces that show and hide through their child GUITransitions, with a timed state
 * machine of Hidden, Showing and Hiding. Every piece registers itself in a static list in Awake,
 * so the static lookups and bulk calls can reach it. Show and Hide start the transitions and
 * record end times on the unscaled real-time clock. Update then finishes a hide once its time is
 * up, by deactivating the GameObject and calling OnHidden. Subclasses react through the OnShowing,
 * OnHiding, OnHidden, OnUpdate and OnBack overrides.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIPiece : MonoBehaviour
{
	/// <summary>
	/// Showing covers the whole time the piece is visible, including its show transition. Hiding
	/// lasts until m_hideEndTime passes.
	/// </summary>
	private enum State
	{
		Hidden,
		Showing,
		Hiding,
	}
	
	/// <summary>
	/// Pieces are added in Awake and removed in OnDestroy.
	/// </summary>
	private static List<GUIPiece> s_pieces = new List<GUIPiece>();

	public float minShowDuration;
	public float minHideDuration;

	private GUITransition[]	m_localTransitions;
	private State			m_pieceState;
	private float			m_showStartTime;
	private float			m_showEndTime;
	private float			m_hideEndTime;

	public static T Get<T>() where T : GUIPiece
	{
		// Returns the registered piece that FindByType matches for T, cast to T.
		return ListUtils.FindByType<GUIPiece>(s_pieces, typeof(T)) as T;
	}

	public static GUIPiece Find(string pieceName)
	{
		return ListUtils.FindByName<GUIPiece>(s_pieces, pieceName);
	}

	public static bool HasPopPieces()
	{
		// The search stops at the first fully shown piece whose OnBack returns true.
		foreach(GUIPiece piece in s_pieces)
		{
			if (piece.IsShown && piece.OnBack())
			{
				return true;
			}
		}
		return false;
	}
	
	public virtual bool OnBack()
	{
		return false;
	}
	
	public static void SnapHideAll()
	{
		s_pieces.ForEach(delegate(GUIPiece piece)
		{
			piece.SnapHide();
		});
	}
	
	public bool IsShowing
	{
		get
		{
			return m_pieceState == State.Showing;
		}
	}
	
	public bool IsShown
	{
		get
		{
			// The show transition must also have finished. For example, Show at 10.0 with a
			// duration of 0.5 makes this true from 10.5 on.
			return m_pieceState == State.Showing && Time.realtimeSinceStartup >= m_showEndTime;
		}
	}
	
	public bool IsHiding
	{
		get
		{
			return m_pieceState == State.Hiding;
		}
	}
	
	public float TimeSinceShow
	{
		get
		{
			return Time.realtimeSinceStartup - m_showStartTime;
		}
	}

	public float Show()
	{
		// A second Show while already showing returns 0 and does not restart the transitions.
		if (IsShowing)
		{
			return 0.0f;
		}
		
		m_pieceState = State.Showing;
		gameObject.SetActive(true);
		
		// The duration is the longest of minShowDuration and every autoShow transition. For
		// example, a minimum of 0.3 with transitions of 0.2 and 0.6 gives 0.6.
		float showDuration = minShowDuration;

		foreach(GUITransition transition in m_localTransitions)
		{
			if (transition.autoShow)
			{
				float duration = transition.Show();
				showDuration = Mathf.Max(duration, showDuration);
			}
		}

		m_showStartTime = Time.realtimeSinceStartup;
		m_showEndTime = m_showStartTime + showDuration;

		OnShowing();
		return showDuration;
	}

	public float Hide()
	{
		// Calling Hide while hidden or already hiding returns 0 and leaves the timers unchanged.
		if (!IsShowing)
		{
			return 0.0f;
		}

		m_pieceState = State.Hiding;
		float hideTime = GUITransitionUtils.HideAll(m_localTransitions);
		// The hide lasts at least minHideDuration, even when the transitions finish sooner.
		if (hideTime < minHideDuration)
		{
			hideTime = minHideDuration;
		}
		m_hideEndTime = Time.realtimeSinceStartup + hideTime;
		
		OnHiding();
		return hideTime;
	}

	public void SnapHide()
	{
		if (!IsShowing)
		{
			return;
		}
		
		// Passes through Hiding so that OnHiding runs, then reaches Hidden within the same call
		// without waiting for Update.
		m_pieceState = State.Hiding;
		GUITransitionUtils.SnapHideAll(m_localTransitions);
		
		OnHiding();
		
		m_pieceState = State.Hidden;
		OnHidden();
	}
	
	virtual protected void OnShowing()
	{
	}
	
	virtual protected void OnHiding()
	{
	}
	
	virtual protected void OnHidden()
	{
	}
	
	virtual protected void Awake()
	{
		s_pieces.Add(this);

		// The true argument includes inactive children. Each transition's object is then activated
		// so that it can run.
		m_localTransitions = GetComponentsInChildren<GUITransition>(true);
		ListUtils.ForEach(m_localTransitions, delegate(GUITransition transition)
		{
			transition.gameObject.SetActive(true);
		});
	}
	
	virtual protected void Start()
	{
		// Initial visibility
		if (m_pieceState == State.Hidden)
		{
			gameObject.SetActive(false);
		}
	}
	
	virtual protected void OnEnable()
	{
	}
	
	virtual protected void OnDisable()
	{
	}
	
	virtual protected void OnDestroy()
	{
		s_pieces.Remove(this);
	}
	
	virtual protected void OnUpdate()
	{
	}

	private void Update()
	{
		switch (m_pieceState)
		{
		case State.Hidden:
		{
		} break;
		case State.Showing:
		{
			OnUpdate();
		} break;
		case State.Hiding:
		{
			// Uses realtimeSinceStartup, so the hide ends on time even when timeScale is changed.
			if (Time.realtimeSinceStartup >= m_hideEndTime)
			{
				gameObject.SetActive(false);
				m_pieceState = State.Hidden;
				OnHidden();
			}
		} break;
		}
	}
}
