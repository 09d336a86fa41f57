using UnityEngine;

/// <summary>
/// The world camera. Each frame the current screen fills in the camera target, starting from the
/// target the camera had when that screen became current; the camera then sits at the target's
/// position plus its offset (divided by zoom), turned by its rotation and shifted so the target
/// shows at its centre point. It also tells look-at models where to look and can mirror the view.
/// </summary>
[RequireComponent(typeof(Camera))]
public class MainCamera : Singleton<MainCamera>
{
	/// <summary>
	/// Plays a camera move clip on its node; the node's local position and rotation are the move.
	/// </summary>
	[System.Serializable]
	public class TransitionHelper
	{
		public Transform node;
		public float fovScale = 1f;

		private AnimationClip m_clip;
		private float m_speed;
		private float m_time;

		public bool IsPlaying
		{
			get { return m_clip && m_time < m_clip.length; }
		}

		public float AnimationRatio
		{
			get { return m_clip && m_clip.length > 0f ? Mathf.Clamp01(m_time / m_clip.length) : 1f; }
		}

		public Vector3 offset
		{
			get { return node.localPosition; }
		}

		// Signed angles, so lerping toward them takes the short way round.
		public Vector3 rotation
		{
			get
			{
				Vector3 angles = node.localEulerAngles;
				return new Vector3(Mathf.DeltaAngle(0f, angles.x), Mathf.DeltaAngle(0f, angles.y), Mathf.DeltaAngle(0f, angles.z));
			}
		}

		public void Play(AnimationClip clip, float speed)
		{
			m_clip = clip;
			m_speed = speed;
			m_time = 0f;
			clip.SampleAnimation(node.gameObject, 0f);
		}

		public void Update(float deltaTime)
		{
			if (IsPlaying)
			{
				m_time = Mathf.Min(m_time + deltaTime * m_speed, m_clip.length);
				m_clip.SampleAnimation(node.gameObject, m_time);
			}
		}
	}

	public static event System.Action<Vector3, bool> ModelLookAtUpdated;
	public static event System.Action ModelLookAtDisabled;

	public TransitionHelper transitionHelper = new TransitionHelper();
	// How far in front of the camera a screen point is placed for models to look at.
	public float lookAtProjectionDistance = 10f;

	private Camera m_camera;
	private float m_baseFieldOfView;
	private Quaternion m_baseRotation = Quaternion.identity;
	private GUIScreen m_screen;
	private float m_screenTime;
	private CameraTarget m_initialTarget = new CameraTarget();
	private CameraTarget m_currentTarget = new CameraTarget();
	private bool m_isDrawingEnabled = true;
	private bool m_enableModelLookAt;
	private bool m_hasModelLookAtFixed;
	private Vector3 m_modelLookAtFixed;

	public bool IsDrawingEnabled
	{
		get { return m_isDrawingEnabled; }
		set { m_isDrawingEnabled = value; }
	}

	public bool IsAudioListenerEnabled
	{
		get { return GetComponent<AudioListener>().enabled; }
		set { GetComponent<AudioListener>().enabled = value; }
	}

	/// <summary>
	/// Mirrors the view left to right.
	/// </summary>
	public bool FlipHorizontal { get; set; }

	// A mirrored view turns faces inside out, so other cameras must invert culling to match.
	public bool RevertBackfacing
	{
		get { return FlipHorizontal; }
	}

	public bool EnableModelLookAt
	{
		get { return m_enableModelLookAt; }
		set
		{
			if (m_enableModelLookAt && !value && ModelLookAtDisabled != null)
			{
				ModelLookAtDisabled();
			}
			m_enableModelLookAt = value;
		}
	}

	/// <summary>
	/// Models look at this point, at once, until it is cleared.
	/// </summary>
	public void SetModelLookAtFixed(Vector3 position)
	{
		m_hasModelLookAtFixed = true;
		m_modelLookAtFixed = position;
	}

	public void ClearModelLookAtFixed()
	{
		m_hasModelLookAtFixed = false;
	}

	/// <summary>
	/// The world point lookAtProjectionDistance in front of the camera under a screen point (seen
	/// through the mirror when flipped).
	/// </summary>
	public Vector3 ProjectScreenLookAtPos(Vector3 screenPos)
	{
		float viewportX = screenPos.x / Screen.width;
		return transform.position + transform.rotation * ViewDirection(FlipHorizontal ? 1f - viewportX : viewportX, screenPos.y / Screen.height) * lookAtProjectionDistance;
	}

	/// <summary>
	/// Puts the camera on a target at once; it stays there while the screen leaves it alone.
	/// </summary>
	public void ApplyTarget(CameraTarget target)
	{
		m_currentTarget.Copy(target);
		UpdateTransform();
	}

