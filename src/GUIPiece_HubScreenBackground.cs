/*
 * Switches the hub's 3D background layer between named Background entries, each with its own
 * transition, optional screen overlay widget and particle systems. ShowBackground hides the
 * current entry (snapping it, or fading it with crossFadeBackground enabled), swaps
 * m_currentBackground, shows the new entry and raises BackgroundHiding and BackgroundShowing
 * around the swap. Once the current transition reports IsShown, OnUpdate switches off world camera
 * drawing and the cross-fade renderer, and hiding the piece switches world drawing back on.
 * EnableWorldRenderingAndHide turns world drawing on at once and hides the piece a few updates
 * later through the m_hideDelayFrameCount countdown in OnUpdate.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// Manage the 3D rendering layer of each UIScreen
// Will fade from one to the next
public class GUIPiece_HubScreenBackground : GUIPiece 
{
	/// <summary>
	/// One selectable background; name is the key ShowBackground matches on.
	/// </summary>
	[Serializable]
	public class Background 
	{
		public string name;
		public GUITransition transition;
		public UIWidget screenOverlay;
		public ParticleSystem[] particles;
	}
	
	/// <summary>
	/// Searched in order by name, and element 0 is the fallback when no name matches, so the list
	/// must not be empty when ShowBackground runs.
	/// </summary>
	public List<Background> backgrounds = new List<Background>();
	/// <summary>
	/// Enabled only during a non-snapped swap, and disabled again by OnUpdate once the new
	/// transition reports IsShown.
	/// </summary>
	public Renderer crossFadeBackground;
	
	public Action<string> BackgroundShowing;
	public Action<string> BackgroundHiding;
	
	/// <summary>
	/// True during the delayed-hide countdown as well as while the current transition is moving;
	/// false with no current background and no countdown.
	/// </summary>
	public bool IsTransitioning
	{
		get
		{
			if (m_hideDelayFrameCount > 0)
				return true;
			if (m_currentBackground != null)
				return m_currentBackground.transition.IsTransitioning;
			return false;
		}
	}

	/// <summary>
	/// Hide runs from OnUpdate, not here: the counter starts at HideWaitFrameCount (3), counts down
	/// 2, 1, 0, and Hide is called on the third update.
	/// </summary>
	public void EnableWorldRenderingAndHide()
	{
		MainCamera.Instance.IsDrawingEnabled = true;
		m_hideDelayFrameCount = HideWaitFrameCount;
	}

	void EnableParticles(ParticleSystem particles)
	{
		particles.enableEmission = true;
	}

	/// <summary>
	/// Unlike EnableParticles, this also removes particles already alive, not just stopping
	/// emission.
	/// </summary>
	void ClearParticles(ParticleSystem particles)
	{
		particles.enableEmission = false;
		particles.Clear();
	}
	
	/// <summary>
	/// A resolved target equal to the current one does nothing, so repeated calls don't restart
	/// transitions or re-raise events. With snap, world drawing goes off at once; otherwise
	/// OnUpdate turns it off when the new transition finishes.
	/// </summary>
	public void ShowBackground(string backgroundName, bool snap = false)
	{
		Background targetBackground = backgrounds.Find((b) => { return b.name == backgroundName; });
		if (targetBackground == null)
			targetBackground = backgrounds[0];

		if (targetBackground != m_currentBackground)
		{
			if (IsShowing == false)
				Show();

			if (m_currentBackground != null)
			{
				if (BackgroundHiding != null) BackgroundHiding(m_currentBackground.name);

				if (snap)
				{
					m_currentBackground.transition.SnapHide();
				}
				else
				{
					m_currentBackground.transition.Hide();
					crossFadeBackground.enabled = true;
				}
				
				// The old particles are cleared at once, even when the old background is still
				// fading out.
				ListUtils.ForEach(m_currentBackground.particles, ClearParticles);
			}
			
			m_currentBackground = targetBackground;
			
			if (snap)
			{
				m_currentBackground.transition.SnapShow();
				MainCamera.Instance.IsDrawingEnabled = false;
			}
			else
			{
				m_currentBackground.transition.Show();
			}

			// Remove any fading out from the old background
			if (m_currentBackground.screenOverlay)
			{
				Go.killAllTweensWithTarget(m_currentBackground.screenOverlay);
				// Killing tweens first stops a running HideCurrentScreenOverlay fade from
				// overwriting this alpha.
				m_currentBackground.screenOverlay.alpha = 1f;
			}
			
			ListUtils.ForEach(m_currentBackground.particles, EnableParticles);
			
			if (BackgroundShowing != null) BackgroundShowing(m_currentBackground.name);
		}
	}

	/// <summary>
	/// Fades the overlay alpha to 0 over duration seconds with a quint-out ease, killing any tween
	/// already on it so two fades don't fight; does nothing without a current background or
	/// overlay.
	/// </summary>
	public void HideCurrentScreenOverlay(float duration)
	{
		if (m_currentBackground != null && m_currentBackground.screenOverlay)
		{
			Go.killAllTweensWithTarget(m_currentBackground.screenOverlay);
			Go.to(m_currentBackground.screenOverlay, duration, new GoTweenConfig().floatProp("alpha", 0f).setEaseType(GoEaseType.QuintOut));
		}
	}

	/// <summary>
	/// Counterpart of HideCurrentScreenOverlay, fading alpha back to 1.
	/// </summary>
	public void ShowCurrentScreenOverlay(float duration)
	{
		if (m_currentBackground != null && m_currentBackground.screenOverlay)
		{
			Go.killAllTweensWithTarget(m_currentBackground.screenOverlay);
			Go.to(m_currentBackground.screenOverlay, duration, new GoTweenConfig().floatProp("alpha", 1f).setEaseType(GoEaseType.QuintOut));
		}
	}

	protected override void OnShowing()
	{
		base.OnShowing();

		// Cancels a pending delayed hide, so showing again during the countdown keeps the piece
		// visible.
		m_hideDelayFrameCount = 0;
	}

	protected override void OnHiding()
	{
		base.OnHiding();

		// Cleanup current background
		if (m_currentBackground != null)
		{
			ListUtils.ForEach(m_currentBackground.particles, ClearParticles);

			if (BackgroundHiding != null) BackgroundHiding(m_currentBackground.name);

			// Clearing it means a later ShowBackground with the same name counts as a change and
			// shows it again.
			m_currentBackground = null;
		}

		// World drawing may have been switched off by a snapped show or by OnUpdate, so it is
		// restored whenever this layer hides.
		MainCamera.Instance.IsDrawingEnabled = true;
	}

	protected override void OnHidden()
	{
		base.OnHidden();

		m_currentBackground = null;
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();

		// The countdown takes priority: while it runs, world drawing is not switched off.
		if (m_hideDelayFrameCount > 0)
		{
			m_hideDelayFrameCount--;
			if (m_hideDelayFrameCount == 0)
				Hide();
		}
		else if (m_currentBackground != null && m_currentBackground.transition.IsShown)
		{
			// Runs on every update while the current transition reports IsShown, not just once.
			MainCamera.Instance.IsDrawingEnabled = false;
			crossFadeBackground.enabled = false;
		}
	}
	
	Background m_currentBackground;
	
	int m_hideDelayFrameCount;
	int HideWaitFrameCount = 3;
}
