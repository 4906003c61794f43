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
			if(entry[0] != "Progress" && entry[0] != "Dishes" && entry[0] != "Drinks" && entry.Length > 3)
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
			if(entry[5] == "Plate" || entry[5] == "Glass" || entry[5] == "Tableware")
				Host.RegisterResource(path, () => MakePlate(type, entry[5] == "Plate"));
		}
	}

	static partial void MakeKitchen()
	{
		// the dishes get their pots, the dish and glass items their prefabs
		DishManager dishes = GameObject.Find("Dish Manager").GetComponent<DishManager>();
		foreach(string[] entry in DataLines("Data/Dishes"))
		{
			if(entry[0] == "Dishes" || entry[0] == "Drinks")
				(entry[0] == "Dishes" ? dishes.ProgressDatabase.Keyframes : dishes.ProgressDatabase.DrinkKeyframes).Add(MakeKeyframe(dishes, entry));
			if(entry[0] == "Progress" || entry[0] == "Dishes" || entry[0] == "Drinks" || entry.Length < 4)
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

		// the restaurant's tables, each with a chair south of it; the seats upgrade adds a chair north of each
		RestaurantQueue restaurant = GameObject.Find("Restaurant").GetComponent<RestaurantQueue>();
		GameObject seats = Make("Seats Upgrade");
		foreach(int x in new[] { 49, 51 })
		{
			Solid("Table", new Vector3(x, 0, 45), new Vector3(1, 0.9f, 1), typeof(BlockingObject));
			restaurant.Chairs.Add(MakeChair(new Vector3(x, 0, 44), 0).GetComponent<Chair>());
			GameObject extra = MakeChair(new Vector3(x, 0, 46), 180);
			extra.transform.parent = seats.transform;
			restaurant.Chairs.Add(extra.GetComponent<Chair>());
		}

		// the tents the minions live in (the fourth stands already)
		for(int i = 1; i <= 3; i++)
			Solid("Tent " + i, new Vector3(56 + i, 0, 33), new Vector3(1, 2, 1), typeof(Tent));
		ItemManager items = GameObject.Find("Item Manager").GetComponent<ItemManager>();
		foreach(string[] entry in DataLines("Data/Items"))
			if(entry[5] == "Plate" || entry[5] == "Glass" || entry[5] == "Tableware")
				items.Database.Data.Find(data => data.ItemType == (ItemType)Enum.Parse(typeof(ItemType), entry[0])).Prefab = Prefab("Kitchen/" + entry[0]);
	}

	// dishes (or drinks) accepted | the dish waited for | type:percentage ...: the percentages follow the dishes (drinks) of the manager
	private static DishProgressKeyframe MakeKeyframe(DishManager dishes, string[] entry)
	{
		bool isDish = entry[0] == "Dishes";
		List<ItemType> types = isDish ? dishes.Database.Dishes.ConvertAll(dish => dish.ItemType) : new List<ItemType>(dishes.Drinks);
		DishProgressKeyframe keyframe = new DishProgressKeyframe { NumberOfDishesCooked = int.Parse(entry[1]), Percentages = new float[types.Count] };
		keyframe.WaitForDish = isDish ? (ItemType)Enum.Parse(typeof(ItemType), entry[2]) : ItemType.None;
		for(int i = isDish ? 3 : 2; i < entry.Length; i++)
		{
			string[] percentage = entry[i].Split(':');
			keyframe.Percentages[types.IndexOf((ItemType)Enum.Parse(typeof(ItemType), percentage[0]))] = float.Parse(percentage[1], System.Globalization.CultureInfo.InvariantCulture);
		}
		return keyframe;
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

	private static GameObject MakeChair(Vector3 position, float angle)
	{
		GameObject chair = Solid("Chair", position, new Vector3(0.8f, 0.5f, 0.8f), typeof(MouseOverHighlight), typeof(Chair));
		chair.transform.rotation = Quaternion.Euler(0, angle, 0);
		return chair;
	}

	// a dish on its plate (it decays when left on a table), a glass of juice, a used or clean plate or glass
	private static GameObject MakePlate(ItemType type, bool isDecaying)
	{
		GameObject plate = MakeItemPrefab("Plate", type);
		Plate component = plate.AddComponent<Plate>();
		component.IsDecaying = isDecaying;
		component.DecayColor = new Color(0.4f, 0.5f, 0.2f);
		return plate;
	}
}
