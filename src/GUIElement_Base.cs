/*
 * Base for list elements; GUIElementList adds SizeOffset as extra spacing after each element, and
 * it is zero by default.
 */
using UnityEngine;

public class GUIElement_Base : MonoBehaviour
{
    public virtual Vector2 SizeOffset
    {
        get
        {
            return Vector2.zero;
        }
    }
}
