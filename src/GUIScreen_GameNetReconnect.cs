/*
 * Overlay for a lost network connection that lets the player retry or cancel, with game time
 * frozen while it is open. The client's Connecting, Disconnected and Ready events switch the view
 * between the retry/cancel buttons, a connecting indicator and a success indicator. A successful
 * reconnect or a cancel moves on to the restart screen. Handlers are attached in OnOpening and
 * detached in OnClosing, so client events drive this screen only while it is open.
 */
using UnityEngine;

public class GUIScreen_GameNetReconnect : GUIScreen
{
	public GUITransition[] buttonTransitions;
	public GUIButton retryButton;
	public GUIButton cancelButton;
	public GUITransition connectingTransition;
	public GUITransition successTransition;

	public Transform errorPivot;
	public float errorShakeAmount = 20.0f;
	public float errorShakeDuration = 0.5f;
	public Sound errorSound;

	/////////////////////////////////////////////////////////////////////////////
	// GUIScreen functions
	/////////////////////////////////////////////////////////////////////////////

	protected override void Awake()
	{
		base.Awake();
	}

	public override void OnOpened()
	{
		base.OnOpened();
		// Requests a zero time scale under the "net_reconnect" key; OnClosed sets the same key
		// back to 1.
		TimeScaleManager.SetTimeScale("net_reconnect", 0.0f);
	}

	public override void OnOpening()
	{
		base.OnOpening();

		// Starts disabled; OnUpdate enables it once the client reports it is ready to connect.
		retryButton.IsDisabled = true;
		Singleton<NetClient>.Instance.Connecting += OnClientConnecting;
		Singleton<NetClient>.Instance.Disconnected += OnClientDisconnected;
		Singleton<NetClient>.Instance.Ready += OnClientReady;
		retryButton.Clicked += OnRetryClick;
		cancelButton.Clicked += OnCancelClick;
	}

	public override void OnClosing()
	{
		base.OnClosing();

		// Must mirror the subscriptions in OnOpening exactly, or a reopened screen would run each
		// handler twice.
		Singleton<NetClient>.Instance.Connecting -= OnClientConnecting;
		Singleton<NetClient>.Instance.Disconnected -= OnClientDisconnected;
		Singleton<NetClient>.Instance.Ready -= OnClientReady;
		retryButton.Clicked -= OnRetryClick;
		cancelButton.Clicked -= OnCancelClick;
	}

	public override void OnClosed()
	{
		base.OnClosed();
		TimeScaleManager.SetTimeScale("net_reconnect", 1.0f);
	}

	public override void OnUpdate()
	{
		base.OnUpdate();

		// Recomputed on every update, so any value set by OnError or OnRetryClick lasts only until
		// the next frame.
		retryButton.IsDisabled = !Singleton<NetClient>.Instance.IsReadyToConnect;
	}

	/////////////////////////////////////////////////////////////////////////////
	// private functions
	/////////////////////////////////////////////////////////////////////////////

	private void OnClientConnecting(string gameCode, NetCommType commType)
	{
		GUITransitionUtils.HideAll(buttonTransitions);
		connectingTransition.Show();
		successTransition.Hide();
	}

	private void OnClientDisconnected(NetDisconnectReason reason)
	{
		OnError();
	}

	private void OnClientReady()
	{
		GUITransitionUtils.HideAll(buttonTransitions);
		connectingTransition.Hide();
		successTransition.Show();
		GUIScreenManager.SetScreen<GUIScreen_GameRestart>();
	}

	private void OnError()
	{
		GUITransitionUtils.ShowAll(buttonTransitions);
		connectingTransition.Hide();
		successTransition.Hide();

		// Killing earlier tweens first stops repeated errors from stacking shakes on the pivot;
		// the punch ease rotates it by errorShakeAmount around z over errorShakeDuration seconds.
		Go.killAllTweensWithTarget(errorPivot);
		Go.to(errorPivot, errorShakeDuration, new GoTweenConfig()
			.localRotation(new Vector3(0.0f, 0.0f, errorShakeAmount), false)
			.setEaseType(GoEaseType.Punch)
		);
		SoundManager.Instance.PlaySound(errorSound, SoundGroup.UI);
		retryButton.IsDisabled = false;
	}

	private void OnRetryClick(GUIButton button)
	{
		retryButton.IsDisabled = true;
		// A false return from Reconnect is handled like a disconnect: the buttons come back and
		// the error feedback plays.
		if (!Singleton<NetClient>.Instance.Reconnect())
			OnError();
	}

	private void OnCancelClick(GUIButton button)
	{
		// Cancel tears down both the client and the local server before leaving for the restart
		// screen.
		Singleton<NetClient>.Instance.Disconnect();
		Singleton<NetServer>.Instance.Shutdown();
		GUIScreenManager.SetScreen<GUIScreen_GameRestart>();
	}
}
