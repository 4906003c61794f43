// Stand-in for the Unity engine (not Unity's code): Gizmos. Editor-only drawing: the color is kept, the shapes draw nothing.
namespace UnityEngine
{
	public sealed class Gizmos
	{
		public static Color color = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to)
		{
			// Editor scene view only: nothing to draw in a player.
		}

		public static void DrawCube(Vector3 center, Vector3 size)
		{
			// Editor scene view only: nothing to draw in a player.
		}
	}
}
