/*
 * A short-lived swirl that travels up the tornado's spine as a child of the cone. OnEnable rerolls
 * spin speed, tilt and lifetime, so each time it is enabled it starts fresh. The tornado calls
 * UpdateAnimation every LateUpdate and returns the whirl to the pool once it returns false at the
 * end of its lifetime.
 */
using UnityEngine;

public class TornadoWhirl : MonoBehaviour
{
	public float						spinSpeedMin			= -90;
	public float						spinSpeedMax			= -180;
	public float						tiltMin					= 0;
	public float						tiltMax					= 30;
	public Vector2						textureOffsetStart		= Vector2.zero;
	public Vector2						textureOffsetEnd		= Vector2.zero;
	public Vector2						textureOffsetSpeed		= new Vector2(-1.5f, -0.5f);
	public Renderer						mesh;
	public float						lifetimeMin				= 0.5f;
	public float						lifetimeMax				= 1;
	public float						movePower				= 2;

	private float						m_spinSpeed;
	private float						m_spin;
	private float						m_tilt;
	private Vector2						m_textureOffset;
	private float						m_lifetime;
	private float						m_timer;

	public bool UpdateAnimation(Tornado tornado)
	{
		m_timer += Time.deltaTime;
		float progress = m_timer / m_lifetime;
		if (progress >= 1)
			return false;

		m_textureOffset		= Vector2.Lerp(textureOffsetStart, textureOffsetEnd, progress);
		m_spin				+= m_spinSpeed * Time.deltaTime;

		Vector3 spinePosition;
		float	spineSize;
		// Raising progress to movePower makes the whirl start slow and speed up along the spine:
		// with 2, half its lifetime puts it a quarter of the way along.
		tornado.GetSpineLocalPositionAndSize(Mathf.Pow(progress, movePower), out spinePosition, out spineSize);

		mesh.material.mainTextureOffset	= m_textureOffset;
		transform.localRotation			= Quaternion.Euler(0, m_spin, m_tilt);
		transform.localPosition			= spinePosition;
		transform.localScale			= Vector3.one * spineSize;
		return true;
	}

	private void OnEnable()
	{
		m_spinSpeed		= Random.Range(spinSpeedMin, spinSpeedMax);
		m_spin			= 0;
		m_tilt			= Random.Range(tiltMin, tiltMax);
		m_textureOffset	= textureOffsetStart;
		m_lifetime		= Random.Range(lifetimeMin, lifetimeMax);
		m_timer			= 0;
	}
}
