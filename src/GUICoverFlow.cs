/*
 * Shows one page at a time out of Count pages. The callback given to Init builds each page when it
 * is needed, and the old page is destroyed once it has animated away. Show clamps the requested
 * index and chooses the exit and entrance sides from whether the index went up or down. The
 * private Show then tweens the old instance out and the new one in, using position, scale,
 * optional panel alpha and a transition sound. Offsets are fractions of the UI size, turned into
 * local positions by GetOffsetPos. Init must run before the first Show with a valid index, because
 * the callback is invoked without a check.
 */
using UnityEngine;
 
public class GUICoverFlow : MonoBehaviour
{
    /// <summary>
    /// Each offset is multiplied per axis by GUIUtils.UISize, so (0, 1) means one full UI height up
    /// from the centre and (-1, 0) one full width to the left.
    /// </summary>
    public Vector2 initialOffset = new Vector2(0, 1);
    public Vector2 showOffset = new Vector2(0, 0);
    public Vector2 prevOffset = new Vector2(-1, 0);
    public Vector2 nextOffset = new Vector2(1, 0);
    public float showDuration = 0.5f;
    public float hideDuration = 0.5f;
    public float hideScale = 0.75f;
    public bool animatePanelAlpha = true;
    public TransitionSoundType soundType = TransitionSoundType.Normal;

    /// <summary>
    /// This component owns the returned object from then on: it positions, scales and tweens it,
    /// and destroys it when it is hidden.
    /// </summary>
    public delegate GameObject CreateInstanceFunc(int index, Transform parent);
    private CreateInstanceFunc m_createInstanceFunc;

    private int m_count;

    /// <summary>
    /// Stays -1 until the first page is shown; Hide clears the instance but keeps the last index.
    /// </summary>
    private int m_index = -1;
    private GameObject m_instance;
    
    public int Count
    {
        get { return m_count; }
        set { m_count = value; }
    }
    
    public int Index
    {
        get { return m_index; }
    }

    public bool HasInstance
    {
        get { return m_instance != null; }
    }

    public void Init(CreateInstanceFunc createInstanceFunc)
    {
        m_createInstanceFunc = createInstanceFunc;
    }
    
    /// <summary>
    /// Re-shows the current index, which does nothing unless forceRecreate is set.
    /// </summary>
    public void Show(bool forceRecreate = false)
    {
        Show(m_index, forceRecreate);
    }

    public void Show(int index, bool forceRecreate = false)
    {
        SetIndex(index, forceRecreate);
    }   
    
    public void Hide()
    {
        Hide(GetOffsetPos(initialOffset));
    }

    private void SetIndex(int newIndex, bool forceRecreate)
    {
        // For example, with Count 5 a request for 7 becomes 4 and a request for -2 becomes 0.
        newIndex = Mathf.Clamp(newIndex, 0, m_count - 1);

        // When nothing is on screen yet, or the page was hidden, both the leaving and the arriving
        // page use initialOffset.
        if (m_index == -1 || !m_instance)
        {
            Show(newIndex, GetOffsetPos(initialOffset), GetOffsetPos(initialOffset));
        }
        else if (newIndex > m_index)
        {
            // Moving forward, the old page leaves towards prevOffset and the new one comes in from
            // nextOffset; with the defaults and a UI width of 1024 that is x = -1024 and x = 1024.
            Show(newIndex, GetOffsetPos(prevOffset), GetOffsetPos(nextOffset));
        }
        else if (newIndex < m_index)
        {
            // Moving back mirrors the forward case.
            Show(newIndex, GetOffsetPos(nextOffset), GetOffsetPos(prevOffset));
        }
        else if (forceRecreate)
        {
            // The same index with forceRecreate replaces the page using the forward directions.
            Show(newIndex, GetOffsetPos(prevOffset), GetOffsetPos(nextOffset));
        }
    }

    private void Show(int pageIndex, Vector3 exitPos, Vector3 entrancePos)
    {
        // The old page leaves first, even when pageIndex turns out to be out of range below.
        Hide(exitPos);

        // Also guards the clamped -1 case when Count is 0, so a negative index never reaches
        // the create callback.
        if (pageIndex >= 0 && pageIndex < m_count)
        {
            m_instance = m_createInstanceFunc(pageIndex, transform);
            m_instance.transform.localPosition = entrancePos;
            // Starts shrunk to hideScale so the tween below grows it to full size while it slides
            // to showOffset.
            m_instance.transform.localScale = Vector3.one * hideScale;
            m_index = pageIndex;
            
            Go.to(m_instance.transform, showDuration, new GoTweenConfig()
                .localPosition(GetOffsetPos(showOffset))
                .scale(1)
                .setEaseType(GoEaseType.QuadInOut)
            );

            if (animatePanelAlpha)
            {
                UIPanel panel = m_instance.GetComponent<UIPanel>();

                if (panel)
                {
                    panel.alpha = 0;
                    Go.to(panel, showDuration, new GoTweenConfig()
                        .floatProp("alpha", 1)
                        .setEaseType(GoEaseType.QuadInOut)
                    );
                }
            }
            
            SoundManager.Instance.PlaySound(
                SoundManager.Instance.GetTransitionShowSound(soundType), 
                SoundGroup.UI
            );
        }
    }

    private void Hide(Vector3 exitPos)
    {
        if (!m_instance)
        {
            return;
        }
        
        // Captured because m_instance is set to null below and may already hold the next page by
        // the time the exit tween finishes and destroys this one.
        GameObject tmpInstance = m_instance;
            
        // Stops a show tween that may still be running so it cannot fight the exit tween.
        Go.killAllTweensWithTarget(m_instance.transform);

        Go.to(m_instance.transform, hideDuration, new GoTweenConfig()
            .localPosition(exitPos)
            .scale(hideScale)
            .setEaseType(GoEaseType.QuadInOut)
            .onComplete(delegate(AbstractGoTween t)
            {
                Destroy(tmpInstance);
            })
        );
            
        if (animatePanelAlpha)
        {
            UIPanel panel = m_instance.GetComponent<UIPanel>();

            if (panel)
            {
                Go.to(panel, hideDuration, new GoTweenConfig()
                    .floatProp("alpha", 0)
                    .setEaseType(GoEaseType.QuadInOut)
                );
            }
        }

        SoundManager.Instance.PlaySound(
            SoundManager.Instance.GetTransitionHideSound(soundType), 
            SoundGroup.UI
        );

        // Cleared at once so a following Show can assign a new page while the old one is still
        // animating out.
        m_instance = null;
    }

    /// <summary>
    /// For example, a UI size of 1024 x 768 with offset (0, 1) gives (0, 768, 0).
    /// </summary>
    private Vector3 GetOffsetPos(Vector2 offset)
    {
        Vector2 uiSize = GUIUtils.UISize;
        return new Vector3(uiSize.x * offset.x, uiSize.y * offset.y);
    }

    private void Awake()
    {
    }
}
