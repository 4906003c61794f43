// Stand-in for the Unity engine (not Unity's code): GameObject (components, tags, layers, activation, Find, messages) and SendMessageOptions.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// A GameObject starts with its Transform as its first component and registers itself with
	/// Engine. Component lookups skip destroyed components. Child searches, broadcasts and the
	/// static finders walk Engine's subtree or scene list, and by default skip objects that are not
	/// active in the hierarchy.
	/// </summary>
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_IsTemplate;
		internal bool m_DontDestroyOnLoad;
		internal int m_CreationOrder;
		Transform m_Transform;
		string m_Tag = "Untagged";
		int m_Layer;

		public bool isStatic;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			Engine.RegisterGameObject(this);
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components)
				AddComponent(t);
		}

		public Transform transform
		{
			get { return m_Transform; }
		}

		public string tag
		{
			get { return m_Tag; }
			// Any string is accepted here, and null or empty becomes "Untagged". Unity instead
			// rejects a tag that is not defined in the project's tag list.
			set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		public int layer
		{
			get { return m_Layer; }
			set
			{
				if (value < 0 || value > 31)
				{
					Debug.LogError("A game object can only be in one layer. The layer needs to be in the range [0...31]");
					return;
				}
				m_Layer = value;
			}
		}

		// ---- activation ----

		public bool activeSelf
		{
			get { return m_ActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				Transform t = m_Transform;
				while ((object)t != null)
				{
					if (!t.m_GameObject.m_ActiveSelf)
						return false;
					t = t.m_Parent;
				}
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed)
				return;
			m_ActiveSelf = value;
			Engine.RefreshTree(this);
		}

		// ---- Unity 4 shortcut properties ----

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }

		// ---- components ----

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			return Engine.AddComponent(this, componentType);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T GetComponent<T>()
		{
			Component c = GetComponent(typeof(T));
			return (object)c == null ? default(T) : (T)(object)c;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && c is T)
					list.Add((T)(object)c);
			return list.ToArray();
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			foreach (Transform t in Engine.Subtree(m_Transform))
			{
				GameObject go = t.m_GameObject;
				if (!includeInactive && !go.activeInHierarchy)
					continue;
				Component c = go.GetComponent(type);
				if ((object)c != null)
					return c;
			}
			return null;
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			Component c = GetComponentInChildren(typeof(T), includeInactive);
			return (object)c == null ? default(T) : (T)(object)c;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			foreach (Transform t in Engine.Subtree(m_Transform))
			{
				GameObject go = t.m_GameObject;
				if (!includeInactive && !go.activeInHierarchy)
					continue;
				list.AddRange(go.GetComponents<T>());
			}
			return list.ToArray();
		}

		// ---- messages ----

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = Engine.SendMessageTo(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = false;
			foreach (Transform t in Engine.Subtree(m_Transform))
			{
				if (!t.m_GameObject.activeInHierarchy)
					continue;
				received |= Engine.SendMessageTo(t.m_GameObject, methodName, parameter);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		// ---- static find ----

		public static GameObject Find(string name)
		{
			if (name == null)
				return null;
			if (name.IndexOf('/') < 0)
			{
				foreach (GameObject go in Engine.SceneObjects())
					if (go.name == name && go.activeInHierarchy)
						return go;
				return null;
			}
			bool rooted = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy || go.name != parts[parts.Length - 1])
					continue;
				Transform t = go.m_Transform;
				bool ok = true;
				for (int i = parts.Length - 2; i >= 0; i--)
				{
					t = t.m_Parent;
					if ((object)t == null || t.m_GameObject.name != parts[i])
					{
						ok = false;
						break;
					}
				}
				if (ok && rooted && (object)t.m_Parent != null)
					ok = false;
				if (ok)
					return go;
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag that is not defined simply finds nothing here and gives null. Unity throws for
			// a tag that is not defined in the project.
			foreach (GameObject go in Engine.SceneObjects())
				if (go.m_Tag == tag && go.activeInHierarchy)
					return go;
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			if (tag == null)
				throw new ArgumentNullException("tag");
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in Engine.SceneObjects())
				if (go.m_Tag == tag && go.activeInHierarchy)
					list.Add(go);
			return list.ToArray();
		}
	}
}
