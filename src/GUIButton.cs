/*
 * Turns press, release and drag events into a three-state button (Normal, Pressed, Selected) whose
 * look is handed to an optional theme, with press and release sounds and click callbacks. Every
 * change to the state, the disabled flag or the theme goes through UpdateThemeState, which passes
 * the stored state and disabled flag to the theme. OnPress runs the state machine. Pressing from
 * Normal enters Pressed. Releasing from Pressed either selects the button in a toggle mode or
 * returns it to Normal, then calls DoClick, Clicked and Released in that order. A drag can drop a
 * Pressed button back to Normal first, so its release produces no click; subclasses put their
 * action in DoClick.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class GUIButton : MonoBehaviour
{
    public enum State
    {
        Normal,
        Pressed,
        Selected
    }

    public enum ToggleMode
    {
        None,
        Toggle,
        StickyToggle
    }

    [HideInInspector]
    [SerializeField]
    private GUIButtonTheme m_theme;

    public UISprite sprite;

    public Transform content;

    public UIWidget[] contentTintWidgets;

    public UILabel[] contentLabels;

    public ToggleMode toggleMode;

    public ButtonSoundType soundType = ButtonSoundType.Normal;

    public bool allowDisabledClicks;

    public bool canViewBeDragged;

    private Vector3 m_initialLocalScale;

    private State m_state;

    private bool m_isDisabled;

    public const float DragScrollViewCancelDistance = 0.04f;

    private bool m_cancelOnDrag;

    public Action<GUIButton> Clicked;

    public Action<GUIButton> Released;

    public GUIButtonTheme Theme
    {
        get
        {
            return this.m_theme;
        }
        set
        {
            // A null or destroyed theme is ignored, so the theme cannot be cleared through this
            // property; a new theme is applied at once.
            if (!(bool)value)
            {
                return;
            }
            this.m_theme = value;
            this.UpdateThemeState();
        }
    }

    public Vector3 InitialLocalScale
    {
        get
        {
            return this.m_initialLocalScale;
        }
    }

    public bool IsDisabled
    {
        get
        {
            return this.m_isDisabled;
        }
        set
        {
            // Only a real change reapplies the theme.
            if (this.m_isDisabled != value)
            {
                this.m_isDisabled = value;
                this.UpdateThemeState();
            }
        }
    }

    public State CurrentState
    {
        get
        {
            return this.m_state;
        }
        set
        {
            this.m_state = value;
            this.UpdateThemeState();
        }
    }

    public bool IsSelected
    {
        get
        {
            return this.m_state == State.Selected;
        }
        set
        {
            // Setting false only clears Selected; a Pressed or Normal button keeps its state.
            if (value)
            {
                this.m_state = State.Selected;
                this.UpdateThemeState();
            }
            else if (this.m_state == State.Selected)
            {
                this.m_state = State.Normal;
                this.UpdateThemeState();
            }
        }
    }

    public virtual void DoClick()
    {
    }

    /// <summary>
    /// Records the starting scale of the content transform, or of the button itself when no content
    /// is assigned, and exposes it through InitialLocalScale.
    /// </summary>
    protected virtual void Awake()
    {
        if ((bool)this.content)
        {
            this.m_initialLocalScale = this.content.localScale;
        }
        else
        {
            this.m_initialLocalScale = base.transform.localScale;
        }
    }

    protected virtual void OnEnable()
    {
        // Buttons that may sit in a draggable view cancel only after a drag passes a threshold in
        // OnDrag; other buttons cancel as soon as the touch drags out, in OnDragOut.
        this.m_cancelOnDrag = this.canViewBeDragged || base.gameObject.GetComponent<UIDragScrollView>() != null;
        this.UpdateThemeState();
    }

    protected virtual void OnDisable()
    {
    }

    public void UpdateThemeState()
    {
        if ((bool)this.Theme)
        {
            this.Theme.ApplyToButton(this, this.m_state, this.m_isDisabled);
        }
    }

    /// <summary>
    /// Applies the look of the given state without storing it, so the next UpdateThemeState call
    /// restores the look of the stored state.
    /// </summary>
    public void UpdateThemeState(State state)
    {
        if ((bool)this.Theme)
        {
            this.Theme.ApplyToButton(this, state, this.m_isDisabled);
        }
    }

    private void OnClick()
    {
    }

    /// <summary>
    /// Only a Pressed button is reset; back in Normal, the later release fails the Pressed or
    /// Selected check in OnPress and no click fires.
    /// </summary>
    private void CancelDueToDrag()
    {
        if (this.m_state == State.Pressed)
        {
            this.m_state = State.Normal;
            this.UpdateThemeState();
        }
    }

    private void OnDrag()
    {
        if (this.m_cancelOnDrag)
        {
            // The threshold scales with screen height: at 1080 pixels it is 0.04 × 1080 = 43.2,
            // and both sides are compared squared to avoid a square root.
            float cancelDistance = DragScrollViewCancelDistance * (float)Screen.height;
            if (UICamera.currentTouch.totalDelta.sqrMagnitude >= cancelDistance * cancelDistance)
            {
                this.CancelDueToDrag();
            }
        }
    }

    private void OnDragOut()
    {
        if (!this.m_cancelOnDrag)
        {
            this.CancelDueToDrag();
        }
    }

    private void OnPress(bool isPressed)
    {
        // While the screen manager reports blocked, presses and releases are both ignored and the
        // state does not change.
        if (GUIScreenManager.IsBlocked)
        {
            return;
        }
        if (isPressed)
        {
            // A disabled button still enters Pressed and plays its sound; being disabled only
            // affects selection and the click below.
            if (this.m_state == State.Normal)
            {
                this.m_state = State.Pressed;
                this.UpdateThemeState();
                SoundManager.Instance.PlaySound(SoundManager.Instance.GetButtonPressSound(soundType), SoundGroup.UI);
            }
            else if (this.m_state == State.Selected && this.toggleMode != ToggleMode.StickyToggle)
            {
                // A selected non-sticky button stays Selected on press and only plays the sound;
                // its release then deselects it.
                SoundManager.Instance.PlaySound(SoundManager.Instance.GetButtonPressSound(soundType), SoundGroup.UI);
            }
        }
        else if (this.m_state == State.Pressed || this.m_state == State.Selected && this.toggleMode != ToggleMode.StickyToggle)
        {
            // Reached when releasing from Pressed, or from Selected unless the mode is
            // StickyToggle, so a sticky selection can only be cleared from code. An enabled
            // Pressed button in a toggle mode becomes Selected; every other case goes to Normal
            // with a release sound.
            if (this.m_state == State.Pressed && this.toggleMode != ToggleMode.None && !this.m_isDisabled)
            {
                this.m_state = State.Selected;
            }
            else
            {
                this.m_state = State.Normal;
                SoundManager.Instance.PlaySound(SoundManager.Instance.GetButtonReleaseSound(soundType), SoundGroup.UI);
            }
            this.UpdateThemeState();
            // The click is skipped for disabled buttons unless allowDisabledClicks is set; the
            // theme is already updated by this point, and DoClick runs before the Clicked and
            // Released delegates.
            if (!this.m_isDisabled || this.allowDisabledClicks)
            {
                this.DoClick();
                if (Clicked != null)
                {
                    Clicked(this);
                }
                if (Released != null)
                {
                    Released(this);
                }
            }
        }
    }
}
