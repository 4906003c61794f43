// The cooking mini-game's scene ("CookingGame"), built by the start (see Scenes.cs): fruits are shot from the sides
// (CookingGame, one level a dish), a mouse drag cuts them (Controls), their slices fall into the pot below.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	// the layer of fruits and slices: CookingGame keeps them from colliding with each other
	private const int FruitLayer = 11;

	private static void BuildCookingGame()
	{
		// the camera looks at the plane the cuts are made in (z = 0); the managers give the dishes and the item pictures
		Camera main = MakeCamera("Camera Main", new Vector3(0, 0, -10), Vector3.zero);
		main.gameObject.AddComponent<AudioListener>();
		MakeManagers(main);

		GameObject game = Make("CookingGame", typeof(CookingGame), typeof(CookingEffects), typeof(CookingGameEndScreen));
		game.GetComponent<CookingGameEndScreen>().enabled = false;
		CookingGame cooking = game.GetComponent<CookingGame>();
		cooking.CookingFruitBasePrefab = Prefab("Prefabs/CookingFruit");
		foreach(CookingGame.FruitType fruit in Enum.GetValues(typeof(CookingGame.FruitType)))
			typeof(CookingGame).GetField(fruit + "Prefab").SetValue(cooking, Prefab("Prefabs/CookingFruit" + fruit));
		cooking.Levels = CookingGameLevels();
		cooking.CurrentLevel = cooking.Levels[0];
		CookingEffects effects = game.GetComponent<CookingEffects>();
		effects.FlatSplatter = Prefab("Prefabs/CookingSplatterFlat");
		effects.DirectionalSplatter = Prefab("Prefabs/CookingSplatterDirectional");
		effects.CutFx = Prefab("Prefabs/CookingCutFx");
		effects.HitSounds = new[] { (AudioClip)Resources.Load("Audio/CookingHit", typeof(AudioClip)) };
		effects.SplatSounds = new[] { (AudioClip)Resources.Load("Audio/CookingSplat", typeof(AudioClip)) };

		CookingGameGui gui = Make("Gui", typeof(CookingGameGui)).GetComponent<CookingGameGui>();
		gui.ProgressBar = Blank("CookingProgressBar", 400, 80);
		gui.ProgressBarFull = Blank("CookingProgressBarFull", 400, 80);
		gui.CrossImage = Blank("Cross", 40, 40);
		gui.DoneTick = Blank("DoneTick", 32, 27);

		CookingGameControls controls = Make("Controls", typeof(TrailRenderer), typeof(CookingGameControls)).GetComponent<CookingGameControls>();
		controls.WooshSounds = new[] { (AudioClip)Resources.Load("Audio/CookingWoosh", typeof(AudioClip)) };

		Make("Ingame Menu", typeof(InGameMenu));

		// the pot under the middle takes the slices; what falls past it hits the border below
		GameObject pot = Make("PotTrigger", typeof(BoxCollider));
		pot.layer = 2;
		pot.transform.position = new Vector3(0, -5, 0);
		pot.GetComponent<BoxCollider>().isTrigger = true;
		pot.GetComponent<BoxCollider>().size = new Vector3(5, 2, 4);
		GameObject border = Make("Border", typeof(BoxCollider));
		border.tag = "CookingGameBorder";
		border.layer = 2;
		border.transform.position = new Vector3(0, -7, 0);
		border.GetComponent<BoxCollider>().size = new Vector3(40, 1, 10);
	}

	// one level a dish of the dish table: its ingredients that fly in the game in turn, from the left and the right, and
	// one fruit that is not in the recipe; two slices of each ingredient fill the pot (a dish with an ingredient that
	// does not fly cannot be finished: its Skip button gives the one-star time)
	private static List<CookingGameLevel> CookingGameLevels()
	{
		List<CookingGameLevel> levels = new List<CookingGameLevel>();
		foreach(string[] entry in DataLines("Data/Dishes"))
		{
			if(entry[0] == "Progress" || entry[0] == "Dishes" || entry[0] == "Drinks")
				continue;
			CookingGameLevel level = new CookingGameLevel { Dish = (ItemType)Enum.Parse(typeof(ItemType), entry[1]), NumberOfFruitsPerType = 2 };
			List<CookingGame.FruitType> fruits = new List<CookingGame.FruitType>();
			foreach(string ingredient in entry[2].Split(','))
				foreach(CookingGame.FruitType fruit in Enum.GetValues(typeof(CookingGame.FruitType)))
					if((ItemType)Enum.Parse(typeof(ItemType), fruit.ToString(), true) == (ItemType)Enum.Parse(typeof(ItemType), ingredient) && !fruits.Contains(fruit))
						fruits.Add(fruit);
			foreach(CookingGame.FruitType fruit in Enum.GetValues(typeof(CookingGame.FruitType)))
			{
				if(!fruits.Contains(fruit))
				{
					fruits.Add(fruit);
					break;
				}
			}
			for(int i = 0; i < fruits.Count; i++)
				level.Steps.Add(new CookingGameLevelStep { Type = fruits[i], Position = i % 2 == 0 ? CookingGame.ShootPosition.Left : CookingGame.ShootPosition.Right,
					Height = -2, Strength = 9, Angle = 70, WaitAfterwards = 2 });
			levels.Add(level);
		}
		return levels;
	}

	static partial void RegisterCookingGamePrefabs();

	static partial void RegisterCookingGamePrefabs()
	{
		// the flying body of a fruit: it takes the mouse (OnMouseOver cuts it) and holds the fruit's look as its only child
		Host.RegisterResource("Prefabs/CookingFruit", () =>
		{
			GameObject fruit = Make("CookingFruit", typeof(Rigidbody), typeof(SphereCollider), typeof(CookingFruit));
			fruit.layer = FruitLayer;
			fruit.GetComponent<SphereCollider>().radius = 0.5f;
			return fruit;
		});
		// each fruit's look: two hidden halves that fall apart when it is cut
		foreach(CookingGame.FruitType fruitType in Enum.GetValues(typeof(CookingGame.FruitType)))
		{
			CookingGame.FruitType type = fruitType;
			Host.RegisterResource("Prefabs/CookingFruit" + type, () =>
			{
				GameObject look = Make(type.ToString(), typeof(MeshFilter), typeof(MeshRenderer));
				look.layer = FruitLayer;
				foreach(float side in new[] { -0.2f, 0.2f })
				{
					GameObject slice = Make(type + " Slice", typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider), typeof(CookingSlice));
					slice.tag = "CookingGameSlice";
					slice.layer = FruitLayer;
					slice.renderer.enabled = false;
					slice.GetComponent<BoxCollider>().enabled = false;
					slice.GetComponent<BoxCollider>().size = new Vector3(0.4f, 0.8f, 0.8f);
					slice.GetComponent<CookingSlice>().FruitType = type;
					slice.transform.parent = look.transform;
					slice.transform.localPosition = new Vector3(side, 0, 0);
				}
				return look;
			});
		}
		// the splatter on the wall behind, which runs down and fades (its picture is the first child)
		foreach(string name in new[] { "CookingSplatterFlat", "CookingSplatterDirectional" })
		{
			string splatterName = name;
			Host.RegisterResource("Prefabs/" + splatterName, () =>
			{
				GameObject splatter = Make(splatterName, typeof(CookingGameSplatter));
				Make("Splatter", typeof(MeshFilter), typeof(MeshRenderer)).transform.parent = splatter.transform;
				return splatter;
			});
		}
		// the drops of a cut: two particle systems
		Host.RegisterResource("Prefabs/CookingCutFx", () =>
		{
			GameObject drops = Make("CookingCutFx", typeof(ParticleSystem), typeof(ParticleDestroyer));
			Make("Drops", typeof(ParticleSystem)).transform.parent = drops.transform;
			return drops;
		});
	}
}
