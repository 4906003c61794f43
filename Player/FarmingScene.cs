// The farming part of the farm ("Game" scene): the seed bags lying on the farm, a sprinkler to put down, the obstacles
// (weed, stone, stump and the healing plant), the apple tree, the fence poles and the gate, the chicken statue; and
// the prefabs their code instantiates.
using System;
using UnityEngine;

public static partial class Scenes
{
	static partial void RegisterFarmingPrefabs()
	{
	}

	private static GameObject LyingItem(string name, ItemType type, Vector3 position)
	{
		GameObject item = (GameObject)UnityEngine.Object.Instantiate(Prefab("Items/" + type), position, Quaternion.identity);
		item.name = name;
		return item;
	}

	private static GameObject Obstacle(string name, Type type, Vector3 position, int hitpoints)
	{
		GameObject obstacle = Solid(name, position, new Vector3(1, 1, 1), typeof(LootDropper), type, typeof(BlockingObject), typeof(MouseOverHighlight));
		((EnvironmentObstacle)obstacle.GetComponent(type)).Hitpoints = hitpoints;
		return obstacle;
	}

	static partial void MakeFarming()
	{
		// a bag of each seed lies beside the farm (SeedBag keeps them off the soil patches)
		for(int i = 0; i < Plants.Length; i++)
		{
			ItemType seed = ItemType.Corn + (int)Plants[i];
			GameObject bag = LyingItem(Plants[i] + " Seeds", seed, new Vector3(26 + i, 0, 57));
			bag.GetComponent<Collectable>().Amount = 5;
		}

		// a sprinkler to put down beside the patches
		LyingItem("Sprinkler", ItemType.Sprinkler, new Vector3(22, 0, 47));
		// a bag of fertilizer, and the tools that are not on the tool bar: picked up, they join the player's tools
		LyingItem("Fertilizer", ItemType.Fertilizer, new Vector3(23, 0, 49));
		LyingItem("Scythe", ItemType.Scythe, new Vector3(22, 0, 49));
		LyingItem("Hammer", ItemType.Hammer, new Vector3(22, 0, 51));
		LyingItem("Axe", ItemType.Axe, new Vector3(23, 0, 51));

		// obstacles in view: a stone (hammer), a stump (axe) and the healing plant (scythe) the Herb looks up
		Obstacle("Stone", typeof(Stone), new Vector3(20, 0, 53), 3).tag = "ObstacleStone";
		Obstacle("Stump", typeof(Stump), new Vector3(24, 0, 59), 3).tag = "ObstacleWood";
		Obstacle("HerbPlanted", typeof(Heilpflanze), new Vector3(22, 0, 56), 1);
	}
}
