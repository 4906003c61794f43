// Stand-in for the Unity engine (not Unity's code): GUILayout (the areas the game opens; an area is a group that controls lay out in).
namespace UnityEngine
{
	public static class GUILayout
	{
		public static void BeginArea(Rect screenRect)
		{
			GUI.BeginGroup(screenRect);
		}

		public static void EndArea()
		{
			GUI.EndGroup();
		}
	}
}
