/*
 * Adds an on/off flag, kept apart from the base button state, that is flipped on each click and
 * reported through Toggled. The look follows the flag: with a theme it shows Selected or Normal,
 * otherwise it switches the two sprite objects.
 */
using System;
using UnityEngine;

public class GUIButton_Toggle : GUIButton
{
    [Header("Deprecated")]
    public GameObject activeSprite;

    public GameObject inactiveSprite;

    public Action<GUIButton_Toggle, bool> Toggled;

    protected bool m_isToggled;

    public bool IsToggled
    {
        get
        {
            return this.m_isToggled;
        }
        set
        {
            // Setting the flag here updates the look but does not raise Toggled.
            this.m_isToggled = value;
            this.UpdateToggleThemeState();
        }
    }

    protected virtual void UpdateToggleThemeState()
    {
        // The toggle flag, not the stored button state, decides whether the theme shows Selected
        // or Normal.
        if (base.Theme != null)
        {
            base.Theme.ApplyToButton(this, m_isToggled ? State.Selected : State.Normal, base.IsDisabled);
        }
        else
        {
            activeSprite.SetActive(this.m_isToggled);
            inactiveSprite.SetActive(!this.m_isToggled);
        }
    }

    public override void DoClick()
    {
        this.m_isToggled = !this.m_isToggled;
        this.UpdateToggleThemeState();
        if (Toggled != null)
        {
            Toggled(this, this.m_isToggled);
        }
    }

    protected override void OnEnable()
    {
        // The base call applies the stored button state first; the toggle look then replaces it.
        base.OnEnable();
        this.UpdateToggleThemeState();
    }
}
