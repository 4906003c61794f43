// The woods ("Woods"), the second map the farm's scene entrance leads to, built by the start (see Scenes.cs): the managers
// src/Editor/Control.cs finds, "Story" with the WoodsChapter "Woods", the player, the HUD and in-game menu, the zombies'
// spawn points ("Zombie Spawner"), the "Firefly", the stumps, stones and weeds to gather, and the way back to the farm.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	private static void BuildWoods()
	{
		Camera main = MakeCamera("Camera Main", new Vector3(36, 19, -2), new Vector3(50, 0, 12));
		main.fieldOfView = 31;
		CameraControls controls = main.gameObject.AddComponent<CameraControls>();
		controls.BoundaryAnchor = new Vector3(49, 0, 49);
		controls.LeftBoundary = 60;
		controls.RightBoundary = 60;
		controls.TopBoundary = 60;
		controls.BottomBounday = 60;
		main.gameObject.AddComponent<AudioListener>();
		Camera map = Make("Camera Map", typeof(Camera)).GetComponent<Camera>();
		map.transform.position = new Vector3(49, 120, 49);
		map.transform.rotation = Quaternion.Euler(90, 45, 0);
		map.enabled = false;
		Make("Camera GUI", typeof(Camera)).GetComponent<Camera>().depth = 1;

		MakeManagers(main);
		MakeTerrain();
		MakeDaycycle();

		// the story of the woods: its chapter opens at the start
		GameObject story = Make("Story", typeof(StoryTeller), typeof(FadeToBlack));
		WoodsChapter chapter = Make("Woods", typeof(WoodsChapter)).GetComponent<WoodsChapter>();
		chapter.transform.parent = story.transform;
		chapter.WoodsLootDropperPrefab = Prefab("Prefabs/WoodsLootDropper");
		story.GetComponent<StoryTeller>().CurrentChapter = chapter;

		MakePlayer();
		MakeHud();

		// the way back to the farm: the player comes out in front of it (the farm's entrance has the same number)
		GameObject entrance = Solid("Farm Entrance", new Vector3(50, 0, 8), new Vector3(3, 2, 1), typeof(SceneEntrance), typeof(MouseOverHighlight));
		entrance.tag = "WoodsEntrance";
		entrance.GetComponent<SceneEntrance>().SceneName = "Game";
		entrance.GetComponent<SceneEntrance>().EntranceNr = 1;
		// the player's storage, where the goods that fly to it go (CollectableObject), beside the way back
		GameObject storage = Solid("Player Storage", new Vector3(47, 0, 8), new Vector3(1, 1, 1), typeof(Storage), typeof(InventoryMenu), typeof(MouseOverHighlight));
		storage.tag = "PlayerStorage";
		storage.GetComponent<InventoryMenu>().enabled = false;
		Make("Firefly", typeof(Light));

		// where the woods' zombies stand
		GameObject spawner = Make("Zombie Spawner");
		foreach(Vector3 position in new[] { new Vector3(30, 0, 40), new Vector3(72, 0, 42) })
		{
			GameObject point = Make("Zombie Spawn Point");
			point.transform.parent = spawner.transform;
			point.transform.position = position;
		}

		// what there is to gather: stumps (wood), stones and weeds
		foreach(Vector3 position in new[] { new Vector3(45, 0, 14), new Vector3(56, 0, 15) })
			MakeObstacle<Stump>("Stump", "ObstacleWood", position, 3);
		foreach(Vector3 position in new[] { new Vector3(47, 0, 17), new Vector3(54, 0, 18) })
			MakeObstacle<Stone>("Stone", "ObstacleStone", position, 3);
		foreach(Vector3 position in new[] { new Vector3(52, 0, 13), new Vector3(49, 0, 15) })
			MakeObstacle<Weed>("Weed", "Untagged", position, 1).GetComponent<BlockingObject>().Type = AStar.BlockingType.BlockViaNormalCharacters;
	}

	private static GameObject MakeObstacle<T>(string name, string tag, Vector3 position, int hitpoints) where T : EnvironmentObstacle
	{
		GameObject obstacle = Solid(name, position, new Vector3(1, 1, 1), typeof(T), typeof(BlockingObject), typeof(MouseOverHighlight));
		obstacle.tag = tag;
		obstacle.GetComponent<T>().Hitpoints = hitpoints;
		return obstacle;
	}

	private static void RegisterWoodsPrefabs()
	{
		Host.RegisterResource("Prefabs/WoodsLootDropper", () => Make("WoodsLootDropper", typeof(WoodsLootDropper)));
	}
}
