// Stand-in for the Unity engine (not Unity's code): UnityEngine.Object (null semantics for destroyed objects, Instantiate, Destroy, Find…OfType).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		/// <summary>
		/// IDs here start at 1 and rise by one for each object made. Unity gives objects created at
		/// run time negative IDs, so code should not rely on the sign or the order of an ID.
		/// </summary>
		static int s_NextInstanceID = 1;

		internal int m_InstanceID;
		internal bool m_Destroyed;
		string m_Name = "";

		public Object()
		{
			m_InstanceID = s_NextInstanceID++;
		}

		public virtual string name
		{
			get { return m_Name; }
			set { m_Name = value ?? ""; }
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		// ---- Unity null semantics: a destroyed object compares equal to null ----

		internal static bool IsAlive(Object o)
		{
			return (object)o != null && !o.m_Destroyed;
		}

		static bool CompareObjects(Object a, Object b)
		{
			bool aNull = !IsAlive(a);
			bool bNull = !IsAlive(b);
			if (aNull && bNull)
				return true;
			if (aNull || bNull)
				return false;
			return ReferenceEquals(a, b);
		}

		public static bool operator ==(Object x, Object y)
		{
			return CompareObjects(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !CompareObjects(x, y);
		}

		public static implicit operator bool(Object exists)
		{
			return IsAlive(exists);
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if ((object)o == null && other != null)
				return false;
			return CompareObjects(this, o);
		}

		public override int GetHashCode()
		{
			return m_InstanceID;
		}

		// ---- Instantiate ----

		public static Object Instantiate(Object original)
		{
			CheckOriginal(original);
			return Cloner.Clone(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			CheckOriginal(original);
			return Cloner.Clone(original, true, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			CheckOriginal(original);
			return (T)Cloner.Clone(original, false, Vector3.zero, Quaternion.identity);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			CheckOriginal(original);
			return (T)Cloner.Clone(original, true, position, rotation);
		}

		static void CheckOriginal(Object original)
		{
			if (!IsAlive(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
		}

		// ---- Destroy ----

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (!IsAlive(obj))
				return;
			Engine.ScheduleDestroy(obj, t);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			Component c = target as Component;
			if ((object)c != null)
				go = c.gameObject;
			if (!IsAlive(go))
				return;
			go.transform.root.gameObject.m_DontDestroyOnLoad = true;
		}

		// ---- Find ----

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = Engine.FindObjects(type, 1);
			return all.Length > 0 ? all[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return Engine.FindObjects(type, int.MaxValue);
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return (T[])Engine.FindObjects(typeof(T), int.MaxValue);
		}

		public static Object[] FindSceneObjectsOfType(Type type)
		{
			return Engine.FindObjects(type, int.MaxValue);
		}
	}
}
