// Stand-in for the Unity engine (not Unity's code): Light. It keeps its settings and lights nothing.
namespace UnityEngine
{
	public sealed class Light : Behaviour
	{
		public Color color = Color.white;
		public float shadowStrength = 1f;
	}
}
