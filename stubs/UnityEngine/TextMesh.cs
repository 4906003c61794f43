// Stand-in for the Unity engine (not Unity's code): TextMesh (3D text) and Font. They keep their settings and draw nothing.
namespace UnityEngine
{
	public sealed class Font : Object
	{
		public Font()
		{
		}

		public Font(string name)
		{
			this.name = name;
		}
	}

	public sealed class TextMesh : Component
	{
		public string text = "";
		public float characterSize = 1f;
	}
}
