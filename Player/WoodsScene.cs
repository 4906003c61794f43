// The woods ("Woods"), the second map the farm's scene entrance leads to, built by the start (see Scenes.cs).
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	private static void BuildWoods()
	{
		MakeCamera("Camera Main", new Vector3(0, 10, -10), Vector3.zero);
	}
}
