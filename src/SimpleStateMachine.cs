using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Holds one state and the time it was entered, and reports enter, exit and per-update events.
/// </summary>
public class SimpleStateMachine<T>
{
	public event Action<T> StateEntered;
	public event Action<T, T> StateExited;

	// A plain field so an owner may also assign its handler directly.
	public Action<T, float, float> StateUpdated;

	private T m_state;
	private bool m_hasState;
	private float m_startRealTime;
	private float m_startGameTime;

	public T State
	{
		get { return m_state; }
	}

	public float StateRealTime
	{
		get { return Time.realtimeSinceStartup - m_startRealTime; }
	}

	/// <summary>
	/// Setting the current state again does nothing unless forced; a forced repeat exits and
	/// re-enters it and restarts its time.
	/// </summary>
	public void SetState(T state, bool force = false)
	{
		if (m_hasState && !force && EqualityComparer<T>.Default.Equals(m_state, state))
		{
			return;
		}

		T oldState = m_state;
		if (m_hasState && StateExited != null)
		{
			StateExited(oldState, state);
		}

		m_state = state;
		m_hasState = true;
		ResetStartTime();

		if (StateEntered != null)
		{
			StateEntered(state);
		}
	}

	public void ResetStartTime()
	{
		m_startRealTime = Time.realtimeSinceStartup;
		m_startGameTime = Time.time;
	}

	/// <summary>
	/// Call once a frame; passes the real and game time spent in the current state.
	/// </summary>
	public void UpdateState()
	{
		if (StateUpdated != null)
		{
			StateUpdated(m_state, StateRealTime, Time.time - m_startGameTime);
		}
	}
}
