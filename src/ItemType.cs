using UnityEngine;

// Every item the game knows. The scripts come from several versions of the game and name the same
// item in different ways: such names are aliases of one value, so that a value set under one name is
// read under the other. Numbers are given where the code computes with them:
// - seeds 2100..2109 (Soil, TradeEventBehaviour): what a plant yields is its own seed (HarvestTask
//   hands out PlantManager.GetItemTypeFromPlantType), seed = 2100 + (int)PlantType;
// - Crate takes Corn..Corn+98; dishes run from Salad to CucumberCurry (BaseNpc), Merchant does not
//   buy Salad..UsedGlass-1; a dish's recipe is dish + 2999 (NormalDishOne..MoneyDish1, Inventory);
// - the washing pan takes Plate..Plate+1999: dirty plates DirtyPlate..DirtyPlate+10 wash to DirtyPlate
//   (the clean plate), pans and the used glass DirtyPan..DirtyPan+2 wash to DirtyPan+3, the empty glass
//   (WashPlateTask);
// - shelves Shelf_Start..Shelf_End (TakeFromStorageTask); 3001..3010 and 3500..3502 are kept free for
//   the upgrade shields of the trade screen.
// Tools have two levels: level 1 (bronze, primitive, plain name) and level 2 (steel, silver, golden).
public enum ItemType
{
	// nothing / an empty slot or hand
	None = 0, NONE = None, Nothing = None, Empty = None, Invalid = None, Unknown = None, Individual = None, Brick = None,

	// dig tool, level 1: the trowel and the hoe of the tool bar dig (StoryChapter020Intro hands the hoe over to dig), Soil checks ToolShovel
	Shovel = 100, ShovelPrimitive = Shovel, ToolShovelLevel1 = Shovel, TrowelBronze = Shovel, Hoe = Shovel, HoeBronze = Shovel, ToolLevel1Hoe = Shovel,
	// dig tool, level 2
	GoldenShovel = 101, ShovelGolden = GoldenShovel, SilverShovel = GoldenShovel, ToolShovelGold = GoldenShovel, ToolShovelLevel2 = GoldenShovel,
	TrowelSteel = GoldenShovel, HoeSteel = GoldenShovel, ToolLevel2Hoe = GoldenShovel,
	/// <summary>
	/// Being an alias, the EQUIPPED name is 101 as well, so an equipped golden shovel and a plain
	/// one are the same value.
	/// </summary>
	TOOL_SHOVEL_GOLDEN = GoldenShovel, TOOL_SHOVEL_GOLDEN_EQUIPPED = GoldenShovel, TOOL_TROWEL_GOLDEN = GoldenShovel, TOOL_HOE_GOLDEN = GoldenShovel,
	// watering can, level 1 (StoryChapter020Intro waters with the bucket)
	WateringCan = 102, Watercan = WateringCan, Bucket = WateringCan, WateringCanLevel1 = WateringCan, WateringCanGreen = WateringCan,
	ToolWateringCanBronze = WateringCan, ToolLevel1Watering = WateringCan,
	// watering can, level 2
	WateringCanUpgraded = 103, WateringCanLevel2 = WateringCanUpgraded, WateringCanBlue = WateringCanUpgraded, ToolWateringCanSilver = WateringCanUpgraded,
	ToolWateringCanGold = WateringCanUpgraded, GoldenWateringCan = WateringCanUpgraded, ToolLevel2Watering = WateringCanUpgraded, TOOL_WATERING_CAN_GOLDEN = WateringCanUpgraded,
	// scythe, level 1
	Scythe = 104, ToolScytheLevel1 = Scythe,
	// scythe, level 2 (the Professor hands out Plant2 as the tool that cuts the healing plant)
	GoldenScythe = 105, ScytheGolden = GoldenScythe, GoldSickle = GoldenScythe, ToolScytheGold = GoldenScythe, ToolScytheLevel2 = GoldenScythe, Plant2 = GoldenScythe,
	// axe, level 1 (FencePole takes the pickaxe for AxePoleTask, which accepts Axe and Axe_I)
	Axe = 106, Hatchet = Axe, AxePrimitive = Axe, AxeBronze = Axe, ToolAxeLevel1 = Axe, ToolLevel1Axe = Axe, Pickaxe = Axe, ToolLevel1Pickaxe = Axe,
	// axe, level 2
	GoldenAxe = 107, Axe_I = GoldenAxe, AxeSteel = GoldenAxe, AxeGolden = GoldenAxe, GoldAxe = GoldenAxe, ToolAxeGold = GoldenAxe, ToolAxeLevel2 = GoldenAxe,
	ToolLevel2Axe = GoldenAxe, SilverPickaxe = GoldenAxe, ToolLevel2Pickaxe = GoldenAxe, TOOL_AXE_GOLDEN = GoldenAxe, TOOL_PICKAXE_GOLDEN = GoldenAxe,
	// hammer, level 1
	Hammer = 108, HammerPrimitive = Hammer, ToolHammerLevel1 = Hammer,
	// hammer, level 2
	GoldenHammer = 109, HammerGolden = GoldenHammer, GoldHammer = GoldenHammer, ToolHammerLevel2 = GoldenHammer,

