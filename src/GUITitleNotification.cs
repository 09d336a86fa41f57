using UnityEngine;
using System;

/// <summary>
/// A banner on the title screen for an open event or the latest news. openExtent slides it
/// between closed (0) and open (1); a new one starts extended and eases back to open. One marked
/// for destruction closes and switches itself off.
/// </summary>
public class GUITitleNotification : MonoBehaviour
{
	public enum NotificationType
	{
		Event,
		News
	}

	[Serializable]
	public class Descriptor
	{
		public NotificationType type;
		// Higher shows first.
		public int priority;
		public string notifTitle;
		// An event closes at a set time; beginTime then tells one period from another.
		public bool hasTimeOff;
		public DateTime beginTime;
		public float openExtent;
		public bool destroy;
	}

	// Extent of a new banner, past open so it shows its details at first.
	public static float extendedExtent = 1.5f;

	public Descriptor descriptor = new Descriptor();
	public UILabel titleLabel;
	public Transform slider;
	public Vector3 closedPos;
	public Vector3 openPos;
	public float extendedTime = 3f;
	public float settleDuration = 0.5f;

	public float openExtent
	{
		get { return descriptor.openExtent; }
		set { descriptor.openExtent = value; }
	}

	/// <summary>
	/// Whether there is something to tell; the descriptor is filled in from it. With nothing to
	/// tell the banner closes.
	/// </summary>
	public bool ShouldShow()
	{
		if (!FillDescriptor())
		{
			descriptor.openExtent = 0f;
			descriptor.destroy = true;
			return false;
		}
		descriptor.destroy = false;
		titleLabel.text = descriptor.notifTitle;
		gameObject.SetActive(true);
		return true;
	}

	private bool FillDescriptor()
	{
		if (descriptor.type == NotificationType.Event)
		{
			OnlineEvent openEvent = MissionManager.Instance.Events != null ? MissionManager.Instance.Events.Find(e => e.IsOpen) : null;
			if (openEvent == null)
			{
				return false;
			}
			DateTime now = DateTime.UtcNow;
			descriptor.notifTitle = openEvent.Mission ? GUIUtils.GetTermTranslation(openEvent.Mission.displayName) : openEvent.Id;
			descriptor.hasTimeOff = true;
			descriptor.beginTime = now.Date.AddHours(now.Hour + openEvent.HoursUntilClose);
		}
		else
		{
			OnlineNewsItem newsItem = OnlineManager.Instance.NewsItems.Find(n => n.IsValid);
			if (newsItem == null)
			{
				return false;
			}
			descriptor.notifTitle = newsItem.Title;
			descriptor.hasTimeOff = false;
			DateTime.TryParse(newsItem.PostedDate, out descriptor.beginTime);
		}
		return true;
	}

	/// <summary>
	/// After extendedTime, eases to the given extent.
	/// </summary>
	public void StartNaturalNotification(float extent)
	{
		Go.to(this, settleDuration, new GoTweenConfig().floatProp("openExtent", extent).setDelay(extendedTime).setEaseType(GoEaseType.QuadInOut));
	}

	private void Update()
	{
		slider.localPosition = Vector3.LerpUnclamped(closedPos, openPos, openExtent);
		if (descriptor.destroy && openExtent <= 0f)
		{
			gameObject.SetActive(false);
		}
	}
}
