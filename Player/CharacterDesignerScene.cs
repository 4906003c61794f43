// The character designer scene built by the start (see Scenes.cs).
using UnityEngine;

public static partial class Scenes
{
	private static void BuildCharacterDesigner()
	{
		MakeCamera("Main Camera", new Vector3(0, 1.5f, -6), new Vector3(0, 1, 0));
	}
}
