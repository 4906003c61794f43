// Stand-in for the Unity engine (not Unity's code): Component, Behaviour and MonoBehaviour (Invoke, coroutines).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject
		{
			get { return m_GameObject; }
		}

		public Transform transform
		{
			get { return (object)m_GameObject == null ? null : m_GameObject.transform; }
		}

		public override string name
		{
			get { return (object)m_GameObject == null ? base.name : m_GameObject.name; }
			set
			{
				if ((object)m_GameObject == null)
					base.name = value;
				else
					m_GameObject.name = value;
			}
		}

		public string tag
		{
			get { return m_GameObject.tag; }
			set { m_GameObject.tag = value; }
		}

		// Unity 4 shortcut properties.
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }

		public void BroadcastMessage(string methodName, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, parameter, options); }
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if ((object)mb != null && (object)m_GameObject != null && !m_Destroyed)
					Engine.Refresh(mb);
			}
		}
	}

	/// <summary>
	/// Unlike Unity's MonoBehaviour, coroutines start only from an IEnumerator. There is no by-name
	/// StartCoroutine, no StopCoroutine, and neither CancelInvoke(string) nor IsInvoking, so one
	/// pending Invoke or coroutine cannot be stopped on its own.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		// lifecycle state kept by the engine loop
		internal bool m_Awoken;
		internal bool m_EnableCalled;
		internal bool m_Started;
		internal bool m_StartQueued;
		internal int m_GuiDepth;

		// ---- Invoke ----

		public void Invoke(string methodName, float time)
		{
			Engine.AddInvoke(this, methodName, time, -1f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.AddInvoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke()
		{
			Engine.CancelInvokes(this, null);
		}

		// ---- coroutines ----

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
				throw new NullReferenceException("routine is null");
			return Coroutines.Start(this, routine, null);
		}

		public void StopAllCoroutines()
		{
			Coroutines.StopAll(this);
		}
	}
}
