/*
 * Runs the support message screen, where the user cycles through categories, types a body and
 * sends it as an online task. ShowForTicket opens a reply mode that hides category selection and
 * shows a reply title. A state machine moves from Composing to Sending and then to Sent or Failed.
 * Sending waits for both a minimum display time and the finished task, Sent pops the screen after
 * a delay, and Failed offers retry or cancel. Button handlers are added in OnOpening and removed
 * in OnClosing.
 */
using System;
using UnityEngine;

public class GUIScreen_HubSupport : GUIScreen
{
	[HeaderAttribute("Compose")]
	public GUITransition composeTransition;
	public Category[] categories;
	public UILabel categoryLabel;
	public GUIButton categoryLeftButton;
	public GUIButton categoryRightButton;
	public GameObject replyTitleObject;
	public UILabel replyTitleLabel;
    public string supportReplyTitleText = "SUPPORT_REPLY_TITLE";
	public UIInput bodyInput;
	public GameObject bodyTypePromptObject;
	public GUIButton sendButton;
	public GUIButtonTheme sendButtonEnabledTheme;
	public GUIButtonTheme sendButtonDisabledTheme;
	public GUIButton cancelButton;

	[HeaderAttribute("Sending")]
	public GUITransition sendingTransition;
	public float sendingMinShowDuration = 2f;

	[HeaderAttribute("Sent")]
	public GUITransition sentTransition;
	public float sentShowDuration = 3f;

	[HeaderAttribute("Failed to send")]
	public GUITransition failedTransition;
	public UILabel failedReasonLabel;
	public GUIButton failedRetryButton;
	public GUIButton failedCancelButton;

	private enum State
	{
		Composing,
		Sending,
		Failed,
		Sent
	}

	private SimpleStateMachine<State> m_stateMachine = new SimpleStateMachine<State>();
	/// <summary>
	/// True only when the body has non-whitespace text; OnBodyChanged keeps it in step with the
	/// send button theme.
	/// </summary>
	private bool m_canSend;
	private string m_ticketId;
	/// <summary>
	/// Index into categories; wraps in both directions in OnCategoryButtonClicked.
	/// </summary>
	private int m_categoryIndex;

	[Serializable]
	public class Category
	{
		public string name;
		public string text;
	}

	

	private OnlineTask_SubmitSupportTicket m_submitSupportTicketTask;

	/// <summary>
	/// Reply mode: if the push succeeds, it hides the category controls, shows a reply title built
	/// from supportReplyTitleText and title, and stores ticketId for the submit task. A normal open
	/// leaves the id empty.
	/// </summary>
	public void ShowForTicket(string ticketId, string title)
	{
		if (GUIScreenManager.PushScreen(this))
		{
			categoryLabel.gameObject.SetActive(false);
			categoryLeftButton.gameObject.SetActive(false);
			categoryRightButton.gameObject.SetActive(false);
			replyTitleObject.SetActive(true);
            replyTitleLabel.text = GUIUtils.GetTermTranslation(supportReplyTitleText, title);
			m_ticketId = ticketId;
		}
	}

	/// <summary>
	/// Back closes the screen only while composing; in the other states it returns false without
	/// closing.
	/// </summary>
	public override bool OnBack()
	{
		if (m_stateMachine.State == State.Composing)
		{
			return GUIScreenManager.PopScreen();
		}
		return false;
	}

	/// <summary>
	/// Each open resets to compose mode: first category, empty body, prompt visible and send
	/// disabled.
	/// </summary>
	public override void OnOpening()
	{
		base.OnOpening();

		m_stateMachine.SetState(State.Composing);

		m_ticketId = string.Empty;

		categoryLabel.gameObject.SetActive(true);
		categoryLeftButton.gameObject.SetActive(true);
		categoryRightButton.gameObject.SetActive(true);
		m_categoryIndex = 0;
		GUIUtils.SetTerm(categoryLabel, categories[m_categoryIndex].text);

		replyTitleObject.SetActive(false);

		bodyInput.value = string.Empty;
		bodyTypePromptObject.SetActive(true);
		sendButton.Theme = sendButtonDisabledTheme;
		m_canSend = false;

		categoryLeftButton.Clicked += OnCategoryButtonClicked;
		categoryRightButton.Clicked += OnCategoryButtonClicked;
		sendButton.Clicked += OnSendButtonClicked;
		cancelButton.Clicked += OnCancelButtonClicked;
		failedCancelButton.Clicked += OnFailedCancelButtonClicked;
		failedRetryButton.Clicked += OnFailedRetryButtonClicked;
	}

	public override void OnClosing()
	{
		base.OnClosing();
		
		// Drops the task; the screen reopens in Composing, where only a new send creates one.
		m_submitSupportTicketTask = null;

		categoryLeftButton.Clicked -= OnCategoryButtonClicked;
		categoryRightButton.Clicked -= OnCategoryButtonClicked;
		sendButton.Clicked -= OnSendButtonClicked;
		cancelButton.Clicked -= OnCancelButtonClicked;
		failedCancelButton.Clicked -= OnFailedCancelButtonClicked;
		failedRetryButton.Clicked -= OnFailedRetryButtonClicked;
	}

