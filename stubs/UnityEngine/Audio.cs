// Stand-in for the Unity engine (not Unity's code): AudioClip, AudioSource and AudioListener. They keep their settings and play state; no sound is made.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		int m_Samples;
		int m_Channels;
		int m_Frequency;

		// A clip of blank art: one second of silence.
		internal AudioClip() : this(44100, 1, 44100)
		{
		}

		AudioClip(int samples, int channels, int frequency)
		{
			m_Samples = samples;
			m_Channels = channels;
			m_Frequency = frequency;
		}

		public float length { get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; } }
	}

	public sealed class AudioListener : Behaviour
	{
		static float s_Volume = 1f;

		public static float volume
		{
			get { return s_Volume; }
			set { s_Volume = Mathf.Clamp01(value); }
		}
	}

	// Sound runs in real time (not game time), faster or slower by pitch.
	public sealed class AudioSource : Behaviour
	{
		float m_Volume = 1f;
		float m_Pitch = 1f;
		bool m_Playing;
		bool m_Paused;
		float m_Time;
		float m_Stamp;

		public AudioClip clip;
		public bool loop;
		// 0: heard the same everywhere (2D), 1: heard from the source's position (3D)
		public float panLevel = 1f;

		public float volume
		{
			get { return m_Volume; }
			set { m_Volume = Mathf.Clamp01(value); }
		}

		public float pitch
		{
			get { return m_Pitch; }
			set { Sync(); m_Pitch = value; }
		}

		/// <summary>
		/// Play position and play state move on only when pitch, Play or Pause call this, unlike
		/// Unity, where playback runs on by itself.
		/// </summary>
		void Sync()
		{
			float now = Time.realtimeSinceStartup;
			float dt = now - m_Stamp;
			m_Stamp = now;
			if (!m_Playing || m_Paused || dt <= 0f) return;
			m_Time += dt * m_Pitch;
			float len = clip != null ? clip.length : 0f;
			if (m_Time >= len || m_Time < 0f)
			{
				if (loop && len > 0f)
				{
					m_Time = Mathf.Repeat(m_Time, len);
				}
				else
				{
					m_Playing = false;
					m_Time = 0f;
				}
			}
		}

		public void Play()
		{
			Sync();
			if (clip == null) return;
			m_Playing = true;
			m_Paused = false;
			m_Time = 0f;
		}

		public void Pause()
		{
			Sync();
			if (m_Playing) m_Paused = true;
		}

		// Like Unity: a temporary "One shot audio" object plays the clip there and is destroyed when it ends.
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
			if (clip == null) return;
			GameObject go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.volume = volume;
			source.Play();
			Object.Destroy(go, clip.length * (Time.timeScale < 0.01f ? 0.01f : Time.timeScale));
		}
	}
}
