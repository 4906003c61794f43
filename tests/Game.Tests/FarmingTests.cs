using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Farming on the farm of an endless game (issue 9): each job played from the start, tools taken from the HUD.
public class FarmingTests
{
	private static Soil SoilAt(int x, int z)
	{
		// Null where no patch has been dug.
		return Control.GetTerrain().GetSoil(new Vector3(x, 0, z));
	}

	[Fact]
	public void DoubleClickWithTheShovelDigsAPatchAndAClickWithItRemovesIt()
	{
		List<bool> dug = new List<bool>();
		// Records after each click sequence whether the patch exists, then waits one frame.
		Func<string> look = () => { dug.Add(SoilAt(32, 50) != null); return "frames 1"; };
		// Alpha1 takes the shovel; the two clicks in a row dig the patch, a single later click
		// removes it.
		new Start().Here(GameTests.ToFarm(story: false), "key Alpha1", "frames 20", GameTests.ClickCell(32, 50), GameTests.ClickCell(32, 50), "frames 150", look,
			GameTests.ClickCell(32, 50), "frames 150", look);

		Assert.Equal(new[] { true, false }, dug);
		// The removed patch leaves its cell walkable.
		Assert.False(AStar.Instance.IsPositionBlocked(new Vector3(32, 0, 50)));
	}

	// the patch of the i-th kind: two rows of patches three cells apart, so that what digging may turn up (it lands 1.5
	// away) never lies on another patch
	private static int PatchX(int i) => 27 + 3 * (i % 5);
	/// <summary>
	/// Five patches per row at x 27 to 39; e.g. i = 7 gives x 27 + 3·2 = 33, z 51 − 3·1 = 48.
	/// </summary>
	private static int PatchZ(int i) => 51 - 3 * (i / 5);

	[Fact]
	public void SeedsOfEachKindFromTheirBagsAreSownOnPatches()
	{
		// Patch i holds the kind at index i of the enum's values.
		PlantType[] kinds = (PlantType[])Enum.GetValues(typeof(PlantType));
		// each kind on a patch of its own (clear of the storages, the cupboard and the crate): dig it, take the seed bag, click the patch
		new Start().Here(GameTests.ToFarm(story: false), kinds.Select((kind, i) => new object[] { "key Alpha1", "frames 20", GameTests.ClickCell(PatchX(i), PatchZ(i)),
			GameTests.ClickCell(PatchX(i), PatchZ(i)), "frames 120", Start.On("object", kind + " Seeds"), "frames 120", GameTests.ClickCell(PatchX(i), PatchZ(i)), "frames 120" }));

		for(int i = 0; i < kinds.Length; i++)
			Assert.Equal(kinds[i], SoilAt(PatchX(i), PatchZ(i)).GetPlant().GetComponent<NormalPlantData>().Type);
		// Casting Gras to int finds its patch only while PlantType's values run 0, 1, 2… in
		// declaration order.
		Assert.NotNull(SoilAt(PatchX((int)PlantType.Gras), PatchZ((int)PlantType.Gras)).GetPlant().GetComponent<GrasPlant>());
		// The last seed bag taken is still in hand, with 4 seeds left.
		Assert.Equal(4, Control.GetPlayer().ObjectInHand.GetComponent<Collectable>().Amount);
	}

	// dig a patch and sow corn on it
	private static object[] CornPatch(int x, int z)
	{
		// Shovel, double click to dig, take the corn seed bag, click again to sow; the waits let
		// the player walk there.
		return new object[] { "key Alpha1", "frames 20", GameTests.ClickCell(x, z), GameTests.ClickCell(x, z), "frames 120",
			Start.On("object", "Corn Seeds"), "frames 120", GameTests.ClickCell(x, z), "frames 120" };
	}

	// dig patches in the row z = 54 and sow the kind on them
	private static object[] Patches(string kind, params int[] xs)
	{
		// All patches are dug first and the bag is taken once, then each patch is sown in the same
		// order.
		return new object[] { "key Alpha1", "frames 20", xs.Select(x => new object[] { GameTests.ClickCell(x, 54), GameTests.ClickCell(x, 54), "frames 120" }),
			Start.On("object", kind + " Seeds"), "frames 120", xs.Select(x => new object[] { GameTests.ClickCell(x, 54), "frames 120" }) };
	}

	// a click on the plant of a patch (where a task's marker covers the patch)
	private static Func<string> ClickPlant(int x, int z)
	{
		// Aims at the plant's collider rather than the ground, which the marker would cover.
		return () =>
		{
			Vector3 screen = Control.GetCurrentCamera().WorldToScreenPoint(SoilAt(x, z).GetPlant().collider.bounds.center);
			// The click's y counts from the top, WorldToScreenPoint's from the bottom; e.g. screen
			// height 1080 and y 300 give 780.
			return "click " + Mathf.RoundToInt(screen.x) + " " + Mathf.RoundToInt(Screen.height - screen.y);
		};
	}

