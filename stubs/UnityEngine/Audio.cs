// Stands in for Unity's audio (AudioSource, AudioClip, AudioListener, AudioLowPassFilter): state is kept, nothing is heard.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioLowPassFilter : Behaviour
	{
		public float cutoffFrequency = 5000f;
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}

	public class AudioSource : Behaviour
	{
		private bool m_isPlaying;

		public AudioClip clip;
		public bool loop;
		public float volume = 1f;

		public bool isPlaying { get { return m_isPlaying; } }

		public void Play() { m_isPlaying = clip != null; }
		public void Stop() { m_isPlaying = false; }

		// A one-shot leaves the source's own clip and state alone; there is no sound to mix.
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
	}
}
