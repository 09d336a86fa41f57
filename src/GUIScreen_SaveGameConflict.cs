/*
 * Shown while the current online download task reports an id conflict. On opening it fades the
 * screen out. Once the fade has finished, no transition is running and delayBeforeResolve seconds
 * have passed since opening, it asks the task to resolve the conflict, or it returns to the
 * title-load screen if no such task is current.
 */
using UnityEngine;

public class GUIScreen_SaveGameConflict : GUIScreen
{
    public GUITransition loadingTransition;

    private bool m_hasFadedOut = false;

    public float delayBeforeResolve = 2.0f;

    public bool ShouldShow
    {
        get
        {
            var task = OnlineManager.Instance.CurrentTask as OnlineTask_DownloadSaveGame;
            return task != null && task.HasIdConflict;
        }
    }

    void OnFadedOut()
    {
        m_hasFadedOut = true;
    }

    public override void OnOpening()
    {
        base.OnOpening();
        m_hasFadedOut = false;

        // Fade out
        ScreenTransitionManager.Instance.FadeOut(OnFadedOut, Mission.Instance.transitionName);
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        if(m_hasFadedOut && !IsTransitioning && TimeSinceOpen > delayBeforeResolve)
        {
            var task = OnlineManager.Instance.CurrentTask as OnlineTask_DownloadSaveGame;
            if(task != null)
            {
                task.ResolveIdConflict();
            }
            else
            {
                GUIScreenManager.SetScreen<GUIScreen_TitleLoad>();
            }
        }
    }
}
