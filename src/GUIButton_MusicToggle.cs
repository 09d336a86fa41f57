/*
 * Flips the music setting on click and shows one of two objects to match it, refreshing them again
 * whenever the button is enabled.
 */
using UnityEngine;

public class GUIButton_MusicToggle : GUIButton
{
    public GameObject activeSprite;

    public GameObject inactiveSprite;

    private void UpdateToggleThemeState()
    {
        // Music counts as off when no sound manager instance exists.
        bool musicEnabled = SoundManager.Instance ? SoundManager.Instance.MusicEnabled : false;
        activeSprite.SetActive(musicEnabled);
        inactiveSprite.SetActive(!musicEnabled);
    }

    public override void DoClick()
    {
        SoundManager.Instance.MusicEnabled = !SoundManager.Instance.MusicEnabled;
        UpdateToggleThemeState();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        UpdateToggleThemeState();
    }
}
