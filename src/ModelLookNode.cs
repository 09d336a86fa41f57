using UnityEngine;

/// <summary>
/// A model node that fans a model part out using a cascading 'Look At' effect
/// </summary>
public class ModelLookNode : MonoBehaviour
{
    /// <summary>
    /// Ease-in and ease-out each take this many seconds of unscaled time.
    /// </summary>
    const float EaseDuration = 0.35f;
    const GoEaseType EaseType = GoEaseType.SineInOut;

    /// <summary>
    /// The segments that make up this node
    /// These are ordered from back of the chain to the front i.e. 0 is the root node
    /// </summary>
    public Segment[] segments;

    /// <summary>
    /// Blend rate per second for the exponential rotation smoothing; higher values follow the
    /// target faster.
    /// </summary>
    float LookAtFilter = 6.0f;

    /// <summary>
    /// If false, the segment transforms will release all biasing and ease back to the last look-at position.
    /// </summary>
    public bool IsLookAtEnabled { get; set; }

    /// <summary>
    /// Set this to true in the inspector to force a helper data update at run-time. Useful for setup.
    /// </summary>
    public bool debugForceInit;

    Vector3 m_lookDir;
    bool m_hasLookDir;
    bool m_snapNextUpdate;
    float m_easeRatio;

    /// <summary>
    /// Represents a single segment in the chain
    /// </summary>
    [System.Serializable]
    public class Segment
    {
        /// <summary>
        /// The transform for this node.
        /// </summary>
        public Transform transform;

        /// <summary>
        /// Additional transforms that will mirror the rotation of the main transform.
        /// </summary>
        public Transform[] slaveTransforms;

        /// <summary>
        /// Base rotation of the transform
        /// </summary>
        public Vector3 baseLocalRotation = new Vector3(0, 0, 0);

        /// <summary>
        /// The base, untransformed rotation of the node.
        /// </summary>
        public Vector3 baseWorldRotation = new Vector3(-90, 90, 0);

        /// <summary>
        /// The yaw range that the node can rotate to
        /// </summary>
        public FloatRange yawConstraint = new FloatRange(-30, 30);

        /// <summary>
        /// The pitch range that the node can rotate to.
        /// </summary>
        public FloatRange pitchConstraint = new FloatRange(-30, 30);

        /// <summary>
        /// The roll range that the node can rotate to
        /// </summary>
        public FloatRange rollConstraint = new FloatRange(-30, 30);

        /// <summary>
        /// If true, a constrained roll is applied after yaw and pitch.
        /// </summary>
        public bool useRoll;

        // Internal
        internal Quaternion baseLocalRotationQuat;
        internal Vector3 referenceUpDir;
        internal Vector3 referenceRightDir;
        internal Vector3 referenceForwardDir;

        internal Quaternion filteredRotation;
        internal Quaternion lastLookAtRotation;
    }

    /// <summary>
    /// Places the segment at its base world rotation and stores world up, right and forward in that
    /// local space as reference axes. This overwrites the current rotation, so it only belongs at
    /// setup.
    /// </summary>
    void InitSegment (Segment segment)
    {
        segment.baseLocalRotationQuat = Quaternion.Euler(segment.baseLocalRotation);

        segment.transform.rotation = Quaternion.Euler(segment.baseWorldRotation);

        segment.referenceUpDir = segment.transform.InverseTransformDirection(Vector3.up);
        segment.referenceRightDir = segment.transform.InverseTransformDirection(Vector3.right);
        segment.referenceForwardDir = segment.transform.InverseTransformDirection(Vector3.forward);
    }

    void UpdateSegment (Segment segment)
    {
        var currentLocalRotation = segment.transform.localRotation;

        // Resets to base rotation first, so angles are measured from the same pose each frame
        // rather than compounding.
        segment.transform.localRotation = segment.baseLocalRotationQuat;

        // Find look-at direction in local node space.
        var localLookDir = segment.transform.InverseTransformDirection(m_lookDir);

        // Yaw
        var preYawRotation = segment.baseLocalRotationQuat;
        // Yaw is the angle of the look direction around the reference up axis, measured from the
        // reference right axis and clamped.
        var yaw = segment.yawConstraint.Clamp(GeometryUtils.AngleAroundAxis(segment.referenceRightDir, localLookDir, segment.referenceUpDir));
        preYawRotation *= Quaternion.AngleAxis(yaw, segment.referenceUpDir);

        // Pitch
        //This hack makes the pitch of each segment weaker the more yaw is applied.
        var pitchBiasByYaw = (1.0f - Mathf.Abs(Vector3.Dot(segment.referenceForwardDir, localLookDir))) * Mathf.Min(1.0f, 1.0f + Vector3.Dot(segment.referenceRightDir, localLookDir));
        var pitch = segment.pitchConstraint.Clamp(GeometryUtils.AngleAroundAxis(segment.referenceRightDir, localLookDir, segment.referenceForwardDir)) * pitchBiasByYaw;
        preYawRotation *= Quaternion.AngleAxis(pitch, segment.referenceForwardDir);

        // Roll
        if (segment.useRoll)
        {
            // Roll is independent of pitch and yaw.
            var tempUp = segment.transform.InverseTransformDirection(Vector3.up);
            var roll = segment.rollConstraint.Clamp(GeometryUtils.AngleAroundAxis(segment.referenceUpDir, tempUp, segment.referenceRightDir));
            preYawRotation *= Quaternion.AngleAxis(roll, segment.referenceRightDir);
        }

        // A snap skips easing and filtering so the segment jumps straight to its target.
        if (m_snapNextUpdate)
        {
            segment.filteredRotation = preYawRotation;
        }
        else
        {
	        var ease = GoTweenUtils.easeFunctionForType(EaseType);
	        // The eased ratio mixes the pre-look pose toward the target, and the result is then
	        // filtered by LookAtFilter each frame.
	        var x = ease(m_easeRatio, 0, 1, 1);
	        var ease2Dest = Quaternion.Slerp(currentLocalRotation, preYawRotation, x);
	        segment.filteredRotation = Quaternion.Slerp(segment.filteredRotation, ease2Dest, Time.unscaledDeltaTime * LookAtFilter);
        }

        segment.transform.localRotation = segment.filteredRotation;
        // Stored so that easing out later starts from the last rotation that was looked at.
        segment.lastLookAtRotation = segment.filteredRotation;

        foreach (var t in segment.slaveTransforms)
        {
            t.localRotation = segment.filteredRotation;
        }
    }