	[Fact]
	public void TheCanWatersOnlyWhenFilledAtThePumpAndASprinklerKeepsThePatchWet()
	{
		List<int> tank = new List<int>();
		List<float> humidity = new List<float>();
		Func<string> look = () =>
		{
			// -1 when no watering can is in hand.
			WateringCan can = Control.GetPlayer().ObjectInHand != null ? Control.GetPlayer().ObjectInHand.GetComponent<WateringCan>() : null;
			tank.Add(can != null ? can.CurrentTank : -1);
			humidity.Add(SoilAt(30, 54).GetHumidity());
			return "frames 1";
		};
		string[] empty = null;
		// Alpha2 takes the watering can; the first click with it still empty shows the water hint,
		// captured into empty.
		new Start().Here(GameTests.ToFarm(story: false), CornPatch(30, 54), "key Alpha2", "frames 20", GameTests.ClickCell(30, 54), "frames 60", "screen",
			Start.Look(() => empty = GUI.HostDrawnLines().ToArray()), look,
			Start.On("object", "Wasserpumpe"), "frames 300", look, GameTests.ClickCell(30, 54), "frames 120", look,
			Start.On("object", "Sprinkler"), "frames 150", GameTests.ClickCell(31, 55, "rclick"), "frames 300", look);

		// the empty can does nothing, the pump fills it, a watering takes one fill and wets the patch; the sprinkler wets it further
		Assert.Equal(new[] { 0, 10, 9, -1 }, tank);
		// Between the first two looks the patch dries a little; the watering brings it near 1, the
		// sprinkler above that.
		Assert.True(humidity[0] < 1f && humidity[1] < humidity[0] && humidity[2] > 0.99f && humidity[3] > humidity[2], string.Join(" ", humidity));
		Assert.NotNull(Start.Find(empty, "texture", "WaterImage"));
	}

	// fast forward while the plants grow (the mouse moves now and then)
	private static readonly string[] Grow = Enumerable.Repeat(new[] { "move 100 100", "frames 300", "move 100 101", "frames 300" }, 3).SelectMany(l => l).ToArray();

	[Fact]
	public void GrownPlantsAreHarvestedByHandGrassWithTheScytheAndTheShovelScrapsThem()
	{
		List<object> seen = new List<object>();
		Func<string> hand = () => { seen.Add(Control.GetPlayer().GetObjectInHandType()); return "frames 1"; };
		string[] noScythe = null, talk = null;
		// Corn on 30 and 33, grass on 31 and 34; the right click empties the hand before fast
		// forwarding.
		new Start().Here(GameTests.ToFarm(story: false), Patches("Corn", 30, 33), Patches("Gras", 31, 34), GameTests.ClickCell(28, 55, "rclick"), "frames 60",
			Start.On("texture", "Forward"), Grow, Start.On("texture", "Play"),
			GameTests.ClickCell(30, 54), "frames 120", hand, GameTests.ClickCell(28, 53, "rclick"), "frames 60",
			GameTests.ClickCell(31, 54), "frames 60", "screen", Start.Look(() => noScythe = GUI.HostDrawnLines().ToArray()),
			Start.On("object", "Scythe"), "frames 150", hand, GameTests.ClickCell(31, 54), "frames 120",
			Start.Look(() => seen.Add(Control.GetPlayer().GetInventory().GetAmount(ItemType.Gras))), GameTests.ClickCell(28, 53, "rclick"), "frames 30",
			GameTests.ClickCell(30, 54), "frames 60", Start.Look(() => talk = GUI.HostDrawnLines().ToArray()), "frames 60",
			Start.Look(() => seen.Add(GameObject.Find("SmileFx(Clone)") != null)), "key Alpha1", "frames 20", GameTests.ClickCell(30, 54), "frames 150",
			// the shovel scraps the other corn and grass while the hand and the scythe are still to harvest them: nothing is harvested there
			GameTests.ClickCell(33, 54), GameTests.ClickCell(34, 54), GameTests.ClickCell(28, 53, "rclick"), ClickPlant(33, 54), ClickPlant(34, 54), "frames 300");

		// a ripe corn comes into the empty hand; grass wants the scythe
		Assert.Equal(new object[] { ItemType.Corn, ItemType.Scythe, 1, true }, seen);
		// Grass clicked without the scythe shows the cross next to the scythe it wants.
		Assert.NotNull(Start.Find(noScythe, "texture", "CrossImage"));
		Assert.NotNull(Start.Find(noScythe, "texture", "Scythe"));
		Assert.NotNull(Start.Find(talk, "texture", "SmileyImage"));
		Assert.Null(SoilAt(30, 54).GetPlant());
		Assert.NotNull(SoilAt(31, 54).GetPlant());
		Assert.Null(SoilAt(33, 54).GetPlant());
		Assert.Null(SoilAt(34, 54).GetPlant());
		// Nothing is left queued after the scrapped patches.
		Assert.True(Control.GetPlayer().GetTaskQueue().IsEmpty());
	}

