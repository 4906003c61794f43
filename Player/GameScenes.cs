// The play scenes built by the start (see Scenes.cs): the farm ("Game") with the managers src/Editor/Control.cs looks up,
// the story chapters, the player, the HUD and the in-game menu, and the prefabs the game instantiates there.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
	// where the player starts on the farm
	public static readonly Vector3 FarmStart = new Vector3(30, 0, 50);

	// the savegame ids of the weeds on the farm that the prologue removes (StoryChapter010Preface)
	private static readonly int[] FarmWeedIds = { -73, -56, -80, -77, -52, -54, -81, -53, -98 };

	/// <summary>
	/// The order of this list sets the order of the seed bags in MakeFarming, but the seed item of
	/// a plant is ItemType.Corn plus the PlantType's own value, not its index here;
	/// MakeItemPrefab's Seed case subtracts ItemType.Corn again, so the seed items must follow Corn
	/// in the same order as the plant types.
	/// </summary>
	private static readonly PlantType[] Plants = { PlantType.Corn, PlantType.Tomato, PlantType.Wheat, PlantType.Carrot, PlantType.SugarBeet,
		PlantType.Potato, PlantType.Grape, PlantType.Pumpkin, PlantType.Gras, PlantType.Salad };

	/// <summary>
	/// Each registration gives a path and a function that builds the object, not the object itself;
	/// the paths are the ones Prefab later asks for, e.g. "Prefabs/Cow" for the character manager's
	/// cow and "Plants/Corn" for the plant manager.
	/// </summary>
	private static void RegisterGamePrefabs()
	{
		Host.RegisterResource("Prefabs/TaskMarker", MakeTaskMarker);
		Host.RegisterResource("Prefabs/Soil", MakeSoil);
		Host.RegisterResource("Prefabs/Fence", MakeFence);
		Host.RegisterResource("Prefabs/Cow", MakeCow);
		// The chicken is the bare animal; only the cow gets extra parts, its milk textures.
		Host.RegisterResource("Prefabs/Chicken", () => MakeAnimal("Chicken", typeof(Chicken)));
		// The fight's background and punch bars are textures made by Blank at these pixel sizes.
		Host.RegisterResource("Prefabs/Fight", () =>
		{
			Fight fight = Make("Fight", typeof(Fight)).GetComponent<Fight>();
			fight.BackgroundTexture = Blank("FightBackground", 256, 64);
			fight.PunchBarTexture = Blank("PunchBar", 200, 16);
			fight.PunchBarAttackTexture = Blank("PunchBarAttack", 200, 16);
			return fight.gameObject;
		});
		// Each of these nine names is loaded again under "Prefabs/<name>" by the prefab and
		// effects managers, the quest control or the wind, so a new effect needs both a name here
		// and the field that loads it.
		foreach(string effect in new[] { "FightParticles", "StunnedStarsParticles", "SmileFx", "PoofFx", "DecayFx", "StoneFx", "PumpkinSplashFx", "TaskDoneFx", "WindTrail" })
		{
			// A copy made inside the loop body, so each registered lambda captures the name of its
			// own iteration.
			string name = effect;
			// the fight's cloud is hidden by its renderer when a fight is stopped (Fight.ForceStop)
			Host.RegisterResource("Prefabs/" + name, () => name == "FightParticles" ? Make(name, typeof(ParticleSystem), typeof(MeshRenderer), typeof(ParticleDestroyer)) : Make(name, typeof(ParticleSystem), typeof(ParticleDestroyer)));
		}
		foreach(PlantType plant in Plants)
		{
			// Copied for the same reason as the effect names: each plant's lambda keeps its own
			// type.
			PlantType type = plant;
			Host.RegisterResource("Plants/" + type, () => MakePlant(type));
		}
		// Each part of the game registers its prefabs through a partial method; a partial method
		// that has no body anywhere is removed together with its call.
		RegisterFarmingPrefabs();
		RegisterStoragePrefabs();
		RegisterAnimalPrefabs();
		RegisterKitchenPrefabs();
		RegisterTradingPrefabs();
		RegisterStoryPrefabs();
		RegisterZombiePrefabs();
		// item type | name key | minimum value | maximum value | value step | prefab | flags
		foreach(string[] entry in DataLines("Data/Items"))
		{
			// Enum.Parse throws for a name that is not an ItemType, so every row's first column
			// must name one exactly.
			ItemType type = (ItemType)Enum.Parse(typeof(ItemType), entry[0]);
			// The prefab column: "-" means the item has nothing to show in the world, and
			// MakeManagers then gives it a null prefab.
			string kind = entry[5];
			// "Collectable" and "Cart" have builders of their own; every other kind goes to
			// MakeItemPrefab, whose switch picks the kind's components, and a kind it does not
			// list gets only the common parts.
			if(kind != "-")
				Host.RegisterResource("Items/" + type, () => kind == "Collectable" ? MakeCollectable(type) : kind == "Cart" ? MakeCart(type) : MakeItemPrefab(kind, type));
		}
	}

	/// <summary>
	/// Resources.Load gives null for a path with nothing behind it, and the cast lets null through,
	/// so a wrong path shows up later as a null field.
	/// </summary>
	private static GameObject Prefab(string path)
	{
		return (GameObject)Resources.Load(path);
	}

	/// <summary>
	/// The order of these steps matters: MakeManagers makes the "Character Manager" that MakePlayer
	/// looks up by name, and MakeFarm makes the "Feeding Trough Preface" that MakeAnimals finds
	/// with GameObject.Find.
	/// </summary>
	private static void BuildGame()
	{
		// cameras: the main camera looks down on the farm at 45 degrees, as the prologue places it
		Camera main = MakeCamera("Camera Main", new Vector3(15.88509f, 18.86003f, 33.35522f), new Vector3(29.2f, 0, 46.7f));
		main.fieldOfView = 31;
		CameraControls controls = main.gameObject.AddComponent<CameraControls>();
		// The anchor is the centre of the ground's collider in x and z (MakeTerrain: 49, 49).
		controls.BoundaryAnchor = new Vector3(49, 0, 49);
		controls.LeftBoundary = 60;
		controls.RightBoundary = 60;
		controls.TopBoundary = 60;
		controls.BottomBounday = 60;
		// The vignette is there but switched off until something enables it.
		main.gameObject.AddComponent<Vignetting>().enabled = false;
		main.gameObject.AddComponent<AudioListener>();

		// The map camera hangs 120 above that same centre, looking straight down and turned 45
		// degrees about the vertical, and starts disabled.
		Camera map = Make("Camera Map", typeof(Camera)).GetComponent<Camera>();
		map.transform.position = new Vector3(49, 120, 49);
		map.transform.rotation = Quaternion.Euler(90, 45, 0);
		map.fieldOfView = 60;
		map.enabled = false;
		// A camera of higher depth renders after those of lower depth, so this one is drawn over
		// the others.
		Make("Camera GUI", typeof(Camera)).GetComponent<Camera>().depth = 1;
		// The dialog camera starts off; DialogControl gets both it and the main camera, and the
		// fade plane is its child so it moves with it.
		Camera dialog = Make("Camera Dialog", typeof(Camera), typeof(DialogControl)).GetComponent<Camera>();
		dialog.enabled = false;
		dialog.GetComponent<DialogControl>().DialogCamera = dialog;
		dialog.GetComponent<DialogControl>().MainCamera = main;
		Make("FadeOutPlane", typeof(MeshFilter), typeof(MeshRenderer)).transform.parent = dialog.transform;
		// The free-flying camera with its normal and fast speeds and its mouse sensitivity.
		CameraFlyThrough flyThrough = Make("Camera Fly Through", typeof(Camera), typeof(CameraFlyThrough)).GetComponent<CameraFlyThrough>();
		flyThrough.Speed = 10;
		flyThrough.FastSpeed = 30;
		flyThrough.MouseSensitivity = 100;

		// The terrain must exist before MakeFarm and the others place things on it, and MakeStory
		// is called before MakePlayer, though nothing here shows the two depending on each other.
		MakeManagers(main);
		MakeTerrain();
		MakeStory();
		MakePlayer();
		MakeHud();
		MakeDaycycle();
		MakeFarm();
		MakeBuildings();
		MakeDecoration();
		// what the jobs of each part of the game click, each part in a file of its own
		MakeFarming();
		MakeStorages();
		// Comes after MakeFarm: GameObject.Find returns null when no object has that name, and
		// AddComponent on it would then throw.
		MakeAnimals();
		MakeKitchen();
		MakeTrading();
		MakeStoryPlaces();
		MakeZombies();
	}

	/// <summary>
	/// Declarations of the partial methods; only those with a body in some part of the class are
	/// compiled with their calls.
	/// </summary>
	static partial void MakeFarming();
	static partial void MakeStorages();
	static partial void MakeAnimals();
	static partial void MakeKitchen();
	static partial void MakeTrading();
	static partial void MakeStoryPlaces();
	static partial void MakeZombies();
	static partial void RegisterFarmingPrefabs();
	static partial void RegisterStoragePrefabs();
	static partial void RegisterAnimalPrefabs();
	static partial void RegisterKitchenPrefabs();
	static partial void RegisterTradingPrefabs();
	static partial void RegisterStoryPrefabs();
	static partial void RegisterZombiePrefabs();
	static partial void MakeZombieItem(string kind, GameObject item);

	/// <summary>
	/// Shared by the farm and the cooking game: it makes every manager the scene's code looks up,
	/// and fills their databases from the Data tables.
	/// </summary>
	private static void MakeManagers(Camera main)
	{
		GameObject characterManager = MakeCharacterManager();
		// Both paths are registered in RegisterGamePrefabs.
		characterManager.GetComponent<CharacterManager>().CowPrefab = Prefab("Prefabs/Cow");
		characterManager.GetComponent<CharacterManager>().ChickenPrefab = Prefab("Prefabs/Chicken");

		ItemManager items = Make("Item Manager", typeof(ItemManager)).GetComponent<ItemManager>();
		// The item database is read from the same table as the item prefabs in
		// RegisterGamePrefabs, so each row gives one entry and, unless its prefab column is "-",
		// one prefab.
		items.Database = ScriptableObject.CreateInstance<ItemDatabase>();
		items.Database.Data = new List<InventoryData>();
		// item type | name key | minimum value | maximum value | value step | prefab | flags
		foreach(string[] entry in DataLines("Data/Items"))
		{
			InventoryData data = new InventoryData();
			data.ItemType = (ItemType)Enum.Parse(typeof(ItemType), entry[0]);
			data.Name = entry[1];
			// Each item's icon is a texture named after its item type.
			data.Texture = Blank(entry[0], 64, 64);
			// With the invariant culture a value such as "0.5" is read with a dot as its decimal
			// point on any system; a culture that uses the comma would read it otherwise.
			data.MinValue = float.Parse(entry[2], System.Globalization.CultureInfo.InvariantCulture);
			data.MaxValue = float.Parse(entry[3], System.Globalization.CultureInfo.InvariantCulture);
			data.ValueStep = float.Parse(entry[4], System.Globalization.CultureInfo.InvariantCulture);
			data.Prefab = entry[5] == "-" ? null : Prefab("Items/" + data.ItemType);
			// The flags are letters anywhere in the seventh column: "TH" makes an item both
			// throwable and hidden; every row needs that column, or entry[6] throws.
			data.IsThrowable = entry[6].Contains("T");
			data.HideInPlayerInventory = entry[6].Contains("H");
			items.Database.Data.Add(data);
		}
		items.SlotTexture = Blank("Slot", 64, 64);
		items.SlotHoverTexture = Blank("SlotHover", 64, 64);
		items.SlotPlusTexture = Blank("SlotPlus", 24, 24);
		items.SlotMinusTexture = Blank("SlotMinus", 24, 24);
		items.SlotCheckTexture = Blank("SlotCheck", 24, 24);
		items.SlotWhiteTexture = Blank("SlotWhite", 64, 64);

		// Each plant fills a field named after it: PlantType.Corn sets "CornPrefab" from
		// "Plants/Corn"; GetField returns null for a missing field and SetValue then throws.
		PlantManager plants = Make("Plant Manager", typeof(PlantManager)).GetComponent<PlantManager>();
		foreach(PlantType plant in Plants)
			typeof(PlantManager).GetField(plant + "Prefab").SetValue(plants, Prefab("Plants/" + plant));

		// The prefabs the fights and the fence building use.
		PrefabManager prefabs = Make("Prefab Manager", typeof(PrefabManager)).GetComponent<PrefabManager>();
		prefabs.Fight = Prefab("Prefabs/Fight");
		prefabs.FightParticles = Prefab("Prefabs/FightParticles");
		prefabs.StunnedStarsParticles = Prefab("Prefabs/StunnedStarsParticles");
		prefabs.Fence = Prefab("Prefabs/Fence");

		EffectsManager effects = Make("Effects Manager", typeof(EffectsManager)).GetComponent<EffectsManager>();
		effects.SmileFx = Prefab("Prefabs/SmileFx");
		effects.PoofFx = Prefab("Prefabs/PoofFx");
		effects.DecayFx = Prefab("Prefabs/DecayFx");
		effects.StoneFx = Prefab("Prefabs/StoneFx");
		effects.PumpkinSplashFx = Prefab("Prefabs/PumpkinSplashFx");

		// Every public AudioClip field of the audio manager is loaded from "Audio/" plus the
		// field's own name; a field with no clip of that name stays null.
		AudioManager audio = Make("Audio Manager", typeof(AudioManager)).GetComponent<AudioManager>();
		foreach(FieldInfo field in typeof(AudioManager).GetFields())
			if(field.FieldType == typeof(AudioClip))
				field.SetValue(audio, Resources.Load("Audio/" + field.Name, typeof(AudioClip)));
		// The same character shader the character visuals' "Body" and "Head" materials use.
		Make("Shader Manager", typeof(ShaderManager)).GetComponent<ShaderManager>().Shaders = new[] { Shader.Find("FFYL/Character 1 Layer") };
		Make("Music Manager", typeof(AudioSource), typeof(MusicManager));
		Make("Serialize Manager", typeof(SavegameManager));

		// The dish table holds three kinds of rows: "Dishes" and "Drinks" rows are skipped,
		// "Progress" rows fill a progress list, all others are dishes.
		DishManager dishes = Make("Dish Manager", typeof(DishManager)).GetComponent<DishManager>();
		dishes.Database = ScriptableObject.CreateInstance<DishDatabase>();
		dishes.ProgressDatabase = ScriptableObject.CreateInstance<DishProgressDatabase>();
		// dish name key | item type | ingredients; progress: list | dishes cooked:number ...
		foreach(string[] entry in DataLines("Data/Dishes"))
		{
			if(entry[0] == "Dishes" || entry[0] == "Drinks")
				continue;
			if(entry[0] == "Progress")
			{
				// The second column names a public field of DishProgressDatabase that holds a
				// List<ProgressFloatKeyframe>; the list is taken as it is, so it must already
				// exist.
				List<ProgressFloatKeyframe> keyframes = (List<ProgressFloatKeyframe>)typeof(DishProgressDatabase).GetField(entry[1]).GetValue(dishes.ProgressDatabase);
				for(int i = 2; i < entry.Length; i++)
				{
					// Each further cell is "count:number": "5:1.5" adds a keyframe with
					// NumberOfDishesCooked 5 and Number 1.5, in the order of the cells.
					string[] keyframe = entry[i].Split(':');
					keyframes.Add(new ProgressFloatKeyframe { NumberOfDishesCooked = int.Parse(keyframe[0]), Number = float.Parse(keyframe[1], System.Globalization.CultureInfo.InvariantCulture) });
				}
				continue;
			}
			// A dish row is name key, item type and its comma-separated ingredients.
			DishData dish = new DishData { Name = entry[0], ItemType = (ItemType)Enum.Parse(typeof(ItemType), entry[1]) };
			string[] ingredients = entry[2].Split(',');
			dish.States = new DishState[ingredients.Length];
			// One state per ingredient in the order given, repeats kept: an ingredients cell of
			// three names gives three states.
			for(int i = 0; i < ingredients.Length; i++)
				dish.States[i] = new DishState { Ingredient = (ItemType)Enum.Parse(typeof(ItemType), ingredients[i]) };
			// The same star times are given to every dish; none come from the table.
			dish.TimeNeededFor2Stars = 60;
			dish.TimeNeededFor3Stars = 30;
			dish.CookingTime1Stars = 60;
			dish.CookingTime2Stars = 45;
			dish.CookingTime3Stars = 30;
			dishes.Database.Dishes.Add(dish);
		}

		// The upgrade database starts with no entries.
		Make("Upgrade Database", typeof(UpgradeDatabase)).GetComponent<UpgradeDatabase>().Data = new List<UpgradeData>();

		// The quest sheet, its two strike textures and the effect of a done task.
		QuestControl quests = Make("Quest Control", typeof(QuestControl)).GetComponent<QuestControl>();
		quests.Background = Blank("QuestSheet", 320, 400);
		quests.Strikes = new[] { Blank("Strike1", 200, 20), Blank("Strike2", 200, 20) };
		quests.TaskDoneFx = Prefab("Prefabs/TaskDoneFx");

		MakeSpeechPopup(main);

		// The restaurant's queue of customers.
		Make("Restaurant", typeof(RestaurantQueue));
	}

	// The ground: a box whose top face is the farm's walkable height (TerrainPositionReserver: 20 above the terrain)
	private static void MakeTerrain()
	{
		// The ground is one box collider carrying the terrain's components.
		GameObject terrain = Make("Terrain", typeof(FarmTerrain), typeof(BoxCollider), typeof(TerrainGotoListener), typeof(TerrainPositionReserver));
		terrain.transform.position = new Vector3(0, -20, 0);
		BoxCollider ground = terrain.GetComponent<BoxCollider>();
		// The object stands at y -20 and the box's centre is 10 above it with a height of 20, so
		// the box fills y -20 to 0 and its top face is the ground at y 0; across, it spans -0.5 to
		// 98.5 in x and z.
		ground.center = new Vector3(49, 10, 49);
		ground.size = new Vector3(99, 20, 99);
		FarmTerrain farm = terrain.GetComponent<FarmTerrain>();
		// The soil patches dug into the ground come from the "Prefabs/Soil" factory.
		farm.SoilPrefab = Prefab("Prefabs/Soil");
		// the path from the farm to the restaurant and the church
		farm.PathAreas = new[] { new Rect(38, 38, 20, 2) };
	}

	// "Story" with every chapter on a child of its own; each public DialogObject field gets its dialog, each sound its clip
	private static void MakeStory()
	{
		// The chapters are made in the order of this list, each as a child of "Story".
		GameObject story = Make("Story", typeof(StoryTeller), typeof(FadeToBlack));
		foreach(Type chapter in new[] { typeof(StoryChapter000Setup), typeof(StoryChapter010Preface), typeof(StoryChapter015IntroSetup),
			typeof(StoryChapter020Intro), typeof(StoryChapter030Aftermath), typeof(StoryChapter040BakedCorn), typeof(StoryChapter110Hotpot),
			typeof(StoryChapter120Finale), typeof(StoryChapter130Aftershow), typeof(EndlessChapter) })
		{
			GameObject child = Make(chapter.Name, chapter);
			child.transform.parent = story.transform;
			BaseChapter component = (BaseChapter)child.GetComponent(chapter);
			// The child is renamed by the chapter itself, and the chapter starts disabled.
			child.name = component.GetName();
			component.enabled = false;
			// Fields are matched by type: a DialogObject field gets Dialog of its name, a
			// DialogObject[] field named "Foo" gets Dialog("Foo0"), ("Foo1") and ("Foo2"), an
			// AudioClip field the clip "Audio/<name>".
			foreach(FieldInfo field in chapter.GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if(field.FieldType == typeof(DialogObject))
					field.SetValue(component, Dialog(field.Name));
				else if(field.FieldType == typeof(DialogObject[]))
					field.SetValue(component, new[] { Dialog(field.Name + "0"), Dialog(field.Name + "1"), Dialog(field.Name + "2") });
				else if(field.FieldType == typeof(AudioClip))
					field.SetValue(component, Resources.Load("Audio/" + field.Name, typeof(AudioClip)));
			}
		}
		// the intro lets a chicken run over the farm
		story.GetComponentInChildren<StoryChapter020Intro>().Chicken = Prefab("Prefabs/Chicken");
	}

	// The player, made as CharacterManager makes it; the character designer's look is put on it by PlayerSkinPreserver
	private static void MakePlayer()
	{
		// With no PlayerSkinPreserver in the scene the player is male.
		PlayerSkinPreserver preserver = (PlayerSkinPreserver)UnityEngine.Object.FindObjectOfType(typeof(PlayerSkinPreserver));
		BaseCharacter.GenderType gender = preserver != null ? preserver.Gender : BaseCharacter.GenderType.Male;
		// The character manager is found by the name MakeCharacterManager gives it, so
		// MakeManagers must have run.
		GameObject player = GameObject.Find("Character Manager").GetComponent<CharacterManager>().CreateCharacter(CharacterManager.CharacterType.Player, gender);
		player.transform.position = FarmStart;
		// The player can be fought and fights on the friends' team.
		player.GetComponent<BaseCharacter>().IsFightable = true;
		player.GetComponent<BaseCharacter>().FightTeam = FightTeamType.Friend;
	}

	private static void MakeHud()
	{
		// The HUD's backgrounds, sundial and hour hand at fixed pixel sizes.
		PlayerToolsGUI hud = Make("Player Tools GUI", typeof(PlayerToolsGUI)).GetComponent<PlayerToolsGUI>();
		hud.BackgroundCenter = Blank("HudCenter", 420, 180);
		hud.BackgroundLeft = Blank("HudLeft", 240, 110);
		hud.BackgroundRight = Blank("HudRight", 240, 110);
		hud.BackgroundSundial = Blank("Sundial", 150, 150);
		hud.Hourhand = Blank("Hourhand", 80, 80);
		// Four buttons times three states set twelve fields: the empty state gives "ButtonPause",
		// the others "ButtonPauseHover" and "ButtonPauseActive"; a missing field makes SetValue
		// throw.
		foreach(string button in new[] { "Pause", "Play", "Forward", "Options" })
			foreach(string state in new[] { "", "Hover", "Active" })
				typeof(PlayerToolsGUI).GetField("Button" + button + state).SetValue(hud, Blank(button + state, 56, 56));
		// Slots 1 to 4 each set a "Slot<n>" and a "Slot<n>Active" field, eight in all.
		for(int slot = 1; slot <= 4; slot++)
		{
			typeof(PlayerToolsGUI).GetField("Slot" + slot).SetValue(hud, Blank("Slot" + slot, 72, 72));
			typeof(PlayerToolsGUI).GetField("Slot" + slot + "Active").SetValue(hud, Blank("Slot" + slot + "Active", 72, 72));
		}
		// The in-game menu, made the same way in the cooking game.
		Make("Ingame Menu", typeof(InGameMenu));
	}

	// the day cycle with the sun's light, and the lanterns that burn at night
	private static void MakeDaycycle()
	{
		Daycycle daycycle = Make("Daycycle", typeof(Daycycle)).GetComponent<Daycycle>();
		// The four shares of the day add up to 1 (0.25 + 0.25 + 0.15 + 0.35).
		daycycle.MinutesPerCycle = 10;
		daycycle.PercentageMorning = 0.25f;
		daycycle.PercentageAfternoon = 0.25f;
		daycycle.PercentageEvening = 0.15f;
		daycycle.PercentageNight = 0.35f;

		GameObject sun = Make("Sun", typeof(Light), typeof(DaylightColor), typeof(DaylightRotator), typeof(DaylightShadowStrength));
		sun.transform.parent = daycycle.transform;
		sun.transform.rotation = Quaternion.Euler(50, 0, 0);
		DaylightColor color = sun.GetComponent<DaylightColor>();
		// Four timings and four colours in the same order: warm at 0, white at 0.3, orange at 0.6,
		// dark blue from 0.7.
		color.Timings = new[] { 0f, 0.3f, 0.6f, 0.7f };
		color.Colors = new[] { new Color(1f, 0.8f, 0.6f), Color.white, new Color(1f, 0.6f, 0.4f), new Color(0.2f, 0.25f, 0.5f) };
		DaylightRotator rotator = sun.GetComponent<DaylightRotator>();
		// Both curves end with the value they start with (angle 20, shadow 0.4), so one cycle runs
		// into the next without a jump; shadows are 0 from 0.65 to 0.95.
		rotator.Angle = new AnimationCurve(new Keyframe(0, 20), new Keyframe(0.3f, 60), new Keyframe(0.6f, 20), new Keyframe(0.8f, -10), new Keyframe(1, 20));
		sun.GetComponent<DaylightShadowStrength>().ShadowStrength = new AnimationCurve(new Keyframe(0, 0.4f), new Keyframe(0.3f, 0.8f), new Keyframe(0.65f, 0f), new Keyframe(0.95f, 0f), new Keyframe(1, 0.4f));

		// The two materials are made once and shared by both lanterns; the glass starts with the
		// day one.
		Material day = new Material(Shader.Find("Diffuse")) { name = "LanternDay" };
		Material night = new Material(Shader.Find("Self-Illumin/Diffuse")) { name = "LanternNight" };
		foreach(Vector3 position in new[] { new Vector3(37, 0, 40), new Vector3(52, 0, 40) })
		{
			Lantern lantern = Make("Lantern", typeof(Lantern)).GetComponent<Lantern>();
			lantern.transform.position = position;
			GameObject glass = Make("Lantern Glass", typeof(MeshFilter), typeof(MeshRenderer));
			glass.transform.parent = lantern.transform;
			glass.renderer.material = day;
			Light light = Make("Lantern Light", typeof(Light)).GetComponent<Light>();
			light.transform.parent = lantern.transform;
			// The lantern's light starts off.
			light.enabled = false;
			lantern.DayTexture = day;
			lantern.NightTexture = night;
			lantern.Light = light;
			lantern.Laterns = new[] { glass };
		}
	}

	// what the chapters find on the farm by name or tag
	private static void MakeFarm()
	{
		// the player's storage box
		GameObject storage = Solid("Player Storage", new Vector3(28, 0, 52), new Vector3(1, 1, 1), typeof(Storage), typeof(InventoryMenu), typeof(MouseOverHighlight));
		// The chapters find the player's storage by its tag; its menu starts disabled.
		storage.tag = "PlayerStorage";
		storage.GetComponent<InventoryMenu>().enabled = false;

		// the trough of the prologue: shown while it runs
		GameObject trough = Make("Feeding Trough Preface");
		// The feeding positions MakeAnimals adds are at x 29 and 30, z 44: one unit north of this
		// centre at 29.5, 43, and half a unit to either side of it.
		trough.transform.position = new Vector3(29.5f, 0, 43);
		GameObject troughMesh = Make("Feeding Trough", typeof(MeshFilter), typeof(MeshRenderer));
		troughMesh.transform.parent = trough.transform;
		troughMesh.transform.localPosition = Vector3.zero;
		troughMesh.renderer.enabled = false;
		// The storage box is 2 wide in x, from 28.5 to 30.5, so it lies under both feeding
		// positions; it holds only gras and starts disabled.
		GameObject troughStorage = Solid("Storage", trough.transform.position, new Vector3(2, 0.5f, 1), typeof(ItemStorage));
		troughStorage.transform.parent = trough.transform;
		troughStorage.GetComponent<ItemStorage>().ItemType = ItemType.Gras;
		troughStorage.GetComponent<ItemStorage>().AdditionalAllowedTypes = new ItemType[0];
		troughStorage.GetComponent<ItemStorage>().enabled = false;

		// the water pump and its moving parts
		GameObject pump = Solid("Wasserpumpe", new Vector3(24, 0, 44), new Vector3(1, 2, 1), typeof(WaterPump), typeof(MouseOverHighlight));
		GameObject particles = Make("Pump Particles", typeof(ParticleSystem));
		particles.transform.parent = pump.transform;
		pump.GetComponent<WaterPump>().Particles = particles.GetComponent<ParticleSystem>();
		// Both moving parts of the pump sit one unit above it and get a clip named "pump".
		foreach(string part in new[] { "WasserpumpeArm", "WasserpumpeStange" })
		{
			GameObject moving = Make(part, typeof(Animation), typeof(MeshFilter), typeof(MeshRenderer));
			moving.transform.parent = pump.transform;
			moving.transform.localPosition = Vector3.up;
			moving.animation.AddClip(new AnimationClip { name = "pump" }, "pump");
		}

		// the weeds on the farm that the prologue clears (fixed savegame ids), a stump and a stone beside the farm
		for(int i = 0; i < FarmWeedIds.Length; i++)
		{
			// Three weeds a row: i % 3 gives x 24 to 26 and i / 3 gives z 52 to 54, so the ninth
			// id (i = 8) lies at 26, 54; each weed gets its fixed id from FarmWeedIds.
			GameObject weed = Solid("Weed", new Vector3(24 + i % 3, 0, 52 + i / 3), new Vector3(1, 0.5f, 1), typeof(Weed), typeof(BlockingObject), typeof(MouseOverHighlight));
			weed.GetComponent<Weed>().Hitpoints = 1;
			weed.GetComponent<BlockingObject>().Type = AStar.BlockingType.BlockViaNormalCharacters;
			weed.GetComponent<Weed>().SetId(FarmWeedIds[i]);
		}
		// The stump and stone carry the same tags and hitpoints as the obstacles of the farming
		// part.
		GameObject stump = Solid("Stump", new Vector3(20, 0, 60), new Vector3(1, 1, 1), typeof(Stump), typeof(BlockingObject), typeof(MouseOverHighlight));
		stump.tag = "ObstacleWood";
		stump.GetComponent<Stump>().Hitpoints = 3;
		GameObject stone = Solid("Stone", new Vector3(21, 0, 38), new Vector3(1, 1, 1), typeof(Stone), typeof(BlockingObject), typeof(MouseOverHighlight));
		stone.tag = "ObstacleStone";
		stone.GetComponent<Stone>().Hitpoints = 3;

		// the trees of the prologue, the church's stones and where zombies, minions and customers come from
		GameObject introTrees = Make("IntroTrees");
		// The intro tree is the child of "IntroTrees", which the chapters can find by name.
		Solid("Intro Tree", new Vector3(45, 0, 58), new Vector3(1, 3, 1)).transform.parent = introTrees.transform;
		Solid("Stones Restaurant", new Vector3(47, 0, 44), new Vector3(1, 0.5f, 1));
		// Six spawn points tagged "ZombieSpawner"; the dictionary only pairs names with positions,
		// and nothing here depends on the order it is walked.
		foreach(KeyValuePair<string, Vector3> spawner in new Dictionary<string, Vector3> {
			{ "WoodNorthEast", new Vector3(72, 0, 65) }, { "WoodEast", new Vector3(80, 0, 40) }, { "WoodEast2", new Vector3(78, 0, 30) },
			{ "West1", new Vector3(10, 0, 50) }, { "West2", new Vector3(10, 0, 35) }, { "NorthWest", new Vector3(15, 0, 70) } })
		{
			GameObject go = Make(spawner.Key);
			go.tag = "ZombieSpawner";
			go.transform.position = spawner.Value;
		}

		// the wind blows along its paths over the farm
		GameObject wind = Make("Wind", typeof(Wind), typeof(iTweenPath), typeof(iTweenPath));
		wind.GetComponent<Wind>().WindTrailPrefab = Prefab("Prefabs/WindTrail");
		// Two paths of three nodes: the first crosses the farm from west to east (x 0 to 90), the
		// second from north to south (z 90 to 10).
		iTweenPath[] paths = wind.GetComponents<iTweenPath>();
		paths[0].nodes = new List<Vector3> { new Vector3(0, 3, 30), new Vector3(40, 4, 45), new Vector3(90, 3, 60) };
		paths[1].nodes = new List<Vector3> { new Vector3(20, 3, 90), new Vector3(45, 4, 50), new Vector3(70, 3, 10) };
	}

	// the church and the restaurant: their roofs hide while the player is inside (trigger) or the mouse is over them
	private static void MakeBuildings()
	{
		// The church's trigger is 12 by 10 and 4 high around 62, 56; the restaurant's is 10 by 8
		// around 48, 46.
		MakeBuilding("Kirche", typeof(KircheL1), new Vector3(62, 0, 56), new Vector3(12, 4, 10));
		MakeBuilding("Restaurant Building", typeof(RestaurantL1), new Vector3(48, 0, 46), new Vector3(10, 4, 8));

		// the kitchen of the restaurant, the tent of a helper, the way into the woods
		GameObject oven = Solid("Oven", new Vector3(46, 0, 48), new Vector3(1, 1, 1), typeof(Oven), typeof(MouseOverHighlight), typeof(BlockingObject));
		oven.tag = "Oven";
		// The cooking menu is not added here, so it has to come with the Oven component; it starts
		// disabled.
		oven.GetComponent<CookingMenu>().enabled = false;
		// The pot sits one unit above the oven.
		GameObject pot = Make("Pot Position", typeof(MeshFilter), typeof(MeshRenderer));
		pot.transform.parent = oven.transform;
		pot.transform.localPosition = new Vector3(0, 1, 0);
		oven.GetComponent<Oven>().PotPosition = pot.transform;
		// Both particle systems are made at the scene's root and then put under the oven.
		oven.GetComponent<Oven>().CookingParticles = Make("Cooking Particles", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		oven.GetComponent<Oven>().BurnedParticles = Make("Burned Particles", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		oven.GetComponent<Oven>().CookingParticles.transform.parent = oven.transform;
		oven.GetComponent<Oven>().BurnedParticles.transform.parent = oven.transform;
		// The washing pan's water is two particle systems, the second a child of the first.
		GameObject washingPan = Solid("WashingPan", new Vector3(50, 0, 48), new Vector3(1, 1, 1), typeof(WashingPan), typeof(MouseOverHighlight), typeof(BlockingObject));
		GameObject water = Make("Particle System", typeof(ParticleSystem));
		water.transform.parent = washingPan.transform;
		Make("Particle System 2", typeof(ParticleSystem)).transform.parent = water.transform;
		Solid("Tent 4", new Vector3(60, 0, 36), new Vector3(2, 2, 2), typeof(Tent));
		// The entrance is turned 90 degrees about the vertical and leads to the scene "Woods" at
		// its entrance 1.
		GameObject woods = Solid("Woods Entrance", new Vector3(2, 0, 45), new Vector3(1, 2, 3), typeof(SceneEntrance), typeof(MouseOverHighlight));
		woods.transform.rotation = Quaternion.Euler(0, 90, 0);
		woods.GetComponent<SceneEntrance>().SceneName = "Woods";
		woods.GetComponent<SceneEntrance>().EntranceNr = 1;
	}

	/// <summary>
	/// The trigger box reaches from the building's feet to its height, and the roof sits on top:
	/// for the church, size (12, 4, 10) gives a trigger from y 0 to 4 and the roof at y 4; the type
	/// must derive from BaseBuilding, or the cast below throws.
	/// </summary>
	private static void MakeBuilding(string name, Type type, Vector3 position, Vector3 size)
	{
		GameObject building = Make(name, typeof(BoxCollider), type);
		building.layer = 2; // Ignore Raycast: a click reaches what stands inside (the building looks at the mouse itself)
		building.transform.position = position;
		BoxCollider inside = building.GetComponent<BoxCollider>();
		inside.isTrigger = true;
		inside.center = new Vector3(0, size.y / 2, 0);
		inside.size = size;
		GameObject roof = Make(name + " Roof", typeof(MeshFilter), typeof(MeshRenderer));
		roof.transform.parent = building.transform;
		roof.transform.localPosition = new Vector3(0, size.y, 0);
		((BaseBuilding)building.GetComponent(type)).RoofObjects = new[] { roof };
	}

	// the parts of the scenery that move by themselves, and the sign to the studio's site
	private static void MakeDecoration()
	{
		// The river lies 0.2 below the ground and its texture scrolls at 0.1 along v.
		Solid("River", new Vector3(10, -0.2f, 30), new Vector3(4, 0.1f, 40), typeof(UvScroller)).GetComponent<UvScroller>().Speed = new Vector2(0, 0.1f);
		// The path and the farm's decal are lifted 0.01 above the ground's top face at y 0.
		Make("Path", typeof(MeshFilter), typeof(MeshRenderer), typeof(StripMesh)).transform.position = new Vector3(45, 0.01f, 39);
		Make("Farm Decal", typeof(MeshFilter), typeof(MeshRenderer), typeof(DecalPlane)).transform.position = new Vector3(30, 0.01f, 48);
		GameObject tree = Solid("Tree", new Vector3(18, 0, 55), new Vector3(1, 4, 1), typeof(BlockingObject));
		GameObject leaves = Make("Leaves", typeof(MeshFilter), typeof(MeshRenderer), typeof(TreeLeaves), typeof(SelectParentExcluder));
		leaves.transform.parent = tree.transform;
		leaves.transform.localPosition = new Vector3(0, 3, 0);
		// The wheel hangs 5 up and 1 toward -z on the windmill and turns about its forward axis at
		// speed 30.
		GameObject windmill = Solid("Windmill", new Vector3(15, 0, 62), new Vector3(2, 6, 2), typeof(BlockingObject));
		GameObject wheel = Make("Windmill Wheel", typeof(MeshFilter), typeof(MeshRenderer), typeof(RotateAround));
		wheel.transform.parent = windmill.transform;
		wheel.transform.localPosition = new Vector3(0, 5, -1);
		wheel.GetComponent<RotateAround>().Axis = Vector3.forward;
		wheel.GetComponent<RotateAround>().Speed = 30;
		GameObject sign = Solid("Sign ValroRix", new Vector3(22, 0, 52), new Vector3(1, 2, 0.2f), typeof(SignValroRix), typeof(MouseOverHighlight));
		// The board sits 2 above the sign; a click on it is handed to the sign's SignValroRix
		// through ParentOnMouseDown.
		GameObject board = Solid("Sign Board", sign.transform.position + new Vector3(0, 2, 0), new Vector3(1.5f, 1, 0.1f), typeof(ParentOnMouseDown));
		board.transform.parent = sign.transform;
		board.GetComponent<ParentOnMouseDown>().ParentBehavior = sign.GetComponent<SignValroRix>();
		Make("Debug Draw Blocking", typeof(DebugDrawBlocking));
	}

	// an object standing on the ground with a box collider of that size
	private static GameObject Solid(string name, Vector3 position, Vector3 size, params Type[] components)
	{
		GameObject go = Make(name, typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider));
		// If the object is active when AddComponent runs, Unity calls the new component's Awake at
		// once, before the position and collider size below are set; MakeAppleTree switches its
		// tree off for that reason.
		foreach(Type type in components)
			go.AddComponent(type);
		go.transform.position = position;
		BoxCollider box = go.GetComponent<BoxCollider>();
		box.center = new Vector3(0, size.y / 2, 0);
		box.size = size;
		return go;
	}

	/* Prefabs */

	// the marker of a task the player queued (BaseTask): the marker mesh with two materials and the number text
	private static GameObject MakeTaskMarker()
	{
		// The outer object takes the tag and the highlight; its mesh child has two Diffuse
		// materials, and the number text sits 1.5 above under "TextParent".
		GameObject marker = Make("TaskMarker", typeof(TaskMarker), typeof(MouseOverHighlight));
		marker.tag = "TaskMarker";
		GameObject mesh = Make("TaskMarker", typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider));
		mesh.transform.parent = marker.transform;
		mesh.renderer.materials = new[] { new Material(Shader.Find("Diffuse")), new Material(Shader.Find("Diffuse")) };
		GameObject textParent = new GameObject("TextParent");
		textParent.transform.parent = marker.transform;
		textParent.transform.localPosition = new Vector3(0, 1.5f, 0);
		GameObject text = Make("Text", typeof(MeshRenderer), typeof(TextMesh));
		text.transform.parent = textParent.transform;
		return marker;
	}

	// a dug patch with its stone borders
	private static GameObject MakeSoil()
	{
		GameObject soil = Make("Soil", typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider), typeof(Soil), typeof(SerializableAgent), typeof(MouseOverHighlight));
		soil.tag = "Soil";
		// A flat collider, 0.1 high.
		soil.GetComponent<BoxCollider>().size = new Vector3(1, 0.1f, 1);
		Soil component = soil.GetComponent<Soil>();
		// Each border name is also the Soil field it is stored in, set by reflection.
		string[] borders = { "TopStones", "LeftStones", "RightStones", "BottomStones" };
		foreach(string border in borders)
		{
			GameObject stones = Make(border, typeof(MeshFilter), typeof(MeshRenderer));
			stones.transform.parent = soil.transform;
			typeof(Soil).GetField(border).SetValue(component, stones);
		}
		// The humid colour is darker than the dry one.
		component.HumidColor = new Color(0.35f, 0.25f, 0.15f);
		component.DryColor = new Color(0.7f, 0.6f, 0.45f);
		return soil;
	}

	private static GameObject MakeFence()
	{
		GameObject fence = Make("Fence", typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider), typeof(Fence), typeof(SerializableAgent), typeof(MouseOverHighlight));
		fence.tag = "Fence";
		// the pole that is chopped or picked up (FencePole); the fence stands rotated, its z is up
		GameObject pole = Make("Fence Pole", typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider), typeof(FencePole));
		pole.transform.parent = fence.transform;
		pole.GetComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 1f);
		// A length of 1 along z centred at 0.5 spans 0 to 1, which stands upward once MakeFarming
		// turns the fence -90 degrees about x.
		pole.GetComponent<BoxCollider>().center = new Vector3(0, 0, 0.5f);
		return fence;
	}

	private static GameObject MakeCow()
	{
		// The cow is the common animal plus its milk textures.
		GameObject cow = MakeAnimal("Cow", typeof(Cow));
		cow.GetComponent<Cow>().MilkBackground = Blank("MilkBackground", 64, 32);
		cow.GetComponent<Cow>().MilkOverlay = Blank("MilkOverlay", 64, 32);
		return cow;
	}

	// an animal: its visuals hold the animated model (BaseCharacter.GetAnimatedObject) with the clips it plays
	private static GameObject MakeAnimal(string name, Type type)
	{
		// The collider is a trigger; the component of the animal's own type is added last.
		GameObject animal = Make(name, typeof(TaskQueue), typeof(Inventory), typeof(SerializableAgent), typeof(CapsuleCollider), typeof(MouseOverHighlight));
		animal.AddComponent(type);
		animal.GetComponent<CapsuleCollider>().isTrigger = true;
		// The visuals object holds only the model, and the model holds the six clips and the
		// skinned mesh.
		GameObject visuals = new GameObject(name + " Visuals");
		visuals.transform.parent = animal.transform;
		GameObject model = Make(name + " Model", typeof(Animation));
		model.transform.parent = visuals.transform;
		foreach(string clip in new[] { "idle", "walk", "run", "eat", "milk", "talk" })
			model.animation.AddClip(new AnimationClip { name = clip }, clip);
		Make(name + " Mesh", typeof(SkinnedMeshRenderer)).transform.parent = model.transform;
		return animal;
	}

	// a plant: its grow states are shown one after the other (NormalPlantData); grass is cut, not harvested
	private static GameObject MakePlant(PlantType type)
	{
		// Gras gets GrasPlant, every other plant NormalPlant.
		GameObject plant = Make(type.ToString(), typeof(NormalPlantData), type == PlantType.Gras ? typeof(GrasPlant) : typeof(NormalPlant), typeof(SerializableAgent), typeof(BoxCollider));
		plant.tag = "Plant";
		plant.GetComponent<BoxCollider>().size = new Vector3(0.9f, 1, 0.9f);
		plant.GetComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
		NormalPlantData data = plant.GetComponent<NormalPlantData>();
		data.Type = type;
		data.PlantName = type.ToString();
		// Five states named after the plant, two while it grows and three once grown, e.g. "Corn
		// Seedling" to "Corn Ripe".
		data.GrowingPlantStates = new[] { PlantState(type + " Seedling"), PlantState(type + " Growing") };
		data.GrownPlantStates = new[] { PlantState(type + " Harvested"), PlantState(type + " Ripening"), PlantState(type + " Ripe") };
		// The same grow times and loss modifiers for every plant.
		data.InitialGrowTime = 60;
		data.GrowTimeAfterHarvest = 40;
		data.CanBeHarvested = true;
		data.HumidityLossModifier = 1;
		data.FertilityLossModifier = 1;
		data.WitheredColor = new Color(0.6f, 0.5f, 0.3f);
		return plant;
	}

	private static GameObject PlantState(string name)
	{
		return Make(name, typeof(MeshFilter), typeof(MeshRenderer));
	}

	// something carried in the hand: tools with their tool component, fertilizer, the crate, the sprinkler, or a plain thing
	private static GameObject MakeItemPrefab(string kind, ItemType type)
	{
		// a crate takes the produce in hand on a click before it would be picked up (Crate.OnMouseDown before HandHeldObject's)
		GameObject item = Make(type.ToString(), typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider), typeof(MouseOverHighlight));
		if(kind == "Crate")
			item.AddComponent<Crate>();
		item.AddComponent<HandHeldObject>();
		item.AddComponent<SerializableAgent>();
		// A 0.8 cube resting on the item's origin (centre 0.4).
		item.GetComponent<BoxCollider>().size = new Vector3(0.8f, 0.8f, 0.8f);
		item.GetComponent<BoxCollider>().center = new Vector3(0, 0.4f, 0);
		HandHeldObject handHeld = item.GetComponent<HandHeldObject>();
		handHeld.ItemType = type;
		// Empty unless a kind sets its own; the crate uses "carryCrate", one of the character
		// clips.
		handHeld.CarryAnimationOverride = string.Empty;
		// The kind is the prefab column of the items table.
		switch(kind)
		{
		case "Shovel":
			item.AddComponent<Shovel>().TimeNeededToDig = 2;
			break;
		case "Scythe":
			item.AddComponent<Scythe>();
			break;
		case "Axe":
			item.AddComponent<Axe>();
			break;
		case "Hammer":
			item.AddComponent<Hammer>();
			break;
		case "SeedBag":
			item.AddComponent<SeedBag>();
			break;
		case "Apple":
			// it wobbles when it falls from its tree (AppleTree)
			Make("Apple Mesh", typeof(MeshFilter), typeof(MeshRenderer)).transform.parent = item.transform;
			break;
		case "FencePole":
			item.AddComponent<FencePoleHandHeld>();
			break;
		case "Seed":
			// The inverse of MakeFarming's ItemType.Corn + (int)plant: a seed three types after
			// Corn gives the plant type of value 3.
			item.AddComponent<NormalPlantSeed>().PlantType = (PlantType)(type - ItemType.Corn);
			// cut grass flies into the player's storage (HarvestGrasTask)
			if(type == ItemType.Gras)
			{
				CollectableObject cut = item.AddComponent<CollectableObject>();
				// Cut grass is both the item and the resource type, one at a time, and is not
				// picked up by the player.
				cut.ItemType = cut.ResourceType = type;
				cut.Amount = 1;
				cut.IsCollectable = false;
				cut.FlyToMainStorage = true;
				Make("Icon", typeof(MeshFilter), typeof(MeshRenderer)).transform.parent = item.transform;
			}
			break;
		case "Fertilizer":
			item.AddComponent<Fertilizer>();
			item.AddComponent<Collectable>().Amount = 10;
			break;
		case "WateringCan":
			item.tag = "WateringCan";
			WateringCan can = item.AddComponent<WateringCan>();
			// The can's tank holds 10 and it waters at efficiency 0.5.
			can.MaximumTank = 10;
			can.Efficiency = 0.5f;
			Make("Particle System", typeof(ParticleSystem)).transform.parent = item.transform;
			break;
		case "Sprinkler":
			item.tag = "Sprinkler";
			item.AddComponent<Sprinkler>();
			// The spray with its drops as a child particle system.
			GameObject spray = Make("Particle System", typeof(ParticleSystem));
			spray.transform.parent = item.transform;
			Make("Drops", typeof(ParticleSystem)).transform.parent = spray.transform;
			break;
		case "Crate":
			item.tag = "Crate";
			// The crate is held with both hands and not attached to them.
			handHeld.HandPosition = HandHeldObject.HandPositionType.BothNoAttach;
			handHeld.CarryAnimationOverride = "carryCrate";
			Crate crate = item.GetComponent<Crate>();
			crate.Contents = new GameObject("Contents").transform;
			crate.Contents.parent = item.transform;
			// Eleven kinds of contents, each with MaximumContent hidden meshes named "Corn 1"
			// onward; MaximumContent is the crate's own value, not set here.
			foreach(string fruit in new[] { "Corn", "Carrot", "Grape", "Pumpkin", "Sugarbeet", "Tomato", "Wheat", "Salad", "Potato", "Apple", "Egg" })
			{
				for(int i = 1; i <= crate.MaximumContent; i++)
				{
					GameObject content = Make(fruit + " " + i, typeof(MeshFilter), typeof(MeshRenderer));
					content.transform.parent = crate.Contents;
					content.renderer.enabled = false;
				}
			}
			break;
		}
		// goods come in stacks (a seed has its stack already: BaseSeed requires it)
		if(Item.IsCollectable(type))
			(item.GetComponent<Collectable>() != null ? item.GetComponent<Collectable>() : item.AddComponent<Collectable>()).Amount = 1;
		// Each item is handed with its kind to the partial MakeZombieItem before it is returned.
		MakeZombieItem(kind, item);
		return item;
	}
}
