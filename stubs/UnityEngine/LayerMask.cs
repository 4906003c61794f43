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

		int mask;

		public int value
		{
			get { return mask; }
			set { mask = value; }
		}

		public static implicit operator int(LayerMask layerMask)
		{
			return layerMask.mask;
		}

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask m = new LayerMask();
			m.mask = intVal;
			return m;
		}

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

		public static int GetMask(params string[] layerNames)
		{
			int result = 0;
			if (layerNames == null)
				return result;
			foreach (string n in layerNames)
			{
				int layer = NameToLayer(n);
				if (layer >= 0)
					result |= 1 << layer;
			}
			return result;
		}
	}
}
