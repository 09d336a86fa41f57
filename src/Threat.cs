using UnityEngine;

/// <summary>
/// The chasing threat, the avalanche unless a subclass says otherwise. It runs right, faster the
/// further the player gets ahead, and takes everything behind its front. Instance is the live one.
/// </summary>
public class Threat : MonoBehaviour
{
	public static Threat Instance;

	// Shakes the camera while the threat is in play; screens that frame it switch it off.
	public Behaviour cameraShake;

	public float minSpeed = 15;
	public float maxSpeed = 40;
	// Player lead at which the threat reaches maxSpeed.
	public float catchUpDistance = 100;
	public float speedFilter = 2;

	private float m_speed;

	public virtual bool Contains(Vector3 position)
	{
		return position.x <= transform.position.x;
	}

	public virtual Vector3 GetCameraTarget()
	{
		return transform.position;
	}

	protected virtual void Awake()
	{
		Instance = this;
	}

	protected virtual void OnEnable()
	{
		// A pooled threat starts again from rest each time it is spawned.
		Instance = this;
		m_speed = minSpeed;
	}

	protected virtual void OnDisable()
	{
		if (Instance == this)
			Instance = null;
	}

	protected virtual void Update()
	{
		// With no player the threat keeps its minimum speed.
		float desiredSpeed = minSpeed;
		if (Player.Instance)
		{
			float lead = Player.Instance.transform.position.x - transform.position.x;
			desiredSpeed = Mathf.Lerp(minSpeed, maxSpeed, Mathf.Clamp01(lead / catchUpDistance));
		}
		m_speed = Mathf.Lerp(m_speed, desiredSpeed, speedFilter * Time.deltaTime);

		Vector3 position = transform.position;
		position.x += m_speed * Time.deltaTime;
		transform.position = position;
	}
}
