using UnityEngine;

/// <summary>
/// How a screen's own audio source is set up; CreateSource adds one so configured.
/// </summary>
[System.Serializable]
public class AudioSourceSettings
{
	public float volume = 1f;
	public bool loop;

	public AudioSource CreateSource(GameObject target)
	{
		AudioSource source = target.AddComponent<AudioSource>();
		source.volume = volume;
		source.loop = loop;
		return source;
	}
}
