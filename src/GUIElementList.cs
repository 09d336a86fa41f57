/*
 * Keeps a pooled list of elements spawned from one prefab under this transform and lays them out
 * in a line. Elements are added, removed, sorted and resized through a pool list created lazily by
 * Init, so calls made before Awake still work; removal despawns elements to the pool. Layout is a
 * separate step: after the list changes, UpdateElementPositions places each element by a fixed
 * step plus its SizeOffset, stores where the line ended and resizes an attached widget to that
 * extent. The lookup methods return null, -1 or 0 while the pool list does not exist.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GUIElementList : MonoBehaviour
{
    public enum Alignment
    {
        Custom,
        Left,
        Right,
        Top,
        Bottom,
        CentreHorizontal,
        CentreVertical
    }

    public GUIElement_Base elementPrefab;

    public bool reverseElementOrder;

    public Alignment alignment = Alignment.Left;

    public float spacing = 100f;

    public Vector3 elementOffset = new Vector3(0f, 0f);

    public int maxElementCount = 4;

    /// <summary>
    /// Created by Init; null until Awake or the first AddElement or Resize call.
    /// </summary>
    private PoolList<GUIElement_Base> m_elements;

    /// <summary>
    /// The layout position just past the last element, set by UpdateElementPositions; only its x
    /// and y are kept.
    /// </summary>
    private Vector2 m_accumulatedSizeOffset = default(Vector2);

    public int ElementCount
    {
        get
        {
            return (m_elements==null)?0: m_elements.Count;
        }
    }

    public Vector2 AccumulatedSizeOffset
    {
        get
        {
            return m_accumulatedSizeOffset;
        }
    }

    /// <summary>
    /// Spawns one element and resets its scale and rotation; the as cast yields null when the
    /// spawned element is not a T.
    /// </summary>
    public T AddElement<T>() where T : GUIElement_Base
    {
        Init();
        GUIElement_Base element = m_elements.Spawn();
        element.transform.localScale = Vector3.one;
        element.transform.localRotation = Quaternion.identity;
        return element as T;
    }

    /// <summary>
    /// The direct cast requires every element to be a T; the first match in list order is returned.
    /// </summary>
    public T FindElement<T>(Predicate<T> match) where T : GUIElement_Base
    {
        if (m_elements == null)
        {
            return (T)null;
        }
        int i = 0;
        for (int count = m_elements.Count; i < count; i++)
        {
            GUIElement_Base element = m_elements[i];
            if (match((T)element))
            {
                return (T)element;
            }
        }
        return (T)null;
    }

    public int FindElementIndex<T>(Predicate<T> match) where T : GUIElement_Base
    {
        if (m_elements == null)
        {
            return -1;
        }
        return m_elements.FindIndex((GUIElement_Base e) => match((T)e));
    }

    public T GetElementAt<T>(int i) where T : GUIElement_Base
    {
        if (m_elements == null)
        {
            return (T)null;
        }
        return m_elements[i] as T;
    }

    public void RemoveElement<T>(Predicate<T> match) where T : GUIElement_Base
    {
        if (m_elements != null)
        {
            T element = FindElement<T>(match);
            if ((bool)element)
            {
                m_elements.Despawn(element);
            }
        }
    }

    /// <summary>
    /// The index only advances when an element is kept, so the slot of a removed element is tested
    /// again; elements that are not a T reach match as null.
    /// </summary>
    public int RemoveAllElements<T>(Predicate<T> match) where T : GUIElement_Base
    {
        if (m_elements == null)
        {
            return 0;
        }
        int removedCount = 0;
        int index = 0;
        while (index < m_elements.Count)
        {
            GUIElement_Base element = m_elements[index];
            if (match(element as T))
            {
                m_elements.Despawn(element);
                removedCount++;
            }
            else
            {
                index++;
            }
        }
        return removedCount;
    }

    public void SortElements<T>(Comparison<T> comparison) where T : GUIElement_Base
    {
        if (m_elements != null)
        {
            m_elements.Sort((GUIElement_Base a, GUIElement_Base b) => comparison((T)a, (T)b));
        }
    }

    public void ForEachElement<T>(Action<T> action) where T : GUIElement_Base
    {
        if (m_elements != null)
        {
            for (int i = 0; i < m_elements.Count; i++)
            {
                action(m_elements[i] as T);
            }
        }
    }

    public void RemoveElementAt(int i)
    {
        if (m_elements != null)
        {
            m_elements.Despawn(m_elements[i]);
        }
    }

    public void ReverseElements()
    {
        if (m_elements != null)
        {
            m_elements.Reverse();
        }
    }

    /// <summary>
    /// Grows by spawning and shrinks by despawning from the end, so the elements that remain keep
    /// their order.
    /// </summary>
    public void Resize(int size)
    {
        if (m_elements == null)
        {
            Init();
        }
        while (m_elements.Count < size)
        {
            GUIElement_Base element = m_elements.Spawn();
            element.transform.localScale = Vector3.one;
        }
        while (m_elements.Count > size)
        {
            int index = m_elements.Count - 1;
            m_elements.Despawn(m_elements[index]);
        }
    }

    public void UpdateElementPositions()
    {
        if (m_elements != null)
        {
            UpdateElementPositions(m_elements);
        }
    }

    public void UpdateElementPositions(IList<GUIElement_Base> elements)
    {
        // Each case sets the step between elements. For Left with spacing 100 and three elements
        // of zero SizeOffset, positions are 0, 100, 200 and the end is 300; CentreHorizontal first
        // moves the start by −100 × 2 × 0.5 = −100, giving −100, 0, 100 and an end of 200.
        Vector3 position = Vector3.zero;
        Vector3 step = Vector3.zero;
        switch (alignment)
        {
            case Alignment.Custom:
                step = elementOffset;
                break;
            case Alignment.Left:
                step.x = spacing;
                break;
            case Alignment.Right:
                step.x = 0f - spacing;
                break;
            case Alignment.Top:
                step.y = 0f - spacing;
                break;
            case Alignment.Bottom:
                step.y = spacing;
                break;
            case Alignment.CentreHorizontal:
                step.x = spacing;
                position.x -= spacing * (float)(elements.Count - 1) * 0.5f;
                break;
            case Alignment.CentreVertical:
                step.y = 0f - spacing;
                position.y += spacing * (float)(elements.Count - 1) * 0.5f;
                break;
        }
        // Reversing starts at the far end and walks back: for Left with three elements the start
        // becomes 200 and the step −100, so the positions are 200, 100, 0.
        if (reverseElementOrder)
        {
            position += step * (float)(elements.Count - 1);
            step = -step;
        }
        int i = 0;
        for (int count = elements.Count; i < count; i++)
        {
            GUIElement_Base element = elements[i];
            element.transform.localPosition = position;
            position += step;
            // Each element's SizeOffset widens the gap after it, in the direction of travel.
            if (reverseElementOrder)
            {
                position -= (Vector3)element.SizeOffset;
            }
            else
            {
                position += (Vector3)element.SizeOffset;
            }
        }
        m_accumulatedSizeOffset = position;
        // The widget takes the absolute extent of the end position; a zero extent leaves that
        // dimension unchanged, so a vertical list keeps its width.
        UIWidget widget = GetComponent<UIWidget>();
        if ((bool)widget)
        {
            int width = (int)Mathf.Abs(m_accumulatedSizeOffset.x);
            if (width != 0)
            {
                widget.width = width;
            }
            int height = (int)Mathf.Abs(m_accumulatedSizeOffset.y);
            if (height != 0)
            {
                widget.height = height;
            }
        }
    }

    public void ClearElements()
    {
        if (m_elements != null)
        {
            m_elements.DespawnAll();
        }
    }

    /// <summary>
    /// The caller supplies the replacement, which is appended at the end of the list rather than
    /// placed at the removed index.
    /// </summary>
    public bool ReplaceElementAt(GUIElement_Base toReplace, GUIElement_Base toRemove)
    {
        int i = m_elements.IndexOf(toRemove);
        if (i < 0)
        {
            return false;
        }
        RemoveElementAt(i);
        m_elements.Add(toReplace);
        return true;
    }

    /// <summary>
    /// Passed to the pool as a callback; it sets zero position and zero scale, while AddElement and
    /// Resize set scale to one after spawning.
    /// </summary>
    private void InitElement(GUIElement_Base element)
    {
        element.transform.localPosition = Vector3.zero;
        element.transform.localScale = Vector3.zero;
    }

    private void Init()
    {
        if (m_elements == null)
        {
            // maxElementCount is passed to the pool together with the prefab, the parent transform
            // and the callback.
            m_elements = new PoolList<GUIElement_Base>(elementPrefab, base.transform, maxElementCount, InitElement);
        }
    }

    private void Awake()
    {
        Init();
    }
}
