// The play scenes built by the start (see Scenes.cs).
using UnityEngine;

public static partial class Scenes
{
	private static void RegisterGamePrefabs()
	{
	}

	private static void BuildGame()
	{
		MakeCamera("Camera Main", new Vector3(0, 10, -10), Vector3.zero);
	}

	private static void BuildCookingGame()
	{
		MakeCamera("Main Camera", new Vector3(0, 0, -10), Vector3.zero);
	}

	private static void BuildWoods()
	{
		MakeCamera("Camera Main", new Vector3(0, 10, -10), Vector3.zero);
	}
}
