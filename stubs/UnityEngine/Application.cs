// Stand-in for the Unity engine (not Unity's code): Application (levels by name or index, paths, Quit, OpenURL) and RuntimePlatform.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXPlayer = 1,
		WindowsPlayer = 2,
		LinuxPlayer = 13
	}

	public static class Application
	{
		internal static string s_LoadedLevelName = "";
		internal static int s_LoadedLevel = -1;

		public static string loadedLevelName
		{
			get { return s_LoadedLevelName; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static RuntimePlatform platform
		{
			get
			{
				if (OperatingSystem.IsWindows())
					return RuntimePlatform.WindowsPlayer;
				if (OperatingSystem.IsMacOS())
					return RuntimePlatform.OSXPlayer;
				return RuntimePlatform.LinuxPlayer;
			}
		}

		// The game's data folder beside the program.
		public static string dataPath
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Data").Replace('\\', '/'); }
		}

		// UNITY_PERSISTENT_DATA_PATH, else <working dir>/PersistentData; made on first use.
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
				Directory.CreateDirectory(path);
				return path.Replace('\\', '/');
			}
		}

		public static bool runInBackground;

		public static int targetFrameRate = -1;

		public static AsyncOperation LoadLevelAsync(string name)
		{
			if (!Engine.HasScene(name))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been registered.");
				return null;
			}
			AsyncOperation op = new AsyncOperation();
			Engine.RequestLoad(name, op);
			return op;
		}

		// Sends OnApplicationQuit and tells the host to stop.
		public static void Quit()
		{
			if (Host.QuitRequested)
				return;
			Host.QuitRequested = true;
			Engine.SendToAll("OnApplicationQuit");
		}

		public static void OpenURL(string url)
		{
			Host.OpenedUrls.Add(url);
		}

		// Nothing is rendered, so nothing is written; the request is recorded for the host.
		public static void CaptureScreenshot(string filename, int superSize)
		{
			Host.CapturedScreenshots.Add(filename);
		}

		internal static void ResetAll()
		{
			s_LoadedLevelName = "";
			s_LoadedLevel = -1;
			runInBackground = false;
			targetFrameRate = -1;
		}
	}
}
