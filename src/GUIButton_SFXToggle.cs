/*
 * Flips the sound-effects setting on click and shows one of two objects to match it, refreshing
 * them again whenever the button is enabled.
 */
using UnityEngine;

public class GUIButton_SFXToggle : GUIButton
{
    public GameObject activeSprite;

    public GameObject inactiveSprite;

    private void UpdateToggleThemeState()
    {
        // Sound effects count as off when no sound manager instance exists.
        bool sfxEnabled = SoundManager.Instance ? SoundManager.Instance.SFXEnabled : false;
        activeSprite.SetActive(sfxEnabled);
        inactiveSprite.SetActive(!sfxEnabled);
    }

    public override void DoClick()
    {
        SoundManager.Instance.SFXEnabled = !SoundManager.Instance.SFXEnabled;
        UpdateToggleThemeState();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        UpdateToggleThemeState();
    }
}
