// The cooking mini-game's scene ("CookingGame"), built by the start (see Scenes.cs).
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	private static void BuildCookingGame()
	{
		MakeCamera("Main Camera", new Vector3(0, 0, -10), Vector3.zero);
	}
}
