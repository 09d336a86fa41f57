/*
 * Passes the NGUI press and drag messages this object receives to the handlers assigned to Pressed
 * and Dragged, and does nothing when none is set.
 */
using UnityEngine;
using System;

public class GUIDragProxy : MonoBehaviour
{
    public Action<bool> Pressed;
    public Action<Vector2> Dragged;

    private void OnPress(bool pressed)
    {
        if (Pressed != null)
        {
            Pressed(pressed);
        }
    }

    private void OnDrag(Vector2 delta)
    {
        if (Dragged != null)
        {
            Dragged(delta);
        }
    }
}
