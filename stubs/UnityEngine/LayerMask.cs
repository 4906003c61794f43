// Stand-in for the Unity engine (not Unity's code): LayerMask and the project's fixed table of layer names.
namespace UnityEngine
{
	public struct LayerMask
	{
		// Unity's built-in layers plus the user layers the game names.
		static readonly string[] Names = {
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"ShadowPlane", "ZombieAttraction", "", "", "", "", "", "",
			"", "", "", "", "", "", "", "",
			"", "", "", "", "", "", "", ""
		};

		// -1 for a name no layer has.
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
				return -1;
			for (int i = 0; i < Names.Length; i++)
				if (Names[i] == layerName)
					return i;
			return -1;
		}

		public static string LayerToName(int layer)
		{
			if (layer < 0 || layer >= Names.Length)
				return "";
			return Names[layer];
		}
	}
}