	// other tools (tools are 100..149)
	Rake = 110, GemRake, SeedBag, Knife, Basket, ToolOvenMitten,
	/// <summary>
	/// The implicit values run on from Rake = 110 to TOOL_GRAPE_HARVESTER = 119. C# accepts
	/// duplicate enum values, so a run that reached 130 would silently alias Fertilizer.
	/// </summary>
	TOOL_PATTERN_GOLDEN, TOOL_STEAMING_DEVICE_GOLDEN, TOOL_TREE_TRIMMING_SHEARS_GOLDEN, TOOL_GRAPE_HARVESTER,
	// fertilizer (Soil fertilizes with the bucket of water, FertilizeTask wants Fertilizer, StoryChapter020Intro hands out the fertilizer bucket)
	Fertilizer = 130, FertilizerBucket = Fertilizer, FertilizerCan = Fertilizer, BucketOfWater = Fertilizer,

	// single things carried in the hand
	Crate = 150, CrateWithItem, Generator, PickFenceGate = 154, Gold, Surveillance, SpriteSheet,
	// the cart "Karren" the player pulls (Cart): its prefab's value, which the code never names
	Cart = 170,
	// turrets, put down as hand-held items
	CornCannon = 171, PumpkinCatapult, Slingshot,
	// crafting objects (5000..5999: one bought from the merchant is handed over into the hand, TradeEventBehaviour);
	// placed by StoryChapter015IntroSetup (both) and the preface (the giraffe)
	Sprinkler = 5005, Giraffe = 5013,

	// potions and the healing herb
	// the throwable potion (Professor gives Potion1; carried into the Woods as PotionPick)
	Potion = 200, Potion1 = Potion, PotionPick = Potion,
	// the healing plant: cut in the Woods, carried home as the herb, given to the Professor as Potion2
	Herb = 201, HerbGreen = Herb, HealingPlantRed = Herb, Potion2 = Herb,
	Potion3 = 202, ConfusionsPotion,

	// resources (stacks); the planks the intro asks for are the wood that the axe gives
	Wood = 300, WoodPlank = Wood, FertileWood, WoodenStick = 303, Stone, StoneTop, Weed, Coal, CoalOnCart, Electricity, Coins,
	/// <summary>
	/// FertileWood is 301 and 302 has no name; the run goes on from WoodenStick = 303 to
	/// ExplosiveArrow = 314.
	/// </summary>
	Scrap_Stew, Scrap_Wrench, Arrow, ExplosiveArrow,

	// produce = seeds, 2100 + (int)PlantType
	Corn = 2100, CornSeed = Corn, MazeSeed = Corn, PlantedCorn = Corn, SEED_CORN = Corn,
	/// <summary>
	/// Each seed's offset from Corn must equal its PlantType number: Tomato = 2101 belongs to
	/// PlantType 1.
	/// </summary>
	Tomato = 2101, Tomaten = Tomato, TomatoSeed = Tomato, SEED_TOMATO = Tomato,
	Wheat = 2102, WheatSeed = Wheat, PlantedWheat = Wheat, WheatGrain = Wheat,
	Carrot = 2103, Karot = Carrot, CarrotSeed = Carrot, SEED_CARROT = Carrot,
	Sugarbeet = 2104, Zuckerrueben = Sugarbeet, SugarBeetSeed = Sugarbeet,
	Potato = 2105, Potatoes = Potato, PotatoSeed = Potato,
	Grape = 2106, Grapes = Grape, GrapeSeed = Grape, SEED_GRAPE = Grape,
	Pumpkin = 2107, PumpkinSeed = Pumpkin,
	Gras = 2108, Grass = Gras, GrasGreen = Gras,
	// salad: the last seed and the first of the dish range
	Salad = 2109, Salat = Salad, Lettuce = Salad, SaladSeed = Salad, SEED_SALAD = Salad,

