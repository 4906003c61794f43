// Stand-in for the Unity engine (not Unity's code): legacy Animation, AnimationState and AnimationClip.
// They pose nothing; states keep their time, speed, weight and layer, and time runs on with game time; a playing
// clip sends its events (AnimationEvent) to the animated object when its time passes them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	public enum AnimationCullingType
	{
		AlwaysAnimate = 0,
		BasedOnRenderers = 1
	}

	public sealed class AnimationClip : Object
	{
		float m_Length = 1f;

		// A clip of blank art: one second long unless set otherwise.
		public AnimationClip()
		{
		}

		public float length
		{
			get { return m_Length; }
			set { m_Length = value; }
		}

		public WrapMode wrapMode = WrapMode.Default;

		internal readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

		public void AddEvent(AnimationEvent evt)
		{
			m_Events.Add(evt);
		}
	}

	// A call made when a playing clip passes its time: functionName(stringParameter) on the animated object.
	public sealed class AnimationEvent
	{
		public float time;
		public string functionName;
		public string stringParameter;
	}

	public sealed class AnimationState
	{
		readonly Animation m_Animation;
		readonly AnimationClip m_Clip;
		readonly string m_Name;
		readonly List<Transform> m_Mixing = new List<Transform>();
		bool m_Enabled;
		float m_Time;
		float m_Stamp;
		float m_Weight;
		float m_TargetWeight;
		float m_FadeSpeed;
		bool m_StopWhenFaded;
		float m_Speed = 1f;
		int m_Layer;
		WrapMode m_WrapMode;

		internal AnimationState(Animation animation, AnimationClip clip, string name)
		{
			m_Animation = animation;
			m_Clip = clip;
			m_Name = name;
			m_WrapMode = clip.wrapMode;
			m_Stamp = Time.time;
		}

		internal bool BelongsTo(Animation animation)
		{
			return ReferenceEquals(m_Animation, animation);
		}

		internal AnimationState CopyFor(Animation animation)
		{
			Sync();
			AnimationState copy = new AnimationState(animation, m_Clip, m_Name);
			copy.m_Enabled = m_Enabled;
			copy.m_Time = m_Time;
			copy.m_Weight = m_Weight;
			copy.m_TargetWeight = m_TargetWeight;
			copy.m_FadeSpeed = m_FadeSpeed;
			copy.m_StopWhenFaded = m_StopWhenFaded;
			copy.m_Speed = m_Speed;
			copy.m_Layer = m_Layer;
			copy.m_WrapMode = m_WrapMode;
			copy.m_Mixing.AddRange(m_Mixing);
			return copy;
		}

		// Brings time and fades up to the current game time.
		internal void Sync()
		{
			float now = Time.time;
			float dt = now - m_Stamp;
			m_Stamp = now;
			if (!m_Enabled || dt <= 0f || !m_Animation.enabled) return;

			if (m_FadeSpeed > 0f)
			{
				m_Weight = Mathf.MoveTowards(m_Weight, m_TargetWeight, m_FadeSpeed * dt);
				if (m_Weight == m_TargetWeight)
				{
					m_FadeSpeed = 0f;
					if (m_StopWhenFaded && m_Weight <= 0f)
					{
						Stop();
						return;
					}
				}
			}

			float before = m_Time;
			m_Time += dt * m_Speed;
			WrapMode mode = m_WrapMode == WrapMode.Default ? m_Animation.wrapMode : m_WrapMode;
			// the events passed since the last sync (each turn of a looping clip)
			List<AnimationEvent> passed = new List<AnimationEvent>();
			foreach (AnimationEvent evt in m_Clip.m_Events)
			{
				bool loops = mode == WrapMode.Loop || mode == WrapMode.PingPong;
				if (loops ? Mathf.Floor((m_Time - evt.time) / length) > Mathf.Floor((before - evt.time) / length) : before < evt.time && evt.time <= m_Time)
					passed.Add(evt);
			}
			if ((mode == WrapMode.Once || mode == WrapMode.Default) && (m_Time >= length || m_Time < 0f))
			{
				Stop();
			}
			foreach (AnimationEvent evt in passed)
				m_Animation.gameObject.SendMessage(evt.functionName, evt.stringParameter, SendMessageOptions.DontRequireReceiver);
		}

		internal void Stop()
		{
			m_Enabled = false;
			m_Time = 0f;
			m_Weight = 0f;
			m_FadeSpeed = 0f;
			m_StopWhenFaded = false;
		}

		internal void FadeTo(float target, float fadeLength, bool stopWhenFaded)
		{
			Sync();
			m_TargetWeight = target;
			m_StopWhenFaded = stopWhenFaded;
			if (fadeLength <= 0f)
			{
				m_Weight = target;
				m_FadeSpeed = 0f;
				if (stopWhenFaded && target <= 0f) Stop();
			}
			else
			{
				m_FadeSpeed = Math.Abs(target - m_Weight) / fadeLength;
				if (m_FadeSpeed == 0f && stopWhenFaded && target <= 0f) Stop();
			}
		}

		public bool enabled
		{
			get { Sync(); return m_Enabled; }
			set
			{
				Sync();
				m_Enabled = value;
			}
		}

		public float weight
		{
			get { Sync(); return m_Weight; }
			set { Sync(); m_Weight = value; m_FadeSpeed = 0f; }
		}

		public float time
		{
			get { Sync(); return m_Time; }
			set { Sync(); m_Time = value; }
		}

		public float normalizedTime
		{
			get { float len = length; return len > 0f ? time / len : 0f; }
			set { time = value * length; }
		}

		public float speed
		{
			get { return m_Speed; }
			set { Sync(); m_Speed = value; }
		}

		public float length { get { return m_Clip.length; } }

		public int layer
		{
			get { return m_Layer; }
			set { m_Layer = value; }
		}

		public AnimationClip clip { get { return m_Clip; } }

		public string name { get { return m_Name; } }

		public void AddMixingTransform(Transform mix)
		{
			AddMixingTransform(mix, true);
		}

		public void AddMixingTransform(Transform mix, bool recursive)
		{
			if (mix != null && !m_Mixing.Contains(mix)) m_Mixing.Add(mix);
		}

		public void RemoveMixingTransform(Transform mix)
		{
			m_Mixing.Remove(mix);
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> m_States = new List<AnimationState>();

		public AnimationClip clip;
		public WrapMode wrapMode = WrapMode.Default;
		public AnimationCullingType cullingType = AnimationCullingType.BasedOnRenderers;

		// An Instantiate'd copy starts with its source's states: it takes copies of its own on first use.
		List<AnimationState> States
		{
			get
			{
				foreach (AnimationState state in m_States)
				{
					if (!state.BelongsTo(this))
					{
						List<AnimationState> own = new List<AnimationState>();
						foreach (AnimationState s in m_States) own.Add(s.BelongsTo(this) ? s : s.CopyFor(this));
						m_States = own;
						break;
					}
				}
				return m_States;
			}
		}

		public AnimationState this[string name]
		{
			get { return Find(name); }
		}

		AnimationState Find(string name)
		{
			foreach (AnimationState state in States)
			{
				if (state.name == name) return state;
			}
			return null;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) throw new NullReferenceException("AddClip: clip is null");
			RemoveClip(newName);
			States.Add(new AnimationState(this, clip, newName));
		}

		public void RemoveClip(string clipName)
		{
			AnimationState state = Find(clipName);
			if (state != null) States.Remove(state);
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState state = Find(name);
			return state != null ? state.clip : null;
		}

		public int GetClipCount()
		{
			return States.Count;
		}

		public bool Play()
		{
			return Play(PlayMode.StopSameLayer);
		}

		public bool Play(PlayMode mode)
		{
			if (clip == null) return false;
			if (Find(clip.name) == null) AddClip(clip, clip.name);
			return Play(clip.name, mode);
		}

		public bool Play(string animation)
		{
			return Play(animation, PlayMode.StopSameLayer);
		}

		// Stops the others (of the same layer, or all) and plays this one at full weight; a state
		// that is already playing is not rewound.
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState target = Find(animation);
			if (target == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState state in States)
			{
				if (state == target) continue;
				if (mode == PlayMode.StopAll || state.layer == target.layer) state.Stop();
			}
			target.enabled = true;
			target.weight = 1f;
			s_Playing.Add(this);
			return true;
		}

		// animations that played a clip: their states run on every frame, so that the clips' events come in time
		static readonly HashSet<Animation> s_Playing = new HashSet<Animation>();

		internal static void HostAdvance()
		{
			foreach (Animation animation in new List<Animation>(s_Playing))
			{
				if (animation == null) s_Playing.Remove(animation);
				else animation.Sample();
			}
		}

		public void CrossFade(string animation, float fadeLength)
		{
			CrossFade(animation, fadeLength, PlayMode.StopSameLayer);
		}

		// Fades this one in and the others (same layer or all) out over fadeLength seconds.
		public void CrossFade(string animation, float fadeLength, PlayMode mode)
		{
			AnimationState target = Find(animation);
			if (target == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return;
			}
			foreach (AnimationState state in States)
			{
				if (state == target) continue;
				if (mode == PlayMode.StopAll || state.layer == target.layer)
				{
					if (state.enabled) state.FadeTo(0f, fadeLength, true);
				}
			}
			if (!target.enabled)
			{
				target.enabled = true;
				target.weight = 0f;
			}
			target.FadeTo(1f, fadeLength, false);
			s_Playing.Add(this);
		}

		// Fades one state towards targetWeight without touching the others.
		public void Blend(string animation, float targetWeight, float fadeLength)
		{
			AnimationState target = Find(animation);
			if (target == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return;
			}
			if (!target.enabled)
			{
				target.enabled = true;
				target.weight = 0f;
			}
			target.FadeTo(targetWeight, fadeLength, false);
		}

		// Nothing is posed; brings every state up to the current time.
		public void Sample()
		{
			foreach (AnimationState state in States) state.Sync();
		}

		public IEnumerator GetEnumerator()
		{
			return new List<AnimationState>(States).GetEnumerator();
		}
	}
}
