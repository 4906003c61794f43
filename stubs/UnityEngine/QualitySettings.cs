// Stand-in for the Unity engine (not Unity's code): QualitySettings (the current level among the named levels).
using System;

namespace UnityEngine
{
	public static class QualitySettings
	{
		static readonly string[] s_Names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		static int s_Level;

		public static int GetQualityLevel()
		{
			return s_Level;
		}

		public static void SetQualityLevel(int index)
		{
			SetQualityLevel(index, true);
		}

		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			s_Level = Math.Max(0, Math.Min(index, s_Names.Length - 1));
		}

		internal static void ResetAll()
		{
			s_Level = 0;
		}
	}
}
