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

	// the tree grows an apple at each of its spots (AppleTree looks them up in Awake: the tree is switched on after)
	private static void MakeAppleTree(Vector3 position)
	{
		GameObject tree = Solid("AppleTree", position, new Vector3(1, 3, 1), typeof(BlockingObject), typeof(MouseOverHighlight));
		tree.SetActive(false);
		AppleTree apples = tree.AddComponent<AppleTree>();
		Vector3[] spots = { new Vector3(1, 2.5f, 0), new Vector3(-1, 2.5f, 0), new Vector3(0, 2.5f, 1) };
		apples.AppleSpots = new GameObject[spots.Length];
		for(int i = 0; i < spots.Length; i++)
		{
			apples.AppleSpots[i] = Make("Apple Spot " + (i + 1), typeof(MeshFilter), typeof(MeshRenderer));
			apples.AppleSpots[i].transform.parent = tree.transform;
			apples.AppleSpots[i].transform.localPosition = spots[i];
		}
		tree.SetActive(true);
	}

	// a gate: one swinging gate (with the post it connects to) for each direction
	private static void MakeGate(Vector3 position)
	{
		GameObject gate = Make("Fence Gate", typeof(HandHeldObject));
		gate.transform.position = position;
		// this one stays where it is built (no item type to carry and save it as)
		gate.GetComponent<HandHeldObject>().enabled = false;
		gate.SetActive(false);
		gate.AddComponent<FenceGate>();
		foreach(string direction in new[] { "EW", "NESW", "NS", "SENW" })
		{
			GameObject trigger = Make("Gate " + direction, typeof(BoxCollider));
			trigger.transform.parent = gate.transform;
			trigger.transform.localPosition = Vector3.zero;
			trigger.layer = LayerMask.NameToLayer("Ignore Raycast");
			trigger.GetComponent<BoxCollider>().isTrigger = true;
			trigger.GetComponent<BoxCollider>().size = new Vector3(1.5f, 2, 1.5f);
			Make("Gate", typeof(MeshFilter), typeof(MeshRenderer)).transform.parent = trigger.transform;
			Make("Connection", typeof(MeshFilter), typeof(MeshRenderer)).transform.parent = trigger.transform;
			trigger.AddComponent<FenceGateTrigger>();
		}
		gate.SetActive(true);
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

		MakeAppleTree(new Vector3(38, 0, 40));

		// a fence north to south with a gate in its middle
		for(int z = 43; z <= 51; z++)
		{
			if(z != 47)
				((GameObject)UnityEngine.Object.Instantiate(Prefab("Prefabs/Fence"), new Vector3(40, 0, z), Quaternion.Euler(-90, 0, 0))).GetComponent<Fence>().OnCreate();
		}
		MakeGate(new Vector3(40, 0, 47));

		// the chicken turned to stone: its first child is the stone chicken
		GameObject statue = Solid("Chicken Statue", new Vector3(33, 0, 39), new Vector3(1, 1, 1), typeof(ChickenStatue), typeof(BlockingObject), typeof(MouseOverHighlight));
		Make("Stone Chicken", typeof(MeshFilter), typeof(MeshRenderer)).transform.parent = statue.transform;
	}
}
