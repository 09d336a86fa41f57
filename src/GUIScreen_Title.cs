/*
 * Runs the title screen: it holds the camera at the mission start position with a slow random idle
 * sway, and it shows the title HUD pieces and wires their buttons while open. Each frame it pushes
 * an account-link or save-game conflict screen when one is due. Notification cards are rebuilt
 * whenever events or news items load: the ones that should show are sorted and matched against
 * those already on screen. New ones then slide in, and any past the configured limit are closed.
 * Handlers added in OnOpening are removed in OnClosing.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class GUIScreen_Title : GUIScreen
{
    public CommentMessageBag commentMessageBag;

    [Header("Notifications")]
    public List<GUITitleNotification> notifications;

    [Header("Camera")]
    public CameraTargetSettings cameraTargetSettings;
    [Header("Comments")]
    public float noInteractionCommentTime = 15.0f;
    public Vector2 notificationSpacing = new Vector2(0.0f, 220.0f);

    public GoEaseType cameraEaseType = GoEaseType.SineInOut;
    public float cameraEaseDuration = 0.5f;

    public FloatRange cameraIdlePeriod = new FloatRange(2.0f, 4.0f);
    public Vector3Range cameraIdleOffset = new Vector3Range(-0.25f, -0.15f, -20.0f, 0.25f, 0.15f, -20.0f);
    public Vector3Range cameraIdleRotation = new Vector3Range();

    /// <summary>
    /// Notifications currently on screen, in display order; rebuilt by UpdateNotifications.
    /// </summary>
    List<GUITitleNotification> m_activeNotifications = new List<GUITitleNotification>();

    /// <summary>
    /// Start and end of the current idle sway segment; the sway lerps from the start value to the
    /// target over m_cameraIdlePeriod seconds.
    /// </summary>
    private Vector3 m_cameraIdleOffset;
    private Vector3 m_cameraIdleTargetOffset;

    private Vector3 m_cameraIdleRotation;
    private Vector3 m_cameraIdleTargetRotation;

    /// <summary>
    /// Length of the current sway segment and the time spent in it; both are zeroed during the
    /// opening ease.
    /// </summary>
    private float m_cameraIdlePeriod;
    private float m_cameraIdleTimer;

    private bool m_hasShownNoInteractionMessage = false;
    public int m_beginGameCount = 0;
    
    public GUIButton m_360LoginBtn;

    public override bool UpdateCameraTarget(float deltaTime, float elapsedTime, CameraTarget initialTarget, ref CameraTarget currentTarget)
    {
        // For the first cameraEaseDuration seconds the target is rebuilt from the initial target
        // each frame and eased toward the title settings and the start position.
        if (elapsedTime < cameraEaseDuration)
        {
            // easing from start
            currentTarget.Copy(initialTarget);
            currentTarget.EaseToSettings(cameraTargetSettings, cameraEaseType, elapsedTime, cameraEaseDuration);
            currentTarget.pos = MathUtils.Ease(initialTarget.pos, Mission.Instance.StartPos, cameraEaseType, elapsedTime, cameraEaseDuration);

            // reset idle timers
            m_cameraIdleTimer = 0.0f;
            // A zero period sends the first frame after the ease into the else branch below, which
            // applies the zero target and picks the first real sway segment.
            m_cameraIdlePeriod = 0.0f;

            m_cameraIdleTargetOffset = Vector3.zero;
            m_cameraIdleTargetRotation = Vector3.zero;
        }
        else
        {
            currentTarget.pos = Mission.Instance.StartPos;
            currentTarget.ApplySettings(cameraTargetSettings);

            // do camera idle likeness
            m_cameraIdleTimer += deltaTime;

            // Example: with a 3 s period and the timer at 1.5 s, the SineInOut ease gives t = 0.5,
            // halfway between the previous and the new target offset and rotation.
            if (m_cameraIdleTimer < m_cameraIdlePeriod)
            {
                // easing towards target idle
                GoTweenUtils.EaseFunc ease = GoTweenUtils.easeFunctionForType(GoEaseType.SineInOut);
                float t = ease(m_cameraIdleTimer, 0.0f, 1.0f, m_cameraIdlePeriod);

                Vector3 offset = Vector3.Lerp(m_cameraIdleOffset, m_cameraIdleTargetOffset, t);
                Vector3 rotation = Vector3.Lerp(m_cameraIdleRotation, m_cameraIdleTargetRotation, t);

                currentTarget.offset += offset;
                // The offset is rotated by the idle rotation, so the rotation swings the camera's
                // offset as well as adding to its own rotation.
                currentTarget.offset = Quaternion.Euler(rotation) * currentTarget.offset;

                currentTarget.rotation += rotation;
            }
            else
            {
                // apply target idle
                currentTarget.offset += m_cameraIdleTargetOffset;
                // At the end of a segment the target values are applied in full, and the next
                // segment starts from them, so there is no jump.
                currentTarget.offset = Quaternion.Euler(m_cameraIdleTargetRotation) * currentTarget.offset;

                currentTarget.rotation += m_cameraIdleTargetRotation;

                // pick new idle
                m_cameraIdleOffset = m_cameraIdleTargetOffset;
                m_cameraIdleRotation = m_cameraIdleTargetRotation;

                cameraIdleOffset.GetRandomValue(ref m_cameraIdleTargetOffset);
                cameraIdleRotation.GetRandomValue(ref m_cameraIdleTargetRotation);

                // The next segment lasts a random time from cameraIdlePeriod, 2 to 4 seconds by
                // default.
                m_cameraIdlePeriod = cameraIdlePeriod.GetRandomValue();
                m_cameraIdleTimer = 0.0f;
            }
        }

        return true;
    }

    public override void OnOpening()
    {
        base.OnOpening();

        // Gameplay HUD pieces are hidden while the title is up.
        GUIPiece.Get<GUIPiece_GameNetChallenge>().Hide();
        GUIPiece.Get<GUIPiece_GameNetPoints>().Hide();
        GUIPiece.Get<GUIPiece_GamePowerup>().Hide();

        // Cleared so the idle comment can play once per opening.
        m_hasShownNoInteractionMessage = false;

        // notifications
        m_activeNotifications.Clear();

        GUIPiece.Get<GUIPiece_CommonGoButton>().button.Clicked += OnGoButtonClicked;

        MissionManager.Instance.EventsLoaded += OnEventsLoaded;
        OnlineManager.Instance.NewsItemsLoaded += OnNewsItemsChanged;

        GUIPiece.Get<GUIPiece_CommonGoButton>().Show();
        GUIPiece.Get<UI_Title>().Show();

		GUIPiece.Get<GiftBag_Button> ().Show ();
		GUIPiece.Get<GiftBag_Button> ().SetParenScreentUI<GUIScreen_Title>(this);

        // With the active list cleared above, every notification that should show counts as new
        // and slides in.
        UpdateNotifications();

        // Adds the login click handler on each opening; OnClosing removes it, so one handler is
        // attached while the screen is open.
        Show360Btn();

        {
            // Shows an interstitial notification when the online switch is on; checked on every
            // opening.
            if (UmengOnlineConfig.GetSwitchByKey("KT_Notification_day_once"))
            {
                KTManager.showInterstitialNotification("day1");
            }
        }
    }

    public override void OnClosing()
    {
        base.OnClosing();

        // tweens
        Go.killAllTweensWithTarget(this);

		GUIPiece.Get<GUIPiece_CommonGoButton>().button.Clicked -= OnGoButtonClicked;

        MissionManager.Instance.EventsLoaded -= OnEventsLoaded;
        OnlineManager.Instance.NewsItemsLoaded -= OnNewsItemsChanged;
		m_360LoginBtn.Clicked -= On360Login;

        GUIPiece.Get<GUIPiece_CommonGoButton>().Hide();
        GUIPiece.Get<UI_Title>().Hide();
		GUIPiece.Get<GiftBag_Button> ().Hide ();
		// Sets the gift bag's show duration to 3 seconds for its next appearance after the title
		// closes.
		GUIPiece.Get<GiftBag_Button> ().transition.showDuration = 3.0f;
    }

    public override bool OnBack()
    {
        // Back on the title shows the exit-game prompt instead of leaving the screen.
        Yodo1AndroidManager.ShowExitGame();
        return true;
    }

    public override void OnUpdate()
    {
        // Speaks one comment once the screen has been open longer than noInteractionCommentTime
        // (15 s by default); the flag is cleared in OnOpening.
        if (!m_hasShownNoInteractionMessage && TimeSinceOpen > noInteractionCommentTime)
        {
            commentMessageBag.Speak();
            m_hasShownNoInteractionMessage = true;
        }

        // Checked every frame while the screen stack isn't blocked; the account-link conflict
        // takes precedence over the save-game conflict.
        if (!GUIScreenManager.IsBlocked)
        {
            if (GUIScreen.Get<GUIScreen_AccountLinkConflict>().ShouldShow)
            {
                GUIScreenManager.PushScreen<GUIScreen_AccountLinkConflict>();
            }
            else if (GUIScreen.Get<GUIScreen_SaveGameConflict>().ShouldShow)
            {
                GUIScreenManager.PushScreen<GUIScreen_SaveGameConflict>();
            }
        }
    }

    void OnGoButtonClicked(GUIButton button)
    {
        GUIScreen.Get<GUIScreen_HubScreenTransition>().TransitionTo(GUIScreen.Get<GUIScreen_HubMainMissions>(), "map", false);
    }

    void OnBetaButtonClicked(GUIButton button)
    {
        KTManager.ShowKT();
    }

    void OnEventsLoaded(List<OnlineEvent> events, OnlineClient.Result result)
    {
        // Both loaders rebuild the notification list, so a change from either source is reflected.
        UpdateNotifications();
    }

    void OnNewsItemsChanged(OnlineClient.Result result)
    {
        UpdateNotifications();
    }

	private void On360Login(GUIButton button)
	{
        Yodo1SDKManager.ShowLogin();
	}

	private void Show360Btn()
	{
		m_360LoginBtn.gameObject.SetActive(Yodo1SDKManager.ifShowLogin());
		m_360LoginBtn.Clicked += On360Login;
	}

    void UpdateNotifications()
    {
        // get the ones that were active before, so they can go back down in proportion to how open they were before
        // we're doing this because some events may have gotten in or out of the current period
        var oldNotifications = new List<GUITitleNotification>(m_activeNotifications);
        // Kept parallel to oldNotifications. An entry is set to -1 once matched, so no old
        // notification is claimed by two new ones.
        var oldOpenExtents = new float[m_activeNotifications.Count];
        int i = 0;
        foreach (var n in m_activeNotifications)
        {
            oldOpenExtents[i++] = n.descriptor.openExtent;
        }

        m_activeNotifications.Clear();

        // get the active ones
        foreach (var n in notifications)
        {
            if (n.ShouldShow())
            {
                m_activeNotifications.Add(n);
            }
        }

        // sort them by priority first, time second
        m_activeNotifications.Sort((a, b) =>
            {
                // Higher priority comes first, and equal priorities go by earlier beginTime.
                // Example: A (priority 1), B (priority 3, later start) and C (priority 3, earlier
                // start) sort as C, B, A.
                if (a.descriptor.priority != b.descriptor.priority)
                {
                    return b.descriptor.priority.CompareTo(a.descriptor.priority);
                }
                else
                {
                    return a.descriptor.beginTime.CompareTo(b.descriptor.beginTime);
                }
            });

        // now go through the active notifications,
        // create ones doesn't already have
        // remove the ones that are beyond our limit

        if (Options.max_ui_notifications <= 0)
        return;
        
        // Reached only when the limit is positive; with a limit of 0 or less the list is rebuilt,
        // but no card is spawned or closed.
        for (i = 0; i < m_activeNotifications.Count; ++i)
        {
            var notif = m_activeNotifications[i];
            bool alreadyExists = false;
            var origOpenExtent = 1.0f;

            // check for if it already exists,
            // in which case we need to sort where it used to be
            for(int j = 0; j < oldOpenExtents.Length; ++j)
            {
                if (oldOpenExtents[j] >= 0.0f)
                {
                    var oldNotif = oldNotifications[j];

                    // An old card matches only with the same type, the same beginTime when both
                    // have a time off, and the same title when both titles are non-empty. A
                    // missing title or time off on either side does not block a match.
                    if(oldNotif.descriptor.type != notif.descriptor.type) continue;

                    // match by
                    // time off if valid
                    if(notif.descriptor.hasTimeOff && oldNotif.descriptor.hasTimeOff)
                    {
                        if(notif.descriptor.beginTime != oldNotif.descriptor.beginTime) continue;
                    }

                    // title if valid
                    if(!string.IsNullOrEmpty(notif.descriptor.notifTitle) &&
                        !string.IsNullOrEmpty(oldNotif.descriptor.notifTitle))
                    {
                        if(notif.descriptor.notifTitle != oldNotif.descriptor.notifTitle) continue;
                    }

                    // (if we're here, it indeed exists)
                    alreadyExists = true;
                    origOpenExtent = oldOpenExtents[j];
                    oldOpenExtents[j] = -1;
                    break;
                }
            }

            // Indices at or beyond the limit are over it. Example: with a limit of 2 and four
            // active notifications, indices 2 and 3 are closed if already shown and never spawned
            // if new.
            bool shouldDestroy = (i >= Options.max_ui_notifications);

            if (alreadyExists)
            {
                if(shouldDestroy)
                {
                    // shut it down
                    Debug.Log("destroying notification "+notif.descriptor.notifTitle);

                    Go.killAllTweensWithTarget(notif);
                    // Its tweens are killed first, so no running tween keeps moving it after it is
                    // flagged for destruction.
                    notif.descriptor.openExtent = 0.0f;
                    notif.descriptor.destroy = true;
                }
                else
                {
                    // let it resettle
                    Debug.Log("readjusting notification "+notif.descriptor.notifTitle);
                }
            }
            else
            {
                if (shouldDestroy == false)
                {
                    // spawn it
                    Debug.Log("spawning notification "+notif.descriptor.notifTitle);                    
                    
                    // New cards start fully extended and offset by notificationSpacing (0, 220 by
                    // default), then tween back to this screen's position over 0.5 s.
                    notif.openExtent = GUITitleNotification.extendedExtent;
                    notif.transform.position += new Vector3(notificationSpacing.x, notificationSpacing.y, 0.0f);
                    Go.to(notif.transform, 0.5f, new GoTweenConfig()
                                               .position(transform.position)
                                               .setEaseType(GoEaseType.ExpoOut));

                        notif.StartNaturalNotification(1.0f);
                }
            }
        }
    }
}
