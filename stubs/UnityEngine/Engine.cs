// Stand-in for the Unity engine (not Unity's code): the object registry and life cycle behind GameObject/MonoBehaviour (Awake/OnEnable/Start, messages, Invoke, Destroy, scenes).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		// ---- registry ----

		// Scene objects (not templates) in creation order; destroyed ones are compacted at frame end.
		static readonly List<GameObject> s_Objects = new List<GameObject>();
		// Objects made while a prefab factory runs: not in any scene.
		static readonly List<GameObject> s_Templates = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		internal static readonly List<ScriptableObject> s_ScriptableObjects = new List<ScriptableObject>();
		static int s_CreationCounter;
		static bool s_Dirty;

		// > 0 while a prefab factory runs (objects made then are templates).
		internal static int s_PrefabScope;
		// > 0 while a scene builder runs (Awake/OnEnable wait until the scene is complete).
		internal static int s_Loading;

		internal static void RegisterGameObject(GameObject go)
		{
			go.m_CreationOrder = ++s_CreationCounter;
			if (s_PrefabScope > 0)
			{
				go.m_IsTemplate = true;
				s_Templates.Add(go);
			}
			else
				s_Objects.Add(go);
		}

		internal static IEnumerable<GameObject> SceneObjects()
		{
			for (int i = 0; i < s_Objects.Count; i++)
			{
				GameObject go = s_Objects[i];
				if (!go.m_Destroyed)
					yield return go;
			}
		}

		internal static List<Transform> Subtree(Transform root)
		{
			List<Transform> list = new List<Transform>();
			AddSubtree(root, list);
			return list;
		}

		static void AddSubtree(Transform t, List<Transform> list)
		{
			list.Add(t);
			for (int i = 0; i < t.m_Children.Count; i++)
				AddSubtree(t.m_Children[i], list);
		}

		internal static Object[] FindObjects(Type type, int max)
		{
			List<Object> found = new List<Object>();
			bool wantObjects = type.IsAssignableFrom(typeof(GameObject));
			foreach (GameObject go in SceneObjects())
			{
				if (found.Count >= max)
					break;
				if (!go.activeInHierarchy)
					continue;
				if (wantObjects)
					found.Add(go);
				foreach (Component c in go.m_Components)
					if (!c.m_Destroyed && type.IsInstanceOfType(c) && found.Count < max)
						found.Add(c);
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAssignableFrom(typeof(ScriptableObject)))
			{
				foreach (ScriptableObject so in s_ScriptableObjects)
					if (found.Count < max && !so.m_Destroyed && type.IsInstanceOfType(so))
						found.Add(so);
			}
			Object[] result = typeof(Object).IsAssignableFrom(type) ? (Object[])Array.CreateInstance(type, found.Count) : new Object[found.Count];
			for (int i = 0; i < found.Count; i++)
				result[i] = found[i];
			return result;
		}

		// ---- components and life cycle ----

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == null)
				throw new ArgumentNullException("componentType");
			if (!typeof(Component).IsAssignableFrom(type))
				throw new ArgumentException("AddComponent: " + type.Name + " is not a Component");
			// A destroyed object throws InvalidOperationException here, where Unity throws
			// MissingReferenceException.
			if (go.m_Destroyed)
				throw new InvalidOperationException("AddComponent on a destroyed GameObject");
			if (type == typeof(Transform))
				return go.transform;
			if (type.IsAbstract)
			{
				Debug.LogError("Cannot add component of abstract type " + type.Name);
				return null;
			}
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type needed in new Type[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (needed != null && !needed.IsAbstract && (object)go.GetComponent(needed) == null)
						AddComponent(go, needed);
			}
			Component c = CreateComponentRaw(go, type);
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null)
				Refresh(mb);
			return c;
		}

		// Makes the component and attaches it, without any message.
		internal static Component CreateComponentRaw(GameObject go, Type type)
		{
			Component c;
			try
			{
				c = (Component)Activator.CreateInstance(type, true);
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException ?? e;
			}
			c.m_GameObject = go;
			go.m_Components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null && !go.m_IsTemplate)
				s_Behaviours.Add(mb);
			return c;
		}

		// Brings one behaviour's Awake/OnEnable/OnDisable state in line with its object and enabled flag.
		internal static void Refresh(MonoBehaviour mb)
		{
			GameObject go = mb.m_GameObject;
			if (mb.m_Destroyed || (object)go == null || go.m_Destroyed || go.m_IsTemplate || s_Loading > 0)
				return;
			if (go.activeInHierarchy)
			{
				if (!mb.m_Awoken)
				{
					mb.m_Awoken = true;
					SendLifeMessage(mb, "Awake");
					if (mb.m_Destroyed || go.m_Destroyed)
						return;
				}
				if (mb.m_Enabled && !mb.m_EnableCalled && go.activeInHierarchy)
				{
					mb.m_EnableCalled = true;
					SendLifeMessage(mb, "OnEnable");
					if (!mb.m_Started && !mb.m_StartQueued && !mb.m_Destroyed)
					{
						mb.m_StartQueued = true;
						s_StartQueue.Add(mb);
					}
				}
				else if (!mb.m_Enabled && mb.m_EnableCalled)
				{
					mb.m_EnableCalled = false;
					SendLifeMessage(mb, "OnDisable");
				}
			}
			else
			{
				if (mb.m_EnableCalled)
				{
					mb.m_EnableCalled = false;
					SendLifeMessage(mb, "OnDisable");
				}
				Coroutines.StopAll(mb);
			}
		}

		internal static void RefreshTree(GameObject root)
		{
			if (s_Loading > 0 || root.m_IsTemplate)
				return;
			foreach (Transform t in Subtree(root.transform))
			{
				foreach (Component c in t.m_GameObject.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null)
						Refresh(mb);
				}
			}
		}

		static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();

		internal static void RunPendingStarts()
		{
			int guard = 0;
			while (s_StartQueue.Count > 0 && guard++ < 1000)
			{
				MonoBehaviour[] batch = s_StartQueue.ToArray();
				s_StartQueue.Clear();
				foreach (MonoBehaviour mb in batch)
				{
					mb.m_StartQueued = false;
					if (mb.m_Destroyed || mb.m_Started || !mb.m_Enabled || !mb.m_GameObject.activeInHierarchy)
						continue;
					mb.m_Started = true;
					SendLifeMessage(mb, "Start");
				}
			}
		}

		// Calls the named message (no parameters) on every started, enabled behaviour of an active object.
		internal static void CallAll(string message)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (!IsRunning(mb))
					continue;
				MethodInfo m = Messages.Find(mb.GetType(), message, false);
				if (m != null)
					Invoke(mb, m, null);
			}
		}

		// a behaviour destroyed during this frame gets no more messages (its removal waits for the frame's end)
		internal static bool IsRunning(MonoBehaviour mb)
		{
			return !mb.m_Destroyed && mb.m_Started && mb.m_Enabled && mb.m_GameObject.activeInHierarchy && !s_PendingDestroy.Contains(mb);
		}

		internal static List<MonoBehaviour> RunningWith(string message)
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (MonoBehaviour mb in s_Behaviours)
				if (IsRunning(mb) && Messages.Find(mb.GetType(), message, false) != null)
					list.Add(mb);
			return list;
		}

		internal static void SendLifeMessage(Object target, string message)
		{
			MethodInfo m = Messages.Find(target.GetType(), message, false);
			if (m != null)
				Invoke(target, m, null);
		}

		// Sends OnLevelWasLoaded(level) to the behaviours of active objects.
		internal static void SendLevelWasLoaded(int level)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy)
					continue;
				MethodInfo m = Messages.Find(mb.GetType(), "OnLevelWasLoaded", true);
				if (m != null)
					Invoke(mb, m, m.GetParameters().Length == 1 ? new object[] { level } : null);
			}
		}

		internal static void SendToAll(string message)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (!mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
					SendLifeMessage(mb, message);
		}

		// Calls a method found by reflection; a returned IEnumerator runs as a coroutine; exceptions are reported, not thrown.
		internal static object Invoke(Object target, MethodInfo m, object[] args)
		{
			object result;
			try
			{
				result = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				ReportException(target.GetType().Name + "." + m.Name, e);
				return null;
			}
			IEnumerator routine = result as IEnumerator;
			MonoBehaviour mb = target as MonoBehaviour;
			if (routine != null && (object)mb != null && m.ReturnType == typeof(IEnumerator))
				return Coroutines.Start(mb, routine, m.Name);
			return result;
		}

		static readonly HashSet<string> s_ReportedExceptions = new HashSet<string>();

		internal static void ReportException(string where, Exception e)
		{
			// Output goes straight to stderr whether or not UNITY_LOG is set, and a repeat of the
			// same place, type and message prints only type and message without the stack, unlike
			// Unity, which logs each exception in full through its console.
			string key = where + "|" + e.GetType().FullName + "|" + e.Message;
			if (s_ReportedExceptions.Add(key))
				Console.Error.WriteLine("Exception in " + where + ": " + e);
			else
				Console.Error.WriteLine("Exception in " + where + ": " + e.GetType().FullName + ": " + e.Message);
		}

		// SendMessage to one active object: every MonoBehaviour (enabled or not) with a matching method gets it. Returns whether any did.
		internal static bool SendMessageTo(GameObject go, string methodName, object value)
		{
			bool received = false;
			if (!go.activeInHierarchy)
				return false;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb == null || mb.m_Destroyed)
					continue;
				object result;
				if (TryCallMethod(mb, methodName, value, false, out result))
					received = true;
			}
			return received;
		}

		// Finds methodName (0 or 1 parameter) on target and calls it with value. With rawResult the result is handed back
		// as it is (StartCoroutine(string)); otherwise a returned IEnumerator is started as a coroutine.
		internal static bool TryCallMethod(MonoBehaviour target, string methodName, object value, bool rawResult, out object result)
		{
			result = null;
			MethodInfo m = Messages.FindForValue(target.GetType(), methodName, value);
			if (m == null)
				return false;
			object[] args = null;
			ParameterInfo[] ps = m.GetParameters();
			if (ps.Length == 1)
			{
				Type pt = ps[0].ParameterType;
				if (value == null)
					args = new object[] { pt.IsValueType ? Activator.CreateInstance(pt) : null };
				else if (pt.IsInstanceOfType(value))
					args = new object[] { value };
				else
				{
					try { args = new object[] { Convert.ChangeType(value, pt) }; }
					catch (Exception)
					{
						Debug.LogError("Failed to call function " + methodName + " of class " + target.GetType().Name + ": wrong parameter type");
						return true;
					}
				}
			}
			if (rawResult)
			{
				try { result = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
				catch (Exception e) { ReportException(target.GetType().Name + "." + m.Name, e); }
			}
			else
				result = Invoke(target, m, args);
			return true;
		}

		// ---- Invoke / InvokeRepeating ----

		class InvokeEntry
		{
			public MonoBehaviour Target;
			public string Method;
			public double Time;
			public float Repeat;
			public bool Cancelled;
		}

		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();

		internal static void AddInvoke(MonoBehaviour target, string method, float delay, float repeat)
		{
			s_Invokes.Add(new InvokeEntry { Target = target, Method = method, Time = Time.s_Time + Math.Max(0f, delay), Repeat = repeat });
		}

		internal static void CancelInvokes(MonoBehaviour target, string method)
		{
			foreach (InvokeEntry e in s_Invokes)
				if ((object)e.Target == target && (method == null || e.Method == method))
					e.Cancelled = true;
			s_Invokes.RemoveAll(e => e.Cancelled);
		}

		internal static void RunInvokes()
		{
			double now = Time.s_Time;
			foreach (InvokeEntry e in s_Invokes.ToArray())
			{
				int calls = 0;
				while (!e.Cancelled && e.Time <= now && calls++ < 100)
				{
					if (e.Target.m_Destroyed)
					{
						e.Cancelled = true;
						break;
					}
					if (e.Repeat < 0f)
						e.Cancelled = true;
					else
						e.Time += Math.Max(e.Repeat, 0.001f);
					MethodInfo m = Messages.Find(e.Target.GetType(), e.Method, false);
					if (m == null)
					{
						Debug.LogError("Trying to Invoke method: " + e.Target.GetType().Name + "." + e.Method + " couldn't be called.");
						e.Cancelled = true;
						break;
					}
					Invoke(e.Target, m, null);
				}
			}
			s_Invokes.RemoveAll(e => e.Cancelled);
		}

		// ---- Destroy ----

		static readonly List<Object> s_PendingDestroy = new List<Object>();
		static readonly List<KeyValuePair<double, Object>> s_TimedDestroy = new List<KeyValuePair<double, Object>>();

		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (IsTemplateAsset(obj))
			{
				Debug.LogError("Destroying assets is not permitted to avoid data loss.");
				return;
			}
			if (t <= 0f)
				s_PendingDestroy.Add(obj);
			else
				s_TimedDestroy.Add(new KeyValuePair<double, Object>(Time.s_Time + t, obj));
		}

		static bool IsTemplateAsset(Object obj)
		{
			GameObject go = obj as GameObject;
			Component c = obj as Component;
			if ((object)c != null)
				go = c.m_GameObject;
			return (object)go != null && go.m_IsTemplate && s_PrefabScope == 0;
		}

		internal static void ProcessDestroys()
		{
			double now = Time.s_Time;
			for (int i = 0; i < s_TimedDestroy.Count; i++)
			{
				if (s_TimedDestroy[i].Key <= now)
				{
					s_PendingDestroy.Add(s_TimedDestroy[i].Value);
					s_TimedDestroy.RemoveAt(i--);
				}
			}
			int guard = 0;
			while (s_PendingDestroy.Count > 0 && guard++ < 1000)
			{
				Object[] batch = s_PendingDestroy.ToArray();
				s_PendingDestroy.Clear();
				foreach (Object o in batch)
					DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (!Object.IsAlive(obj))
				return;
			GameObject go = obj as GameObject;
			if ((object)go != null)
			{
				DestroyGameObject(go);
				return;
			}
			if (obj is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
				return;
			}
			Component c = obj as Component;
			if ((object)c != null)
			{
				DestroyComponent(c);
				return;
			}
			if (obj is ScriptableObject)
			{
				SendLifeMessage(obj, "OnDisable");
				SendLifeMessage(obj, "OnDestroy");
			}
			obj.m_Destroyed = true;
		}

		static void DestroyGameObject(GameObject go)
		{
			List<Transform> nodes = Subtree(go.transform);
			if (!go.m_IsTemplate)
			{
				foreach (Transform t in nodes)
					foreach (Component c in t.m_GameObject.m_Components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if ((object)mb != null && mb.m_EnableCalled && !mb.m_Destroyed)
						{
							mb.m_EnableCalled = false;
							SendLifeMessage(mb, "OnDisable");
						}
					}
				foreach (Transform t in nodes)
					foreach (Component c in t.m_GameObject.m_Components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if ((object)mb != null && mb.m_Awoken && !mb.m_Destroyed)
							SendLifeMessage(mb, "OnDestroy");
					}
			}
			Transform root = go.transform;
			if ((object)root.m_Parent != null)
			{
				root.m_Parent.m_Children.Remove(root);
				root.m_Parent = null;
			}
			foreach (Transform t in nodes)
			{
				GameObject g = t.m_GameObject;
				g.m_Destroyed = true;
				foreach (Component c in g.m_Components)
				{
					c.m_Destroyed = true;
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null)
					{
						Coroutines.StopAll(mb);
						CancelInvokes(mb, null);
					}
				}
			}
			s_Dirty = true;
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null && !c.m_GameObject.m_IsTemplate)
			{
				if (mb.m_EnableCalled)
				{
					mb.m_EnableCalled = false;
					SendLifeMessage(mb, "OnDisable");
				}
				if (mb.m_Awoken)
					SendLifeMessage(mb, "OnDestroy");
				Coroutines.StopAll(mb);
				CancelInvokes(mb, null);
			}
			c.m_GameObject.m_Components.Remove(c);
			c.m_Destroyed = true;
			s_Dirty = true;
		}

		internal static void Compact()
		{
			if (!s_Dirty)
				return;
			s_Dirty = false;
			s_Objects.RemoveAll(g => g.m_Destroyed);
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
			s_StartQueue.RemoveAll(b => b.m_Destroyed);
		}

		// ---- scenes ----

		internal static readonly List<string> s_SceneNames = new List<string>();
		internal static readonly List<Action> s_SceneBuilders = new List<Action>();

		class PendingLoad
		{
			public string Name;
			public AsyncOperation Operation;
			public int Stage;
		}

		// loads requested while one is pending wait for it, in order
		static readonly Queue<PendingLoad> s_PendingLoads = new Queue<PendingLoad>();

		internal static bool HasScene(string name)
		{
			return s_SceneNames.IndexOf(name) >= 0;
		}

		internal static void RequestLoad(string name, AsyncOperation op)
		{
			s_PendingLoads.Enqueue(new PendingLoad { Name = name, Operation = op });
		}

		internal static void ProcessPendingLoad()
		{
			if (s_PendingLoads.Count == 0)
				return;
			PendingLoad p = s_PendingLoads.Peek();
			if (p.Operation == null)
			{
				s_PendingLoads.Dequeue();
				LoadSceneNow(p.Name);
				return;
			}
			if (p.Stage == 0)
			{
				p.Operation.m_Progress = 0.9f;
				p.Stage = 1;
				return;
			}
			if (!p.Operation.allowSceneActivation)
				return;
			s_PendingLoads.Dequeue();
			LoadSceneNow(p.Name);
			p.Operation.m_Progress = 1f;
			p.Operation.m_IsDone = true;
		}

		internal static void LoadSceneNow(string name)
		{
			int index = s_SceneNames.IndexOf(name);
			if (index < 0)
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been registered.");
				return;
			}
			foreach (GameObject go in s_Objects.ToArray())
				if (!go.m_Destroyed && (object)go.transform.m_Parent == null && !go.m_DontDestroyOnLoad)
					DestroyNow(go);
			Compact();

			Application.s_LoadedLevelName = name;
			Application.s_LoadedLevel = index;
			Time.s_LevelLoadTime = Time.s_Time;

			s_Loading++;
			try
			{
				s_SceneBuilders[index]();
			}
			catch (Exception e)
			{
				ReportException("scene builder " + name, e);
			}
			finally
			{
				s_Loading--;
			}
			if (s_Loading == 0)
			{
				foreach (GameObject go in s_Objects.ToArray())
					if (!go.m_Destroyed && (object)go.transform.m_Parent == null)
						RefreshTree(go);
			}
			SendLevelWasLoaded(index);
			Compact();
		}

		// ---- reset (tests boot fresh in one process) ----

		internal static void ResetAll()
		{
			foreach (GameObject go in s_Objects.ToArray())
				if (!go.m_Destroyed && (object)go.transform.m_Parent == null)
				{
					try { DestroyNow(go); }
					catch (Exception e) { ReportException("Reset", e); }
				}
			foreach (GameObject go in s_Templates)
			{
				go.m_Destroyed = true;
				foreach (Component c in go.m_Components)
					c.m_Destroyed = true;
			}
			foreach (ScriptableObject so in s_ScriptableObjects)
				so.m_Destroyed = true;
			s_Objects.Clear();
			s_Templates.Clear();
			s_Behaviours.Clear();
			s_ScriptableObjects.Clear();
			s_StartQueue.Clear();
			s_Invokes.Clear();
			s_PendingDestroy.Clear();
			s_TimedDestroy.Clear();
			s_PendingLoads.Clear();
			s_SceneNames.Clear();
			s_SceneBuilders.Clear();
			s_ReportedExceptions.Clear();
			s_PrefabScope = 0;
			s_Loading = 0;
			s_Dirty = false;
			Coroutines.Clear();
		}
	}

	// Finds message methods (Awake, Update, OnTriggerEnter...) on a runtime type and its bases, any access, cached.
	internal static class Messages
	{
		struct Entry
		{
			public MethodInfo NoArg;
			public MethodInfo OneArg;
		}

		static readonly Dictionary<Type, Dictionary<string, Entry>> s_Cache = new Dictionary<Type, Dictionary<string, Entry>>();

		static Entry Lookup(Type type, string name)
		{
			Dictionary<string, Entry> byName;
			if (!s_Cache.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, Entry>();
				s_Cache[type] = byName;
			}
			Entry e;
			if (byName.TryGetValue(name, out e))
				return e;
			for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (m.Name != name || m.IsGenericMethodDefinition || m.IsAbstract)
						continue;
					int n = m.GetParameters().Length;
					if (n == 0 && e.NoArg == null)
						e.NoArg = m;
					else if (n == 1 && e.OneArg == null)
						e.OneArg = m;
				}
				if (e.NoArg != null || e.OneArg != null)
					break;
			}
			byName[name] = e;
			return e;
		}

		// withArg: a one-parameter form is preferred (OnLevelWasLoaded(int), OnTriggerEnter(Collider)); otherwise only the no-parameter form.
		internal static MethodInfo Find(Type type, string name, bool withArg)
		{
			Entry e = Lookup(type, name);
			if (withArg)
				return e.OneArg ?? e.NoArg;
			return e.NoArg;
		}

		internal static MethodInfo FindForValue(Type type, string name, object value)
		{
			Entry e = Lookup(type, name);
			if (value == null)
				return e.NoArg ?? e.OneArg;
			return e.OneArg ?? e.NoArg;
		}
	}
}
