/*
 * Shows one online account's link status as a settings row. Start and OnShowing put the state
 * machine in None. Each Update ticks it; OnStateUpdated reads the account's flags and picks a
 * state, and OnStateEntered restyles the label, toggle, pending object and transitions for that
 * state. Clicking the toggle links or unlinks the account, and the state then follows the
 * account's flags on later updates.
 */
using UnityEngine;

public class GUIElement_HubSettingsAccount : GUIElement_Base
{
	public UISprite iconSprite;
	public UILabel nameLabel;

	public GUITransition playerNameTransition;
	public UILabel playerNameLabel;

	public GUIButton toggleButton;

	public UILabel statusLabel;
	public GUIButtonTheme connectedButtonTheme;
	public GUIButtonTheme disconnectedButtonTheme;

	public string connectedText = "ACCOUNT_STATUS_CONNECTED";
	public string disconnectedText = "ACCOUNT_STATUS_CONNECT";

	public GameObject pendingObject;

	public GUITransition linkErrorTransition;
	public GUIButton showLinkErrorButton;
	public System.Action<GUIElement_HubSettingsAccount, OnlineAccount> ShowLinkErrorClicked;

	private OnlineAccount m_account;

	private enum State
	{
		None,
		Disconnected,
		Processing,
		Linked,
		Error,
	}

	private SimpleStateMachine<State> m_state = new SimpleStateMachine<State>();

	/// <summary>
	/// Must be called before the first Update, because OnStateUpdated reads m_account without a
	/// null check.
	/// </summary>
	public void SetAccount(OnlineAccount account)
	{
		m_account = account;

		// Set icon
		iconSprite.spriteName = m_account.iconName;

		// Set name
		GUIUtils.SetTerm(nameLabel, account.displayName);
	}

	/// <summary>
	/// Dropping back to None makes the next update choose the state afresh from the account.
	/// </summary>
	public void OnShowing()
	{
		m_state.SetState(State.None);
	}

	public void OnHiding()
	{
	}

	/// <summary>
	/// The order of checks sets the priority: a linked account shows Linked even if it is also
	/// processing, and Error applies only when it is neither linked nor processing.
	/// </summary>
	private void OnStateUpdated(State state, float stateRealTime, float stateGameTime)
	{
		State newState;
		if (m_account.IsLinked)
		{
			newState = State.Linked;
		}
		else if (m_account.IsProcessing)
		{
			newState = State.Processing;
		}
		else if (m_account.HasError)
		{
			newState = State.Error;
		}
		else
		{
			newState = State.Disconnected;
		}

		m_state.SetState(newState);
	}

	/// <summary>
	/// Every case sets the status label's visibility, the toggle theme and selection, the pending
	/// object and both transitions, so the result does not depend on the previous state.
	/// </summary>
	private void OnStateEntered(State state)
	{
		switch (state)
		{
		case State.None:
			statusLabel.text = string.Empty;
			statusLabel.enabled = true;
			toggleButton.Theme = disconnectedButtonTheme;
			toggleButton.IsSelected = false;
			pendingObject.SetActive(false);
			playerNameTransition.SnapHide();
			linkErrorTransition.SnapHide();
			break;
		case State.Disconnected:
			GUIUtils.SetTerm(statusLabel, disconnectedText);
			statusLabel.enabled = true;
			toggleButton.Theme = disconnectedButtonTheme;
			toggleButton.IsSelected = false;
			pendingObject.SetActive(false);
			playerNameTransition.SnapHide();
			linkErrorTransition.SnapHide();
			break;
		case State.Processing:
			statusLabel.enabled = false;
			toggleButton.Theme = connectedButtonTheme;
			toggleButton.IsSelected = true;
			pendingObject.SetActive(true);
			playerNameTransition.SnapHide();
			linkErrorTransition.Hide();
			break;
		case State.Linked:
			GUIUtils.SetTerm(statusLabel, connectedText);
			statusLabel.enabled = true;
			toggleButton.Theme = connectedButtonTheme;
			toggleButton.IsSelected = false;
			pendingObject.SetActive(false);
			playerNameTransition.Show();
			playerNameLabel.text = m_account.AccountName;
			linkErrorTransition.SnapHide();
			break;
		case State.Error:
			GUIUtils.SetTerm(statusLabel, disconnectedText);
			statusLabel.enabled = true;
			toggleButton.Theme = disconnectedButtonTheme;
			toggleButton.IsSelected = false;
			pendingObject.SetActive(false);
			playerNameTransition.SnapHide();
			linkErrorTransition.Show();
			break;
		}
	}

	/// <summary>
	/// Clicks are ignored while a link or unlink is in progress; otherwise a linked account is
	/// unlinked and any other account starts linking.
	/// </summary>
	private void OnClick(GUIButton button)
	{
		if (m_account.IsProcessing)
		{
			return;
		}

		if (m_account.IsLinked)
		{
			m_account.Unlink();
		}
		else
		{
			m_account.Link(false);
		}
	}

	private void OnShowLinkErrorClicked(GUIButton button)
	{
		if (ShowLinkErrorClicked != null)
		{
			// Passes both this row and its account, so one handler can serve several rows.
			ShowLinkErrorClicked(this, m_account);
		}
	}

	private void Awake()
	{
		toggleButton.Clicked += OnClick;
		showLinkErrorButton.Clicked += OnShowLinkErrorClicked;

		m_state.StateEntered += OnStateEntered;
		m_state.StateUpdated += OnStateUpdated;
	}

	/// <summary>
	/// Snap-shows the name transition, then enters None, whose handler snap-hides it again.
	/// </summary>
	private void Start()
	{
		playerNameTransition.SnapShow();
		m_state.SetState(State.None);
	}

	private void Update()
	{
		m_state.UpdateState();
	}
}
