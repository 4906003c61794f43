// The kitchen and the restaurant of the farm ("Game"): the oven's pots, the dishes and glasses as the items the
// game carries, the juicers, the restaurant's chairs and tables, customers and minions (see GameScenes.cs).
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	static partial void RegisterKitchenPrefabs()
	{
		// the pots of the dishes (Data/Dishes: the pot after each ingredient), and the empty pot every dish starts with
		HashSet<string> pots = new HashSet<string> { "PotEmpty" };
		foreach(string[] entry in DataLines("Data/Dishes"))
			if(entry[0] != "Progress" && entry.Length > 3)
				pots.UnionWith(entry[3].Split(','));
		foreach(string pot in pots)
		{
			string name = pot;
			Host.RegisterResource("Pots/" + name, () => Make(name, typeof(MeshFilter), typeof(MeshRenderer)));
		}
		// what the Items table calls a plate (a dish on its plate, the dirty plate) or a glass
		foreach(string[] entry in DataLines("Data/Items"))
		{
			ItemType type = (ItemType)Enum.Parse(typeof(ItemType), entry[0]);
			string path = "Kitchen/" + entry[0];
			if(entry[5] == "Plate")
				Host.RegisterResource(path, () => MakePlate(type));
			else if(entry[5] == "Glass")
				Host.RegisterResource(path, () => MakeItemPrefab("Glass", type));
		}
	}

	static partial void MakeKitchen()
	{
		// the dishes get their pots, the dish and glass items their prefabs
		DishManager dishes = GameObject.Find("Dish Manager").GetComponent<DishManager>();
		foreach(string[] entry in DataLines("Data/Dishes"))
		{
			if(entry[0] == "Progress" || entry.Length < 4)
				continue;
			DishData dish = dishes.Database.Dishes.Find(data => data.Name == entry[0]);
			dish.EmptyPotPrefab = Prefab("Pots/PotEmpty");
			string[] pots = entry[3].Split(',');
			for(int i = 0; i < dish.States.Length && i < pots.Length; i++)
				dish.States[i].PotPrefab = Prefab("Pots/" + pots[i]);
		}

		// the juicers in the kitchen: electricity and a fruit make a glass of juice where the glass stands
		MakeJuicer("Apple Juicer", new Vector3(44, 0, 47), ItemType.Apple, ItemType.AppleJuice);
		MakeJuicer("Grape Juicer", new Vector3(44, 0, 45), ItemType.Grape, ItemType.GrapeJuice);
		ItemManager items = GameObject.Find("Item Manager").GetComponent<ItemManager>();
		foreach(string[] entry in DataLines("Data/Items"))
			if(entry[5] == "Plate" || entry[5] == "Glass")
				items.Database.Data.Find(data => data.ItemType == (ItemType)Enum.Parse(typeof(ItemType), entry[0])).Prefab = Prefab("Kitchen/" + entry[0]);
	}

	private static void MakeJuicer(string name, Vector3 position, ItemType fruit, ItemType juice)
	{
		GameObject juicer = Solid(name, position, new Vector3(1, 1, 1), typeof(EggTimer), typeof(Juicer), typeof(MouseOverHighlight), typeof(BlockingObject));
		juicer.tag = "Juicer";
		juicer.GetComponent<EggTimer>().enabled = false;
		Juicer component = juicer.GetComponent<Juicer>();
		component.ResourceTypeNeeded = fruit;
		component.GlasTypeCreated = juice;
		component.Duration = 10;
		GameObject glass = Make("Glass");
		glass.transform.parent = juicer.transform;
		glass.transform.localPosition = new Vector3(0.3f, 1, 0);
	}

	// a dish on its plate, or the dirty plate: it decays when left on a table
	private static GameObject MakePlate(ItemType type)
	{
		GameObject plate = MakeItemPrefab("Plate", type);
		plate.AddComponent<Plate>().DecayColor = new Color(0.4f, 0.5f, 0.2f);
		return plate;
	}
}
