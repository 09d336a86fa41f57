using UnityEngine;

/// <summary>
/// Plays sounds on the object's own audio source, so callers can fade or stop them.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SoundEffect : MonoBehaviour
{
	private AudioSource m_audioSource;

	public AudioSource AudioSource
	{
		get { return m_audioSource; }
	}

	public void PlayRandomSound(Sound[] sounds)
	{
		if (sounds.Length == 0)
		{
			return;
		}
		Sound sound = sounds[Random.Range(0, sounds.Length)];
		m_audioSource.clip = sound.clip;
		m_audioSource.volume = sound.volume;
		m_audioSource.Play();
	}

	public void StopSound()
	{
		m_audioSource.Stop();
	}

	private void Awake()
	{
		m_audioSource = GetComponent<AudioSource>();
	}
}
