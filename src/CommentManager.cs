using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The commentator's queue: each message waits for its time, then shows on the commentator piece
/// (with its voice sound) for its duration, one at a time in the order given. A looping set starts
/// again once the queue runs dry. Missions load their comments per run; runs are counted by
/// IncrementRuns. Real time, so comments carry on while the game is paused.
/// </summary>
public class CommentManager : Singleton<CommentManager>
{
	private class QueuedMessage
	{
		public CommentMessage message;
		public float time;
	}

	private List<QueuedMessage> m_queue = new List<QueuedMessage>();
	private CommentMessage[] m_loopMessages;
	private CommentMessage m_shownMessage;
	private float m_shownEndTime;
	private int m_runCount;

	public void ShowMessage(CommentMessage message, float delay)
	{
		QueuedMessage queued = new QueuedMessage();
		queued.message = message;
		queued.time = Time.realtimeSinceStartup + delay;
		m_queue.Add(queued);
	}

	/// <summary>
	/// Replaces whatever is queued or shown with these messages, said one after another.
	/// </summary>
	public void ShowMessages(CommentMessage[] messages, bool loop = false)
	{
		Hide();
		QueueMessages(messages);
		m_loopMessages = loop ? messages : null;
	}

	private void QueueMessages(CommentMessage[] messages)
	{
		foreach (CommentMessage message in messages)
		{
			ShowMessage(message, message.delay);
		}
	}

	public bool IsQueuedOrShowing(CommentMessage message)
	{
		return m_shownMessage == message || m_queue.Exists(queued => queued.message == message);
	}

	/// <summary>
	/// Takes the message off the queue, and off the commentator if it is showing.
	/// </summary>
	public void CancelMessage(CommentMessage message)
	{
		m_queue.RemoveAll(queued => queued.message == message);
		if (m_shownMessage == message)
		{
			HideShownMessage();
		}
	}

	public void Hide()
	{
		m_queue.Clear();
		m_loopMessages = null;
		HideShownMessage();
	}

	private void HideShownMessage()
	{
		m_shownMessage = null;
		GUIPiece.Get<GUIPiece_Commentator>().Hide();
	}

	public void IncrementRuns()
	{
		m_runCount++;
	}

	/// <summary>
	/// Drops what is left from before, so a run starts with only its own comments.
	/// </summary>
	public void SyncComments()
	{
		Hide();
	}

	/// <summary>
	/// Queues the comments for this run: those for every run and those for this run's number.
	/// </summary>
	public void LoadComments(List<CommentMessage> comments)
	{
		QueueMessages(comments.FindAll(comment => comment.run < 0 || comment.run == m_runCount).ToArray());
	}

	public void UnloadComments(List<CommentMessage> comments)
	{
		comments.ForEach(CancelMessage);
	}

	private void Update()
	{
		float time = Time.realtimeSinceStartup;
		if (m_shownMessage != null && time < m_shownEndTime)
		{
			return;
		}

		if (m_queue.Count == 0 && m_loopMessages != null)
		{
			QueueMessages(m_loopMessages);
		}
		QueuedMessage next = m_queue.Find(queued => time >= queued.time);
		if (next != null)
		{
			// The commentator stays up from one message to the next.
			m_queue.Remove(next);
			m_shownMessage = next.message;
			m_shownEndTime = time + next.message.duration;
			GUIPiece.Get<GUIPiece_Commentator>().Say(GUIUtils.GetTermTranslation(next.message.term));
			SoundManager.Instance.PlaySound(next.message.sound, SoundGroup.UI);
		}
		else if (m_shownMessage != null)
		{
			HideShownMessage();
		}
	}
}
