/*
 * Horizontal drags move a target angle, and the node's local Y rotation eases towards it every
 * frame. Whatever drag speed remains on release keeps moving the target and then dies away. The
 * same speed feeds a decaying total; when that total is high enough, the model's idle parameter
 * switches to a dizzy value. Otherwise, random idle values start after a short delay from
 * enabling.
 */
using UnityEngine;

// Rotates a model based on drag input
// Handles the interaction between mouse/finger drag and the animation of that model responding
public class GUIDragRotation : MonoBehaviour
{
    // the transform to rotate
    public Transform rotationNode;
    public ModelRenderer model;

    /// <summary>
    /// Both filters are rates per second, used as Lerp factors multiplied by deltaTime; higher
    /// values follow more tightly.
    /// </summary>
    public float rotationFilter = 30.0f;
    public float rotationSpeedFilter = 5.0f;
    /// <summary>
    /// Degrees of rotation for a drag across the full screen width.
    /// </summary>
    public float dragSensitivity = 360.0f;
    public float modelIdleDelay = 0.5f;

    /// <summary>
    /// Degrees per second removed from the cumulative total, so the total only grows while the spin
    /// speed is above this value.
    /// </summary>
    public float rotationCumulativeDecay = 1000.0f;
    public float rotationCumulativeDizzyhreshold = 150.0f;

    private bool m_isDragging;
    private float m_rotation;
    private float m_rotationTarget;
    private float m_rotationSpeed;
    private float m_rotationCumulative;

    private float m_idleStartTime;
    
    private void OnDrag(Vector2 delta)
    {
        // For example, a 540 pixel drag on a 1080 pixel wide screen gives 0.5, which at the
        // default sensitivity turns the target by -180 degrees.
        float deltaNormalised = delta.x / Screen.width;
        
        float rotationDelta = -deltaNormalised * dragSensitivity;
        m_rotationTarget += rotationDelta;

        // At 60 frames per second that -180 degree step becomes a speed of -10800 degrees per
        // second; a zero-length frame gives speed 0 instead of dividing by zero.
        if (Time.deltaTime > float.Epsilon)
        {
            m_rotationSpeed = rotationDelta / Time.deltaTime;
        }
        else
        {
            m_rotationSpeed = 0.0f;
        }
    }

    private void OnPress(bool pressed)
    {
        m_isDragging = pressed;
    }

    private void Update()
    {
        if (!m_isDragging)
        {
            // With no finger down, the last drag speed decays towards zero while still pushing the
            // target, which gives the spin its inertia.
            m_rotationSpeed = Mathf.Lerp(m_rotationSpeed, 0, rotationSpeedFilter * Time.deltaTime);
            m_rotationTarget += m_rotationSpeed * Time.deltaTime;
        }

        // LerpAngle takes the short way round, and its factor clamps at 1 for large deltaTime, so
        // the rotation then snaps to the target.
        m_rotation = Mathf.LerpAngle(m_rotation, m_rotationTarget, rotationFilter * Time.deltaTime);
        rotationNode.localRotation = Quaternion.AngleAxis(m_rotation, Vector3.up);

        if (model)
        {
            m_rotationCumulative += Mathf.Abs(m_rotationSpeed) * Time.deltaTime;
            m_rotationCumulative = Mathf.Max(0.0f, m_rotationCumulative - rotationCumulativeDecay * Time.deltaTime);

            // The dizzy value 4 takes priority. Otherwise, once the idle delay has passed, a
            // random 2 or 3 is set every frame, since Random.Range with int bounds excludes the
            // upper one.
            if (m_rotationCumulative > rotationCumulativeDizzyhreshold)
            {
                model.SetInteger("idle", 4);
            }
            else if (Time.realtimeSinceStartup >= m_idleStartTime)
            {
                model.SetInteger("idle", Random.Range(2, 4));
            }
        }
    }

    private void OnEnable()
    {
        m_rotationTarget = 0;
        m_rotation = 0;
        m_isDragging = false;
        // Idle variations start modelIdleDelay seconds of real time after enabling; until then the
        // model keeps idle value 1.
        m_idleStartTime = Time.realtimeSinceStartup + modelIdleDelay;

        if (model)
        {
            model.SetInteger("idle", 1);
        }
    }
}
