// Stand-in for the Unity engine (not Unity's code): Debug logging, written to stderr only when UNITY_LOG=1.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static bool Enabled
		{
			get { return Environment.GetEnvironmentVariable("UNITY_LOG") == "1"; }
		}

		static void Write(string level, object message)
		{
			if (Enabled)
				Console.Error.WriteLine(level + ": " + (message == null ? "Null" : message.ToString()));
		}

		public static void Log(object message)
		{
			Write("Log", message);
		}

		/// <summary>
		/// The context is ignored here; Unity uses it to link the entry to that object.
		/// </summary>
		public static void Log(object message, Object context)
		{
			Write("Log", message);
		}

		public static void LogWarning(object message)
		{
			Write("Warning", message);
		}

		public static void LogError(object message)
		{
			Write("Error", message);
		}

		public static void LogException(Exception exception)
		{
			Write("Exception", exception);
		}
	}
}
