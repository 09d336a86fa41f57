using UnityEngine;

/// <summary>
/// A sound asset: the clip (linked in by its bundle) and the volume it plays at.
/// </summary>
public class Sound : ScriptableObject
{
	public AudioClip clip;
	public float volume = 1f;
}
