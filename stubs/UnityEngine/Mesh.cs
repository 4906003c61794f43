// Stand-in for the Unity engine (not Unity's code): Mesh (its bounds; nothing is uploaded or drawn) and MeshFilter.
using System;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		public Bounds bounds;

		public Mesh()
		{
		}
	}

	public sealed class MeshFilter : Component
	{
	}
}
