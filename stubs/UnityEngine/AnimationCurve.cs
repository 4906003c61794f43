// Stand-in for the Unity engine (not Unity's code): AnimationCurve and Keyframe, evaluated with Hermite interpolation between keys.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		float m_Time;
		float m_Value;
		float m_InTangent;
		float m_OutTangent;

		public Keyframe(float time, float value)
		{
			m_Time = time;
			m_Value = value;
			m_InTangent = 0f;
			m_OutTangent = 0f;
		}

		public float time { get { return m_Time; } set { m_Time = value; } }
		public float value { get { return m_Value; } set { m_Value = value; } }
		public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
		public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
	}

	/// <summary>
	/// Unlike Unity's AnimationCurve, keys can only be replaced as a whole through the keys
	/// property. There is no AddKey, MoveKey, RemoveKey, length or key indexer, so editing one key
	/// means reading the array, changing it and assigning it back.
	/// </summary>
	[Serializable]
	public sealed class AnimationCurve
	{
		// Keys are kept sorted by time.
		List<Keyframe> m_Keys = new List<Keyframe>();

		public WrapMode preWrapMode = WrapMode.ClampForever;
		public WrapMode postWrapMode = WrapMode.ClampForever;

		public AnimationCurve()
		{
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public Keyframe[] keys
		{
			get { return m_Keys.ToArray(); }
			set
			{
				m_Keys = new List<Keyframe>(value ?? new Keyframe[0]);
				m_Keys.Sort((a, b) => a.time.CompareTo(b.time));
			}
		}

		public float Evaluate(float time)
		{
			int count = m_Keys.Count;
			if (count == 0) return 0f;
			if (count == 1) return m_Keys[0].value;

			float start = m_Keys[0].time;
			float end = m_Keys[count - 1].time;
			float span = end - start;
			if (time < start) time = Wrap(time, start, span, preWrapMode);
			else if (time > end) time = Wrap(time, start, span, postWrapMode);

			if (time <= start) return m_Keys[0].value;
			if (time >= end) return m_Keys[count - 1].value;

			int i = 1;
			while (m_Keys[i].time < time) i++;
			Keyframe k0 = m_Keys[i - 1];
			Keyframe k1 = m_Keys[i];
			float dt = k1.time - k0.time;
			if (dt <= 0f) return k1.value;
			// An infinite tangent means a step.
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;

			float t = (time - k0.time) / dt;
			float t2 = t * t;
			float t3 = t2 * t;
			float h00 = 2f * t3 - 3f * t2 + 1f;
			float h10 = t3 - 2f * t2 + t;
			float h01 = -2f * t3 + 3f * t2;
			float h11 = t3 - t2;
			return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
		}

		static float Wrap(float time, float start, float span, WrapMode mode)
		{
			if (span <= 0f) return start;
			switch (mode)
			{
				case WrapMode.Loop:
					return start + Mathf.Repeat(time - start, span);
				case WrapMode.PingPong:
					return start + Mathf.PingPong(time - start, span);
				default:
					return time;
			}
		}
	}
}
