using System;
using UnityEngine;

/// <summary>
/// Particle effects of an Actor: the spray of the surface it rides on and the flames of a burn.
/// </summary>
[RequireComponent(typeof(Actor))]
public class ActorEffects : MonoBehaviour
{
	[Serializable]
	public class SurfaceEffect
	{
		/// <summary>
		/// The ground material this effect belongs to; null matches any material without its own entry.
		/// </summary>
		public PhysicsMaterial2D material;
		public ParticleSystem particles;
	}

	public SurfaceEffect[] surfaceEffects = new SurfaceEffect[0];
	public ParticleSystem burnParticles;
	public float maxBurnEmissionRate = 50f;

	private Actor m_actor;
	private SurfaceEffect m_currentSurfaceEffect;

	/// <summary>
	/// Picks the effect for the material last landed on. Called on ground contacts.
	/// </summary>
	public void CalculateSurfaceEffect()
	{
		PhysicsMaterial2D material = m_actor.LastGroundContactMaterial;
		SurfaceEffect effect = Array.Find(surfaceEffects, e => e.material == material);
		if (effect == null)
		{
			effect = Array.Find(surfaceEffects, e => e.material == null);
		}
		SetSurfaceEffect(effect);
	}

	/// <summary>
	/// Emission follows the burn amount: 1 when the burn starts, 0 when it has run out.
	/// </summary>
	public void SetBurnAmount(float amount)
	{
		if (burnParticles)
		{
			burnParticles.enableEmission = amount > 0f;
			burnParticles.emissionRate = maxBurnEmissionRate * amount;
		}
	}

	private void SetSurfaceEffect(SurfaceEffect effect)
	{
		if (effect == m_currentSurfaceEffect)
		{
			return;
		}
		if (m_currentSurfaceEffect != null && m_currentSurfaceEffect.particles)
		{
			m_currentSurfaceEffect.particles.enableEmission = false;
		}
		m_currentSurfaceEffect = effect;
		if (effect != null && effect.particles)
		{
			effect.particles.enableEmission = true;
		}
	}

	private void Awake()
	{
		m_actor = GetComponent<Actor>();
	}

	private void OnDisable()
	{
		SetSurfaceEffect(null);
		SetBurnAmount(0f);
	}

	private void Update()
	{
		// The spray stops as soon as the actor leaves the ground.
		if (!m_actor.OnGround)
		{
			SetSurfaceEffect(null);
		}
	}
}
