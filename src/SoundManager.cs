using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays effects (one source per sound group), music and stings. Music and effects can be switched
/// off, which is kept in PlayerPrefs. Screens duck a group's volume and muffle the music under
/// names of their own; the lowest duck and any lowpass request win until removed by name.
/// </summary>
public class SoundManager : Singleton<SoundManager>
{
	[System.Serializable]
	public class ButtonSounds
	{
		public ButtonSoundType type;
		public Sound press;
		public Sound release;
	}

	[System.Serializable]
	public class TransitionSounds
	{
		public TransitionSoundType type;
		public Sound show;
		public Sound hide;
	}

	private const string MusicEnabledKey = "music_enabled";
	private const string SFXEnabledKey = "sfx_enabled";
	private const float LowpassOffCutoff = 22000f;

	public ButtonSounds[] buttonSounds = new ButtonSounds[0];
	public TransitionSounds[] transitionSounds = new TransitionSounds[0];

	public float musicLowpassCutoff = 1000f;
	// Cutoff change per second while a lowpass fades in or out.
	public float musicLowpassSpeed = 40000f;

	private AudioSource[] m_groupSources;
	private AudioSource m_musicSource;
	private AudioSource m_stingSource;
	private AudioLowPassFilter m_musicLowpass;
	private Sound m_music;

	private Dictionary<DuckGroup, Dictionary<string, float>> m_ducks = new Dictionary<DuckGroup, Dictionary<string, float>>();
	private HashSet<string> m_lowpassNames = new HashSet<string>();

	public bool MusicEnabled
	{
		get { return PlayerPrefs.GetInt(MusicEnabledKey, 1) != 0; }
		set
		{
			PlayerPrefs.SetInt(MusicEnabledKey, value ? 1 : 0);
			if (value && m_music)
				m_musicSource.Play();
			else
				m_musicSource.Stop();
		}
	}

	public bool SFXEnabled
	{
		get { return PlayerPrefs.GetInt(SFXEnabledKey, 1) != 0; }
		set
		{
			PlayerPrefs.SetInt(SFXEnabledKey, value ? 1 : 0);
			if (!value)
				StopAllSFX();
		}
	}

	public Sound GetButtonPressSound(ButtonSoundType type)
	{
		ButtonSounds sounds = System.Array.Find(buttonSounds, s => s.type == type);
		return sounds != null ? sounds.press : null;
	}

	public Sound GetButtonReleaseSound(ButtonSoundType type)
	{
		ButtonSounds sounds = System.Array.Find(buttonSounds, s => s.type == type);
		return sounds != null ? sounds.release : null;
	}

	public Sound GetTransitionShowSound(TransitionSoundType type)
	{
		TransitionSounds sounds = System.Array.Find(transitionSounds, s => s.type == type);
		return sounds != null ? sounds.show : null;
	}

	public Sound GetTransitionHideSound(TransitionSoundType type)
	{
		TransitionSounds sounds = System.Array.Find(transitionSounds, s => s.type == type);
		return sounds != null ? sounds.hide : null;
	}

	/// <summary>
	/// A missing sound, or effects switched off, plays nothing.
	/// </summary>
	public void PlaySound(Sound sound, SoundGroup group, float volume = 1f)
	{
		if (sound && SFXEnabled)
			m_groupSources[(int)group].PlayOneShot(sound.clip, sound.volume * volume);
	}

	public void PlayRandomSound(Sound[] sounds, SoundGroup group)
	{
		if (sounds.Length > 0)
			PlaySound(sounds[Random.Range(0, sounds.Length)], group);
	}

	public void StopAllSFX()
	{
		foreach (AudioSource source in m_groupSources)
			source.Stop();
	}

	/// <summary>
	/// Keeps playing when the same music is already on, unless restart is set. Switched-off music
	/// is remembered and starts when music is switched back on.
	/// </summary>
	public void PlayMusic(Sound music, bool restart = false)
	{
		if (music == m_music && m_musicSource.isPlaying && !restart)
			return;

		m_music = music;
		m_musicSource.clip = music ? music.clip : null;
		m_musicSource.volume = music ? music.volume : 1f;
		if (MusicEnabled && music)
			m_musicSource.Play();
		else
			m_musicSource.Stop();
	}

	public void StopMusic()
	{
		m_music = null;
		m_musicSource.Stop();
	}

	public void PlaySting(Sound sting)
	{
		if (!sting || !MusicEnabled)
			return;
		m_stingSource.clip = sting.clip;
		m_stingSource.volume = sting.volume;
		m_stingSource.Play();
	}

	public bool IsPlayingSting()
	{
		return m_stingSource.isPlaying;
	}

	/// <summary>
	/// Sets the named duck's volume for the group; a volume of 1 removes it.
	/// </summary>
	public void DuckChannel(DuckGroup group, string duckName, float volume)
	{
		Dictionary<string, float> ducks;
		if (!m_ducks.TryGetValue(group, out ducks))
			m_ducks[group] = ducks = new Dictionary<string, float>();

		if (volume < 1f)
			ducks[duckName] = volume;
		else
			ducks.Remove(duckName);

		float groupVolume = 1f;
		foreach (float duck in ducks.Values)
			groupVolume = Mathf.Min(groupVolume, duck);
		m_groupSources[(int)group].volume = groupVolume;
	}

	/// <summary>
	/// The music is muffled while any name has the lowpass on. Without immediate the cutoff moves
	/// at musicLowpassSpeed.
	/// </summary>
	public void SetMusicLowpass(string lowpassName, bool isEnabled, bool immediate = false)
	{
		if (isEnabled)
			m_lowpassNames.Add(lowpassName);
		else
			m_lowpassNames.Remove(lowpassName);

		if (immediate)
			m_musicLowpass.cutoffFrequency = LowpassCutoff;
	}

	private float LowpassCutoff
	{
		get { return m_lowpassNames.Count > 0 ? musicLowpassCutoff : LowpassOffCutoff; }
	}

	protected override void Awake()
	{
		base.Awake();

		m_groupSources = new AudioSource[System.Enum.GetValues(typeof(SoundGroup)).Length];
		for (int i = 0; i < m_groupSources.Length; ++i)
			m_groupSources[i] = gameObject.AddComponent<AudioSource>();

		// Music has an object of its own, so its lowpass filter leaves the effects alone.
		GameObject music = new GameObject("Music");
		music.transform.parent = transform;
		m_musicSource = music.AddComponent<AudioSource>();
		m_musicSource.loop = true;
		m_musicLowpass = music.AddComponent<AudioLowPassFilter>();
		m_musicLowpass.cutoffFrequency = LowpassOffCutoff;
		m_stingSource = gameObject.AddComponent<AudioSource>();
	}

	private void Update()
	{
		// Unscaled, so the lowpass still fades while the game is paused.
		m_musicLowpass.cutoffFrequency = Mathf.MoveTowards(m_musicLowpass.cutoffFrequency, LowpassCutoff, musicLowpassSpeed * Time.unscaledDeltaTime);
	}
}