	[Fact]
	public void FertilizedPlantsGrowThroughTheirStatesShowTheirSoilOnHoverAndWitherWhenDry()
	{
		List<string> states = new List<string>();
		List<float> fertility = new List<float>();
		Func<string> state = () =>
		{
			Transform plant = SoilAt(30, 54).GetPlant().transform;
			// The last child is the model of the plant's current state; "" while it has none.
			states.Add(plant.GetChildCount() > 0 ? plant.GetChild(plant.GetChildCount() - 1).name : "");
			return "frames 1";
		};
		Func<string> hover = () =>
		{
			Vector3 screen = Control.GetMainCamera().WorldToScreenPoint(new Vector3(30, 0.5f, 54));
			return "move " + Mathf.RoundToInt(screen.x) + " " + Mathf.RoundToInt(Screen.height - screen.y);
		};
		// 12 rounds of 100 frames, sampling the state after each.
		IEnumerable<object> growing = Enumerable.Repeat(new object[] { "move 100 100", "frames 50", "move 100 101", "frames 50", state }, 12).SelectMany(l => l);
		// Hovering over the patch is what draws the humidity and fertility overlays captured by
		// "screen".
		string[] screen = new Start().Here(GameTests.ToFarm(story: false), CornPatch(30, 54), Start.Look(() => fertility.Add(SoilAt(30, 54).GetFertility())),
			Start.On("object", "Fertilizer"), "frames 150", GameTests.ClickCell(30, 54), "frames 120", Start.Look(() => fertility.Add(SoilAt(30, 54).GetFertility())),
			state, Start.On("texture", "Forward"), growing, Start.On("texture", "Play"), hover, "frames 2", "screen",
			// left without water (at the developer mode's speed) the patch dries out: the plant withers
			"key LeftShift+LeftControl+F5", "frames 2", TradingTests.Fast(() => SoilAt(30, 54).GetPlant().IsWithered, 600, () => null));

		// Fertility below full before fertilizing, near 1 after.
		Assert.True(fertility[0] < 1f && fertility[1] > 0.99f, string.Join(" ", fertility));
		// One use took one from the fertilizer bag, leaving 9.
		Assert.Equal(9, GameObject.Find("Fertilizer").GetComponent<Collectable>().Amount);
		// Distinct keeps the first-seen order, so this also checks the order of the states.
		Assert.Equal(new[] { "Corn Seedling(Clone)", "Corn Growing(Clone)", "Corn Harvested(Clone)", "Corn Ripening(Clone)", "Corn Ripe(Clone)" }, states.Distinct());
		foreach(string overlay in new[] { "Humidity", "HumidityOverlay", "Fertility", "FertilityOverlay" })
			Assert.NotNull(Start.Find(screen, "texture", overlay));
		Assert.True(SoilAt(30, 54).GetPlant().IsWithered);
	}

	[Fact]
	public void ObstaclesGoWithTheirToolsAndDropTheirGoods()
	{
		string[] wrongTool = null, herb = null;
		Inventory inventory = null;
		List<int> amounts = new List<int>();
		// Appends the wood count, then the stone count.
		Func<string> count = () => { amounts.Add(inventory.GetAmount(ItemType.Wood)); amounts.Add(inventory.GetAmount(ItemType.Stone)); return "frames 1"; };
		new Start().Here(GameTests.ToFarm(story: false), Start.Look(() => inventory = Control.GetPlayer().GetInventory()),
			Start.On("object", "Axe"), "frames 150", Start.On("object", "Stone"), "frames 5", "screen", Start.Look(() => wrongTool = GUI.HostDrawnLines().ToArray()),
			Start.On("object", "Stump"), "frames 240", count, Start.On("object", "Hammer"), "frames 150", Start.On("object", "Stone"), "frames 240", count,
			Start.On("object", "Scythe"), "frames 150", Start.On("object", "Weed"), "frames 150", Start.On("object", "HerbPlanted"), "frames 120",
			"screen", Start.Look(() => herb = GUI.HostDrawnLines().ToArray()), "frames 60");

		// the axe is not the stone's tool: the cross with the hammer
		Assert.NotNull(Start.Find(wrongTool, "texture", "CrossImage"));
		Assert.NotNull(Start.Find(wrongTool, "texture", "Hammer"));
		// three strikes each: wood from the stump, stones from the stone
		Assert.Equal(new[] { 3, 0, 3, 3 }, amounts);
		foreach(Type obstacle in new[] { typeof(Stump), typeof(Stone), typeof(Heilpflanze), typeof(Weed) })
			Assert.Equal(1, GameObject.FindObjectsOfType(obstacle).Count(destroyed => ((EnvironmentObstacle)destroyed).Hitpoints <= 0));
		// without the golden scythe the healing plant is lost
		Assert.Contains(herb, line => line.Contains(Language.Get("TEXT_PLAYER_DESTROYED_FINAL_PLANT")));
		Assert.True(Control.GetPlayer().GetTaskQueue().IsEmpty());
	}

