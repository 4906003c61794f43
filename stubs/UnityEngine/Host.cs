// Stand-in for the Unity engine (not Unity's code): Host, the player's side: registers scenes and resources, loads the first scene, runs frames.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		static double s_FixedAccumulator;
		static bool s_InFrame;

		// Unscaled seconds per frame (deterministic).
		public static float FrameTime = 1f / 30f;

		// Set by Application.Quit.
		public static bool QuitRequested;

		// Every Application.OpenURL call, in order.
		public static readonly List<string> OpenedUrls = new List<string>();

		// Every Application.CaptureScreenshot file name, in order (nothing is written).
		public static readonly List<string> CapturedScreenshots = new List<string>();

		// Scene index = registration order.
		public static void RegisterScene(string name, Action build)
		{
			if (name == null || build == null)
				throw new ArgumentNullException(name == null ? "name" : "build");
			int index = Engine.s_SceneNames.IndexOf(name);
			if (index >= 0)
				Engine.s_SceneBuilders[index] = build;
			else
			{
				Engine.s_SceneNames.Add(name);
				Engine.s_SceneBuilders.Add(build);
			}
		}

		// The factory runs once, on the first Resources.Load(path); what it makes is a prefab (template) outside the scene.
		public static void RegisterResource(string path, Func<Object> factory)
		{
			if (path == null || factory == null)
				throw new ArgumentNullException(path == null ? "path" : "factory");
			Resources.s_Factories[path.Replace('\\', '/').Trim('/')] = factory;
		}

		// Unregistered paths starting with the prefix load as a blank placeholder of this type.
		public static void RegisterResourceType(string pathPrefix, Type type)
		{
			if (pathPrefix == null || type == null)
				throw new ArgumentNullException(pathPrefix == null ? "pathPrefix" : "type");
			Resources.s_TypePrefixes.Add(new KeyValuePair<string, Type>(pathPrefix.Replace('\\', '/').TrimStart('/'), type));
		}

		// Loads a scene at once (the first scene; Application.LoadLevel waits for the end of the frame).
		public static void LoadScene(string name)
		{
			if (!Engine.HasScene(name))
				throw new ArgumentException("Scene '" + name + "' is not registered.");
			Engine.LoadSceneNow(name);
		}

		// Runs one frame.
		public static void Frame()
		{
			if (s_InFrame)
				throw new InvalidOperationException("Host.Frame is already running.");
			s_InFrame = true;
			try
			{
				Coroutines.s_FrameIndex++;
				Time.Advance(FrameTime);
				Safe(Input.HostBeginFrame, "Input.HostBeginFrame");
				Engine.RunPendingStarts();

				s_FixedAccumulator += Math.Min(Time.s_DeltaTime, Time.maximumDeltaTime);
				float step = Time.fixedDeltaTime;
				while (s_FixedAccumulator >= step - 1e-9)
				{
					s_FixedAccumulator -= step;
					Time.s_FixedTime += step;
					Time.s_InFixedStep = true;
					try
					{
						Engine.CallAll("FixedUpdate");
						Safe(() => Physics.HostSimulate(step), "Physics.HostSimulate");
						Coroutines.Tick(Coroutines.Phase.FixedUpdate);
					}
					finally
					{
						Time.s_InFixedStep = false;
					}
				}

				Safe(Physics.HostMouseEvents, "Physics.HostMouseEvents");
				Engine.RunPendingStarts();
				Engine.CallAll("Update");
				Safe(Animation.HostAdvance, "Animation.HostAdvance");
				Engine.RunInvokes();
				Coroutines.Tick(Coroutines.Phase.Update);
				Engine.CallAll("LateUpdate");
				RunOnGUI();
				Coroutines.Tick(Coroutines.Phase.EndOfFrame);
				Engine.ProcessDestroys();
				Engine.ProcessPendingLoad();
				Engine.Compact();
				Safe(Input.HostEndFrame, "Input.HostEndFrame");
				Time.frameCount++;
			}
			finally
			{
				s_InFrame = false;
			}
		}

		// One OnGUI pass: front-most (lowest GUI.depth of last frame) first.
		static void RunOnGUI()
		{
			Safe(GUI.HostBeginFrame, "GUI.HostBeginFrame");
			List<MonoBehaviour> list = Engine.RunningWith("OnGUI");
			MonoBehaviour[] ordered = list.ToArray();
			int[] depth = new int[ordered.Length];
			for (int i = 0; i < ordered.Length; i++)
				depth[i] = ordered[i].m_GuiDepth;
			StableSortByDepth(ordered, depth);
			foreach (MonoBehaviour mb in ordered)
			{
				if (!Engine.IsRunning(mb))
					continue;
				GUI.HostBeforeOnGUI();
				Engine.SendLifeMessage(mb, "OnGUI");
				mb.m_GuiDepth = GUI.depth;
			}
			Safe(GUI.HostEndFrame, "GUI.HostEndFrame");
		}

		// A failing device/GUI/physics step is reported like a game callback; the frame goes on.
		static void Safe(Action step, string name)
		{
			try
			{
				step();
			}
			catch (Exception e)
			{
				Engine.ReportException(name, e);
			}
		}

		static void StableSortByDepth(MonoBehaviour[] items, int[] depth)
		{
			for (int i = 1; i < items.Length; i++)
			{
				MonoBehaviour item = items[i];
				int d = depth[i];
				int j = i - 1;
				while (j >= 0 && depth[j] > d)
				{
					items[j + 1] = items[j];
					depth[j + 1] = depth[j];
					j--;
				}
				items[j + 1] = item;
				depth[j + 1] = d;
			}
		}

		// Destroys everything and forgets all registrations, so a test can boot fresh in the same process.
		public static void Reset()
		{
			Engine.ResetAll();
			Resources.ResetAll();
			Time.ResetAll();
			Application.ResetAll();
			QualitySettings.ResetAll();
			s_FixedAccumulator = 0;
			FrameTime = 1f / 30f;
			QuitRequested = false;
			OpenedUrls.Clear();
			CapturedScreenshots.Clear();
			// the device, GUI, physics and math parts reset themselves through their own HostReset()
			foreach (Type t in typeof(Host).Assembly.GetTypes())
			{
				if (t == typeof(Host))
					continue;
				MethodInfo m = t.GetMethod("HostReset", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if (m != null && !m.ContainsGenericParameters)
					m.Invoke(null, null);
			}
		}
	}
}