    /// <summary>
    /// Slerps from the current rotation toward the last look-at rotation by the eased ratio; as the
    /// ratio falls toward 0 the rotation stays where it is.
    /// </summary>
    void SmoothResetSegment (Segment segment)
    {
        var ease = GoTweenUtils.easeFunctionForType(EaseType);
        var x = ease(m_easeRatio, 0, 1, 1);

        segment.filteredRotation = Quaternion.Slerp(segment.transform.localRotation, segment.lastLookAtRotation, x);
        segment.transform.localRotation = segment.filteredRotation;
        foreach (var t in segment.slaveTransforms)
        {
            t.localRotation = segment.filteredRotation;
        }
    }

    void OnModelLookAtUpdated (Vector3 lookAtPos, bool snap)
    {
	    // Only root node needs to care about the look at position
	    m_hasLookDir = true;
	    // Direction is taken from the first segment's position and shared by all segments;
	    // segments must not be empty.
	    m_lookDir = lookAtPos - segments[0].transform.position;
	    m_lookDir.Normalize();

        if (snap)
        {
            m_snapNextUpdate = true;
            // Runs LateUpdate immediately so the snap applies this frame instead of the next.
            LateUpdate();
        }
    }

    void OnModelLookAtDisabled ()
    {
        m_hasLookDir = false;
    }

    void Awake ()
    {
	    foreach (var s in segments)
	    {
	        InitSegment(s);
	    }
    }

    void OnEnable ()
    {
        IsLookAtEnabled = true;
        m_hasLookDir = false;
        // Enabling starts the ease from zero, with no look direction until the camera sends one.
        m_easeRatio = 0f;

        MainCamera.ModelLookAtUpdated += OnModelLookAtUpdated;
        MainCamera.ModelLookAtDisabled += OnModelLookAtDisabled;
    }

    void OnDisable ()
    {
        MainCamera.ModelLookAtUpdated -= OnModelLookAtUpdated;
        MainCamera.ModelLookAtDisabled -= OnModelLookAtDisabled;
    }

    void LateUpdate ()
    {
        if (!m_hasLookDir || !IsLookAtEnabled)
        {
            // Ease mouth closed
            if (m_easeRatio > 0f)
            {
                // Ratio 1 falls to 0 in EaseDuration of unscaled time, so easing continues while
                // the game is paused.
                m_easeRatio = Mathf.Max(0f, m_easeRatio - Time.unscaledDeltaTime/EaseDuration);

                foreach (var s in segments)
                {
                    SmoothResetSegment(s);
                }
            }
        }
        else
        {
            if (m_snapNextUpdate)
            {
                m_easeRatio = 1.0f;
            }
            else if (m_easeRatio < 1.0f)
            {
                // At the start of an ease-in, filtered rotations are seeded from the current pose
                // so there is no jump from stale values.
                if (m_easeRatio <= float.Epsilon)
                {
                    ListUtils.ForEach(segments, s => s.filteredRotation = s.transform.localRotation);
                }

                m_easeRatio = Mathf.Min(1f, m_easeRatio + Time.unscaledDeltaTime/EaseDuration);
            }

            foreach (var s in segments)
            {
                UpdateSegment(s);
            }
        }

        // Snap lasts for a single update only.
        m_snapNextUpdate = false;

        // Inspector hook that reruns setup once and then clears itself.
        if (debugForceInit)
        {
	        foreach (var s in segments)
	        {
		        InitSegment(s);
	        }

	        debugForceInit = false;
        }
    }

    void OnDrawGizmosSelected ()
    {
        Gizmos.color = Color.red;

        foreach (var s in segments)
        {
            Gizmos.DrawLine(s.transform.position, s.transform.position + Quaternion.Euler(s.baseWorldRotation) * -Vector3.right);
        }
    }
}