	public override void OnUpdate()
	{
		base.OnUpdate();
		m_stateMachine.UpdateState();
	}

	/// <summary>
	/// Whitespace-only input is cleared, so "  " becomes "", the prompt reappears and send stays
	/// disabled.
	/// </summary>
	public void OnBodyChanged()
	{
		if (bodyInput.value.Trim() == string.Empty)
		{
			bodyInput.value = string.Empty;
			bodyTypePromptObject.SetActive(true);
			sendButton.Theme = sendButtonDisabledTheme;
			m_canSend = false;
		}
		else
		{
			bodyTypePromptObject.SetActive(false);
			sendButton.Theme = sendButtonEnabledTheme;
			m_canSend = true;
		}
	}

	/// <summary>
	/// Left decrements and any other button increments, both wrapping: with 3 categories, left from
	/// 0 gives 2 and right from 2 gives 0. Running label tweens are killed before the short scale
	/// tween so quick clicks don't stack.
	/// </summary>
	private void OnCategoryButtonClicked(GUIButton button)
	{
		if (button == categoryLeftButton)
		{
			if (--m_categoryIndex < 0)
			{
				m_categoryIndex = categories.Length - 1;
			}
			GUIUtils.SetTerm(categoryLabel, categories[m_categoryIndex].text);
		}
		else
		{
			if (++m_categoryIndex >= categories.Length)
			{
				m_categoryIndex = 0;
			}
			GUIUtils.SetTerm(categoryLabel, categories[m_categoryIndex].text);
		}

		Go.killAllTweensWithTarget(categoryLabel.transform);
		Go.to(categoryLabel.transform, 0.25f, new GoTweenConfig().scale(1.1f, false).setEaseType(GoEaseType.BackIn));
	}

	/// <summary>
	/// Ignored until the body has text. It swaps the compose view for the sending view and queues a
	/// task with the ticket id, the category name and the raw body.
	/// </summary>
	private void OnSendButtonClicked(GUIButton button)
	{
		if (!m_canSend)
			return;
		
		composeTransition.Hide();
		sendingTransition.Show();
		m_stateMachine.SetState(State.Sending);

		m_submitSupportTicketTask = new OnlineTask_SubmitSupportTicket(
			m_ticketId,
			categories[m_categoryIndex].name,
			bodyInput.value);
		OnlineManager.Instance.AddTask(m_submitSupportTicketTask, OnSubmitSupportTicketTaskFinished);
	}

	private void OnCancelButtonClicked(GUIButton button)
	{
		if (m_stateMachine.State == State.Composing)
			GUIScreenManager.PopScreen();
	}

	/// <summary>
	/// Retry reuses the same task object after Restart, so the same id, category and body are sent
	/// again.
	/// </summary>
	private void OnFailedRetryButtonClicked(GUIButton button)
	{
		if (m_stateMachine.State == State.Failed)
		{
			failedTransition.SnapHide();
			sendingTransition.Show();
			m_stateMachine.SetState(State.Sending);
			m_submitSupportTicketTask.Restart();
			OnlineManager.Instance.AddTask(m_submitSupportTicketTask, OnSubmitSupportTicketTaskFinished);
		}
	}

	private void OnFailedCancelButtonClicked(GUIButton button)
	{
		if (m_stateMachine.State == State.Failed)
			GUIScreenManager.PopScreen();
	}

	private void OnSubmitSupportTicketTaskFinished(OnlineTask task)
	{
	}

	/// <summary>
	/// Sending exits only when the minimum display time has passed and the task reports Finished; a
	/// task done in 0.5 s still shows the sending view for 2 s. Success shows the sent view, and
	/// any other result shows the failed view with the translated error message.
	/// </summary>
	private void OnStateUpdated(State state, float stateRealTime, float stateGameTime)
	{
		switch (state)
		{
			case State.Composing:
				break;
			case State.Sending:
				if (stateRealTime >= sendingMinShowDuration && m_submitSupportTicketTask.Status == OnlineTaskStatus.Finished)
				{
					sendingTransition.SnapHide();
					if (m_submitSupportTicketTask.LastResult == OnlineClient.Result.Success)
					{
						sentTransition.Show();
						m_stateMachine.SetState(State.Sent);
					}
					else
					{
						failedTransition.Show();
						failedReasonLabel.text = GUIUtils.GetTermTranslation(OnlineClient.GetDisplayErrorMessage(m_submitSupportTicketTask.LastResult));
						m_stateMachine.SetState(State.Failed);
					}
				}
				break;
			case State.Failed:
				break;
			case State.Sent:
				if (stateRealTime >= sentShowDuration)
				{
					GUIScreenManager.PopScreen();
				}
				break;
		}
	}

	/// <summary>
	/// The state machine is created at field initialization, so only the handler is attached here,
	/// once per object.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		m_stateMachine.StateUpdated += OnStateUpdated;
	}
}
