// Stand-in for the Unity engine (not Unity's code): ParticleSystem (Shuriken). It counts particles over game time and draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		bool m_Playing = true;
		bool m_Paused;
		float m_PlayTime;
		float m_Stamp;
		float m_EmitCarry;
		bool m_Started;
		// Death times of the living particles.
		List<float> m_Alive = new List<float>();

		public bool enableEmission = true;
		public float emissionRate = 10f;
		public Color startColor = Color.white;
		public float startLifetime = 5f;
		public float duration = 5f;
		public bool loop = true;
		public bool playOnAwake = true;
		public int maxParticles = 1000;

		// Runs emission and lifetimes up to the current game time.
		void Sync()
		{
			float now = Time.time;
			if (!m_Started)
			{
				m_Started = true;
				m_Stamp = now;
				if (!playOnAwake) m_Playing = false;
			}
			float dt = now - m_Stamp;
			m_Stamp = now;
			if (m_Paused || dt <= 0f) return;
			m_Alive.RemoveAll(t => t <= now);
			if (!m_Playing) return;

			float from = m_PlayTime;
			m_PlayTime += dt;
			float emitEnd = loop ? m_PlayTime : Mathf.Min(m_PlayTime, duration);
			if (enableEmission && emitEnd > from)
			{
				float carry = m_EmitCarry + (emitEnd - from) * emissionRate;
				int count = (int)carry;
				m_EmitCarry = carry - count;
				// Births spread over the emitting span; those already past their lifetime are gone.
				for (int i = 1; i <= count; i++)
				{
					float born = now - (m_PlayTime - (from + (emitEnd - from) * i / count));
					AddParticle(born + startLifetime, now);
				}
			}
			if (!loop && m_PlayTime >= duration) m_Playing = false;
		}

		void AddParticle(float death, float now)
		{
			if (death > now && m_Alive.Count < maxParticles) m_Alive.Add(death);
		}

		public void Play()
		{
			Sync();
			if (!m_Playing) m_PlayTime = 0f;
			m_Playing = true;
			m_Paused = false;
		}

		public void Pause()
		{
			Sync();
			m_Paused = true;
		}
	}
}