	// dishes (Salad..CucumberCurry)
	Cake = 2110, Soup, Wrap, Burger, Sandwich, Pasta, Pie, AppleDish, Sushi, SweetPotatoDish,
	IceDish, FiredChickenWrap, PorkyDish, OlMojoDish, ConsolationDish, TheCouncilDish, RegicideSoup, OceanTipple, BlackCoffee,
	/// <summary>
	/// The run ends at CucumberCurry = 2131, and a value put into the middle moves every later dish
	/// and its recipe. The recipes come out at 5109..5130, which is inside the crafting range
	/// 5000..5999.
	/// </summary>
	BakedCorn, CornBread, CucumberCurry,

	// produce the crate takes besides the seeds
	Apple = 2190, Apples = Apple,
	/// <summary>
	/// Egg = 2191 still lies within the crate's Corn..Corn+98, which is 2100..2198.
	/// </summary>
	Egg = 2191,

	// other food
	Cucumber = 2200, Strawberry, Steak, Paprika, Onion, Kabas, Pineapple, Pea, Burdock, Turnip,
	/// <summary>
	/// Cucumber = 2200 is past 2198, so the crate takes none of these.
	/// </summary>
	PigMeat, Fish, OxMeat, PurpleMeat, ChickenMeat, Chicken, Eel, Frog, Cheese, Sheep, Butter, Jam, Pickles,
	/// <summary>
	/// The run ends at Cannas = 2233, below the drinks at 2300.
	/// </summary>
	Mango, Snapdragon, Sunflower, Chilli, SweetPotato, DuckEgg, Peppermint, Ketchup, Oregano, PoisonPotato, Cannas,
	// the prologue's five fruits (HaveTwoOfEveryFruitQuest: two each of what the neighbour takes)
	FruitAppleGreen = Corn, FruitAppleRed = Potato, FruitBanana = Tomato, FruitPlumRed = Lettuce, FruitSwampCoconut = Wheat,

	// drinks
	AppleJuice = 2300, AppelSaft = AppleJuice,
	GrapeJuice = 2301, TraubenSaft = GrapeJuice,
	Milk = 2302, CowMilk = Milk, MilchKuh = Milk,
	/// <summary>
	/// Ice, Cola and Cheers are 2304..2306.
	/// </summary>
	Water = 2303, Ice, Cola, Cheers,

	// seeds of plants the farm has no PlantType for
	SEED_BEAN = 2400, SEED_CHILI, SEED_CUCUMBER, SEED_EGGPLANT, SEED_GARLIC, SEED_ONION, SEED_PEPPER, SEED_PUMPKIN_GIANT,
	/// <summary>
	/// SEED_BEAN..SEEDLING_TREE_PUMPKIN are 2400..2414, outside both the seeds 2100..2109 and the
	/// crate range.
	/// </summary>
	SEED_RADISH, SEED_RAKE, SEED_STRAWBERRY, SEED_SUNFLOWER, SEED_TOMATO_CHERRY, SEED_ZUCCHINI, SEEDLING_TREE_PUMPKIN,

	// recipes: dish + 2999
	NormalDishOne = Cake + 2999, MoneyDish1 = CucumberCurry + 2999,

	// plates, pans and glasses (washing pan: Plate..Plate+1999)
	Plate = 6000, EmptyPlate = Plate, DirtyPlate = Plate,
	/// <summary>
	/// UsedDish = 6001 lies within DirtyPlate..DirtyPlate+10, so it washes to the clean plate 6000.
	/// </summary>
	UsedDish = 6001,
	/// <summary>
	/// UsedGlass = 6021 lies within DirtyPan..DirtyPan+2 and washes to EmptyGlass = 6023; 6022 has
	/// no name.
	/// </summary>
	DirtyPan = 6020, UsedGlass, EmptyGlass = DirtyPan + 3, Glas = EmptyGlass,

	// kitchen, shelves and farm buildings
	Shelf_Start = 8000, Shelf_End = 8099, VillageBellOnCart = 8100, Oven, HeatingPlate, TableJugPlate, TableJugCup, TableJugDrink,
	/// <summary>
	/// Oven..TableJugDrink are 8101..8105 and DEED_COW_TROUGH is 8201, all past Shelf_End = 8099.
	/// </summary>
	DEED_CHICKEN_COOP = 8200, DEED_COW_TROUGH,
}