	private static bool AppleOnTheGround()
	{
		// Enabled and lying at height 0; a disabled apple still hangs on the tree.
		return GameObject.FindObjectsOfType<HandHeldObject>().Any(item => item.ItemType == ItemType.Apple && item.enabled && item.transform.position.y == 0f);
	}

	[Fact]
	public void TheAppleTreeGrowsApplesThatFallAndArePickedUp()
	{
		bool grown = false;
		int moves = 0;
		// fast forward until an apple lies under the tree (at most a day)
		Func<string> wait = () => AppleOnTheGround() ? "frames 1" : "move 100 " + (100 + moves++ % 2);
		Func<string> look = () =>
		{
			grown |= GameObject.FindObjectsOfType<HandHeldObject>().Any(item => item.ItemType == ItemType.Apple && !item.enabled);
			// At most 30 rounds of 300 frames; once an apple lies on the ground the rounds wait
			// one frame each.
			return AppleOnTheGround() ? "frames 1" : "frames 300";
		};
		new Start().Here(GameTests.ToFarm(story: false), Start.On("texture", "Forward"), Enumerable.Repeat(new[] { wait, look }, 30).SelectMany(l => l),
			Start.On("texture", "Play"), () =>
			{
				HandHeldObject apple = GameObject.FindObjectsOfType<HandHeldObject>().First(item => item.ItemType == ItemType.Apple && item.enabled && item.transform.position.y == 0f);
				Vector3 screen = Control.GetMainCamera().WorldToScreenPoint(apple.collider.bounds.center);
				return "click " + Mathf.RoundToInt(screen.x) + " " + Mathf.RoundToInt(Screen.height - screen.y);
			}, "frames 200");

		Assert.True(grown);
		Assert.Equal(ItemType.Apple, Control.GetPlayer().GetObjectInHandType());
	}

	[Fact]
	public void PolesAreChoppedOrCarriedToBuildAFenceTheGateLetsThePlayerThroughAndTheStatueFreesAChicken()
	{
		List<object> seen = new List<object>();
		List<bool> open = new List<bool>();
		Func<string> gate = () =>
		{
			// The gate counts as open while its "Gate" part is turned more than a degree from
			// rest.
			open.Add(GameObject.Find("Fence Gate").GetComponentsInChildren<Transform>().Any(part => part.name == "Gate" && Quaternion.Angle(part.localRotation, Quaternion.identity) > 1f));
			return "frames 10";
		};
		new Start().Here(GameTests.ToFarm(story: false), Start.On("object", "Axe"), "frames 150", Start.On("object", "Fence Pole"), "frames 150",
			Start.Look(() => seen.Add(Control.GetPlayer().GetInventory().GetAmount(ItemType.WoodenStick))), GameTests.ClickCell(37, 45, "rclick"), "frames 30",
			Start.On("object", "Fence Pole"), "frames 150", Start.Look(() => seen.Add(Control.GetPlayer().GetObjectInHandType())),
			GameTests.ClickCell(38, 44, "rclick"), "frames 150", GameTests.ClickCell(42, 47), Enumerable.Repeat(gate, 20),
			Start.Look(() => seen.Add(Control.GetPlayer().transform.position)), Start.On("object", "Hammer"), "frames 200", Start.On("object", "Chicken Statue"), "frames 200");

		// Chopping one pole gives one stick, carrying another puts the gate piece in hand, and the
		// player ends up at (42, 47), through the gate.
		Assert.Equal(new object[] { 1, ItemType.PickFenceGate, new Vector3(42, 0, 47) }, seen);
		Assert.Null(GameState.Fences[40, 51]);
		Assert.Null(GameState.Fences[40, 50]);
		Assert.NotNull(GameState.Fences[38, 44]);
		Assert.True(AStar.Instance.IsPositionBlocked(new Vector3(38, 0, 44)));
		// the gate opens as the player comes and closes behind
		Assert.Contains(true, open);
		Assert.False(open.Last());
		// Single fails unless exactly one chicken exists: the one the statue freed.
		Chicken chicken = GameObject.FindObjectsOfType<Chicken>().Single();
		Assert.Equal(0, GameObject.Find("Chicken Statue").transform.GetChildCount());
	}
}
