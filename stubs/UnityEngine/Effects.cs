// Stands in for Unity's particles and animation (ParticleSystem, ParticleEmitter, Animation, Animator): flags are kept, nothing moves.
using System.Collections.Generic;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		private bool m_isPlaying = true;
		private float m_time;

		public bool enableEmission = true;
		public float emissionRate = 10f;

		public bool isPlaying { get { return m_isPlaying; } }

		public void Play(bool withChildren = true) { m_isPlaying = true; }
		public void Stop(bool withChildren = true) { m_isPlaying = false; }
		public void Clear(bool withChildren = true) { m_time = 0f; }

		// Advances the system by t seconds and leaves it paused.
		public void Simulate(float t, bool withChildren = true, bool restart = true)
		{
			m_time = (restart ? 0f : m_time) + t;
			m_isPlaying = false;
		}
	}

	public class ParticleEmitter : Component { }

	public class EllipsoidParticleEmitter : ParticleEmitter
	{
		private float m_time;

		// Advances the emitter by t seconds.
		public void Simulate(float t) { m_time += t; }
	}

	public class AnimationClip : Object
	{
		public float length;

		// A stand-in clip holds no curves, so sampling poses nothing.
		public void SampleAnimation(GameObject go, float time) { }
	}

	public class Animation : Behaviour { }

	public class Animator : Behaviour
	{
		// Parameters by name, whatever their type.
		private readonly Dictionary<string, object> m_parameters = new Dictionary<string, object>();

		public void SetBool(string name, bool value) { m_parameters[name] = value; }
		public void SetFloat(string name, float value) { m_parameters[name] = value; }
		public void SetInteger(string name, int value) { m_parameters[name] = value; }
		public bool GetBool(string name) { object v; return m_parameters.TryGetValue(name, out v) && (bool)v; }
	}
}
