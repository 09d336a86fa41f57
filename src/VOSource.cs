using System;
using UnityEngine;

/// <summary>
/// The voice of a model mesh: plays a random line for each VO event it has sounds for. One line at
/// a time; events that arrive while a line plays are dropped.
/// </summary>
public class VOSource : MonoBehaviour
{
	[Serializable]
	public class VOEventData
	{
		public VOEvent voEvent;
		public Sound[] sounds = new Sound[0];
	}

	[Serializable]
	public class VOEventList
	{
		public VOEventData[] events = new VOEventData[0];

		/// <summary>
		/// Returns null when the event has no entry.
		/// </summary>
		public VOEventData GetVOEventData(VOEvent voEvent)
		{
			return Array.Find(events, e => e.voEvent == voEvent);
		}
	}

	public VOEventList voEvents = new VOEventList();

	private float m_busyUntil;

	private bool IsSpeaking
	{
		get { return Time.time < m_busyUntil; }
	}

	/// <summary>
	/// Speaks a line for the event. A target is the source spoken to: it stays quiet until the line
	/// ends, so the two never talk over each other.
	/// </summary>
	public void HandleVOEvent(VOEvent voEvent, VOSource target = null)
	{
		VOEventData data = voEvents.GetVOEventData(voEvent);
		if (data == null || data.sounds.Length == 0 || IsSpeaking || !SoundManager.Instance || !SoundManager.Instance.SFXEnabled)
		{
			return;
		}

		Sound sound = data.sounds[UnityEngine.Random.Range(0, data.sounds.Length)];
		SoundManager.Instance.PlaySound(sound, SoundGroup.World);
		m_busyUntil = Time.time + (sound.clip ? sound.clip.length : 0f);

		if (target)
		{
			target.m_busyUntil = Mathf.Max(target.m_busyUntil, m_busyUntil);
		}
	}
}
