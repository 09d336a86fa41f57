/*
 * Sets each linked Sound's clip to the held object as an AudioClip on Link, and to null on Unlink.
 */
using UnityEngine;

[System.Serializable]
public class BundleAsset_AudioClip : BundleAsset
{
    public Sound [] linkedSounds;

    public override void Link()
    {
        foreach (var sound in linkedSounds)
            sound.clip = GetObject<AudioClip>();
    }

    public override void Unlink()
    {
        foreach (var sound in linkedSounds)
            sound.clip = null;
    }
}
