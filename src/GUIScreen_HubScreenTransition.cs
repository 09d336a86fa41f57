/*
 * A routing screen sits between hub screens, swapping the screen stack and the hub background.
 * TransitionTo records the target and puts this screen on top, either by popping back to it
 * (remembering the screen that was popped) or by resetting the stack. Once both this screen and
 * the background finish animating, OnUpdate pushes the recorded target. When the route comes back
 * to this screen with no target, it pushes the remembered screen with its previous background, or
 * pops itself and hides the background.
 */
using UnityEngine;

public class GUIScreen_HubScreenTransition : GUIScreen
{
	public GUIScreen m_nextScreen;
	public GUIScreen m_lastScreen;
	public GUIScreen m_poppedScreen;
	public string m_poppedBackgroundName;
	public string m_backgroundName;

    public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
    {
        // While idle the camera follows the last screen shown, so the view holds steady during the
        // swap.
        GUIScreen screen = m_nextScreen ? m_nextScreen : m_lastScreen;
		if(screen)
		{
            return screen.UpdateCameraTarget(deltaTime, elapsedTime, initialTarget, ref currentTarget);
		}
        return false;
    }

	public bool TransitionTo(GUIScreen screen, string backgroundName, bool snap = false)
	{
		// Refuses while the manager is blocked or when the target already has the current screen's
		// name.
		if(!GUIScreenManager.IsBlocked && GUIScreenManager.CurrentScreen.name != screen.name)
		{
			// Saved so that returning to the popped screen can restore its background.
			m_poppedBackgroundName = m_backgroundName;

			if(snap)
			{
				// Snap skips the routing step: the target goes straight on top of this screen, the
				// hub and the title screen, and no return screen is kept.
				GUIScreenManager.SetScreens(screen, this, GUIScreen.Get<GUIScreen_Hub>(), GUIScreen.Get<GUIScreen_Title>());
				m_lastScreen = screen;
				m_poppedScreen = null;
				m_nextScreen = null;
				m_backgroundName = backgroundName;
			}
			else
			{
				m_nextScreen = screen;
				m_backgroundName = backgroundName;
				if(GUIScreenManager.IsScreenInStack(this))
				{
					m_poppedScreen = GUIScreenManager.CurrentScreen;
					GUIScreenManager.PopToScreen(this);
				}
				else
				{
					m_poppedScreen = null;
					GUIScreenManager.SetScreens(this, GUIScreen.Get<GUIScreen_Hub>(), GUIScreen.Get<GUIScreen_Title>());
				}
			}


			GUIPiece.Get<GUIPiece_HubScreenBackground>().ShowBackground(backgroundName, snap);

			return true;
		}

		return false;
	}

	public override void OnOpening()
	{
		base.OnOpening();
	}
	
	public override void OnOpened()
	{
		base.OnOpened();
	}
	
	public override void OnClosed()
	{
		base.OnClosed();
	}
	
	public override void OnUpdate()
	{
		base.OnUpdate();

		GUIPiece_HubScreenBackground background = GUIPiece.Get<GUIPiece_HubScreenBackground>();
		// Waits until both animations finish, so a push never cuts into a running transition.
		if(!IsTransitioning && !background.IsTransitioning)
		{
			// Example: going from profile to shop stores profile here; pressing back on the shop
			// lands on this screen with no target, so profile is pushed again with its old
			// background.
			if(!m_nextScreen && m_poppedScreen)
			{
				m_nextScreen = m_poppedScreen;
				m_backgroundName = m_poppedBackgroundName;
				m_poppedScreen = null;
				background.ShowBackground(m_backgroundName);
			}

			if(m_nextScreen)
			{
				m_lastScreen = m_nextScreen;
				m_nextScreen = null;
				GUIScreenManager.PushScreen(m_lastScreen);
			}
			else
			{
				GUIScreenManager.PopScreen();
				background.EnableWorldRenderingAndHide();
			}
		}
	}
	
	public override void OnClosing()
	{
		base.OnClosing();
	}
}
