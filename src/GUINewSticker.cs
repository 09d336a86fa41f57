/*
 * Shows or hides a "new" marker. Showing is instant, while hiding first shrinks the pivot to
 * nothing and then deactivates it.
 */
using UnityEngine;

public class GUINewSticker : MonoBehaviour
{
    public Transform pivot;

    private bool m_isShowing;
    private AbstractGoTween m_tween;
    
    public bool IsShowing
    {
        get { return m_isShowing; }
        set
        {
            // Going from shown to hidden plays the shrink animation; every other change is applied
            // at once.
            if (m_isShowing && !value)
            {
                Hide();
            }
            else
            {
                // Cancels a running shrink and restores full size, so showing again mid-hide is
                // not undone when that tween would have finished.
                if (m_tween != null)
                {
                    Go.removeTween(m_tween);
                    pivot.localScale = Vector3.one;
                }
                
                pivot.gameObject.SetActive(value);
                m_isShowing = value;
            }
        }
    }
    
    public void Hide()
    {
        if (m_isShowing)
        {
            // Cleared before the tween ends, so IsShowing reads false during the shrink.
            m_isShowing = false;
            
            m_tween = Go.to(pivot, 0.35f, new GoTweenConfig()
                .scale(0)
                .setEaseType(GoEaseType.SineOut)
                .onComplete(delegate(AbstractGoTween t)
                {
                    pivot.gameObject.SetActive(false);
                    // Back to full size, so a later show is seen.
                    pivot.localScale = Vector3.one;
                    m_tween = null;
                })
            );
        }
    }
}