	public int GetCameraLeftPosX(float z = 0f)
	{
		return Mathf.FloorToInt(ViewEdgeX(0f, z));
	}

	public int GetCameraRightPosX(float z = 0f)
	{
		return Mathf.CeilToInt(ViewEdgeX(1f, z));
	}

	/// <summary>
	/// The view's width left and right of the target at a distance from the camera.
	/// </summary>
	public void GetMaximumWorldWidth(float distance, out float leftWidth, out float rightWidth)
	{
		float width = 2f * distance * Mathf.Tan(m_camera.fieldOfView * 0.5f * Mathf.Deg2Rad) * m_camera.aspect;
		leftWidth = width * CentreX;
		rightWidth = width * (1f - CentreX);
	}

	// The target's centre point across the unmirrored view.
	private float CentreX
	{
		get { return FlipHorizontal ? 1f - m_currentTarget.centre.x : m_currentTarget.centre.x; }
	}

	// Camera-space direction, scaled to depth 1, through a viewport point.
	private Vector3 ViewDirection(float viewportX, float viewportY)
	{
		float halfHeight = Mathf.Tan(m_camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
		return new Vector3((viewportX - 0.5f) * 2f * halfHeight * m_camera.aspect, (viewportY - 0.5f) * 2f * halfHeight, 1f);
	}

	// Where the ray through the middle of a view edge crosses the plane at depth z; left is the
	// world's left, mirrored or not.
	private float ViewEdgeX(float viewportX, float z)
	{
		Vector3 direction = transform.rotation * ViewDirection(viewportX, 0.5f);
		return transform.position.x + direction.x * (z - transform.position.z) / direction.z;
	}

	protected override void Awake()
	{
		base.Awake();
		m_camera = GetComponent<Camera>();
		m_baseFieldOfView = m_camera.fieldOfView;
	}

	private void LateUpdate()
	{
		// Unscaled, so cameras still ease while the game is paused.
		float deltaTime = Time.unscaledDeltaTime;
		transitionHelper.Update(deltaTime);

		GUIScreen screen = GUIScreenManager.CurrentScreen;
		if (screen != m_screen)
		{
			m_screen = screen;
			m_screenTime = 0f;
			m_initialTarget.Copy(m_currentTarget);
		}
		else
		{
			m_screenTime += deltaTime;
		}

		if (screen)
		{
			screen.UpdateCameraTarget(deltaTime, m_screenTime, m_initialTarget, ref m_currentTarget);
			screen.GetCameraRotation(ref m_baseRotation);
			if (Threat.Instance && Threat.Instance.cameraShake)
			{
				Threat.Instance.cameraShake.enabled = screen.UseCameraShake();
			}
		}
		m_camera.enabled = m_isDrawingEnabled && !(screen && screen.UseCustomWorldCamera);

		UpdateTransform();
		UpdateModelLookAt(screen);
	}

	private void UpdateTransform()
	{
		Quaternion rotation = m_baseRotation * Quaternion.Euler(m_currentTarget.rotation);
		Vector3 offset = m_currentTarget.offset / m_currentTarget.zoom;
		m_camera.fieldOfView = m_baseFieldOfView * m_currentTarget.fovScale;

		// Shifted sideways so the target shows at the centre point rather than mid-view.
		float halfHeight = offset.magnitude * Mathf.Tan(m_camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
		Vector3 shift = new Vector3((CentreX - 0.5f) * 2f * halfHeight * m_camera.aspect, (m_currentTarget.centre.y - 0.5f) * 2f * halfHeight, 0f);

		transform.position = m_currentTarget.pos + offset - rotation * shift;
		transform.rotation = rotation;

		m_camera.ResetProjectionMatrix();
		if (FlipHorizontal)
		{
			Matrix4x4 projection = m_camera.projectionMatrix;
			projection.m00 = -projection.m00;
			m_camera.projectionMatrix = projection;
		}
	}

	private void UpdateModelLookAt(GUIScreen screen)
	{
		if (!m_enableModelLookAt || ModelLookAtUpdated == null)
		{
			return;
		}
		if (m_hasModelLookAtFixed)
		{
			ModelLookAtUpdated(m_modelLookAtFixed, true);
		}
		else
		{
			// Models shown in the UI look out of the screen, at the UI camera.
			Transform viewer = screen && screen.ShouldLookAtUICamera ? GUIScreenManager.Instance.uiCamera.transform : transform;
			ModelLookAtUpdated(viewer.position, false);
		}
	}
}
