using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The kitchen and the restaurant on the farm: oven, juicer, plates, customers and minions.
public class KitchenTests
{
	// what the game gives only out of a short test's reach, put into the player's goods: electricity (the juicer)
	private static Func<string> Give(params ItemType[] items)
	{
		// one of each item given straight into the inventory
		return Start.Look(() => { foreach(ItemType item in items) Control.GetPlayer().GetInventory().PutItem(item, 1, false); });
	}

	// two patches dug with the shovel and sown from the farm's bag of corn seeds, grown in fast forward until ripe
	private static readonly object[] RipeCorn = { "key Alpha1", "frames 20", GameTests.ClickCell(30, 54), GameTests.ClickCell(30, 54), "frames 120",
		GameTests.ClickCell(31, 54), GameTests.ClickCell(31, 54), "frames 120", Start.On("object", "Corn Seeds"), "frames 120",
		GameTests.ClickCell(30, 54), "frames 120", GameTests.ClickCell(31, 54), "frames 120", GameTests.ClickCell(28, 55, "rclick"), "frames 60", Start.On("texture", "Forward"),
		GameTests.Until(() => new[] { 30, 31 }.All(x => Control.GetTerrain().GetSoil(new Vector3(x, 0, 54)).GetPlant().GetComponent<NormalPlant>().IsFullyGrown()), 300), Start.On("texture", "Play") };

	// a corn harvested from its patch at (x,54) and taken to the player's storage, into the player's goods
	private static object[] HarvestedCorn(int x)
	{
		// x is 30 or 31, the two patches RipeCorn grows
		return new object[] { GameTests.ClickCell(x, 54), "frames 120", Start.On("object", "Player Storage"), "frames 120" };
	}

	// a thing taken out of the player's goods (the inventory's key I) into the hand
	private static object[] TakenOut(string thing)
	{
		// the texture's name must also be an ItemType name, else Enum.Parse throws; the wait ends
		// when that item is in the hand
		return new object[] { "key I", "frames 2", Start.On("texture", thing), GameTests.Until(() => Control.GetPlayer().GetObjectInHandType() == Enum.Parse<ItemType>(thing), 100) };
	}

	// the first customer waiting in the restaurant's queue, but for those given
	private static BaseNpc Enqueued(params BaseNpc[] except)
	{
		// null when no one waits; an object tagged NPC without a BaseNpc is passed over
		return GameObject.FindGameObjectsWithTag("NPC").Select(n => n.GetComponent<BaseNpc>()).FirstOrDefault(n => n != null && n.State == BaseNpc.CustomerState.Enqueued && !except.Contains(n));
	}

	// the baked corn learned at the oven (its menu's Learn and the cooking game's Skip), the menu closed
	private static readonly object[] Learned = { Start.On("object", "Oven"), "frames 240", OnRow("Baked corn", "Learn"), "frames 60", Start.On("button", "Skip"), "frames 60",
		Start.On("button", "CloseButton"), "frames 10" };

	// the baked corn put on (the oven's Cook) with two corn taken from the player's goods (the inventory's key I); cooked, it is taken out
	private static readonly object[] Cooking = { Start.On("object", "Oven"), "frames 240", OnRow("Baked corn", "Cook"), "frames 10",
		Enumerable.Repeat(new object[] { TakenOut("Corn"), Start.On("object", "Oven"), "frames 150" }, 2) };
	/// <summary>
	/// waits for Done before the click, then for something in the hand
	/// </summary>
	private static readonly object[] TakenCooked = { GameTests.Until(() => GameObject.Find("Oven").GetComponent<Oven>().GetState() == Oven.CookingState.Done, 300), Start.On("object", "Oven"),
		GameTests.Until(() => Control.GetPlayer().ObjectInHand != null, 30) };
	private static readonly object[] Cooked = { Cooking, TakenCooked };

	// the game saved from its menu under the name it offers and the letter D, then that savegame loaded from the menu
	private static readonly object[] SavedAndLoaded = { "key Escape", "frames 2", Start.On("button", "Save game"), "type D", Start.On("button", "Save"), "frames 3", "key Escape",
		"frames 2", "key Escape", "frames 2", Start.On("button", "Load game"), "frames 2",
		(Func<string>)(() => Start.Click(GUI.HostDrawnLines().ToArray(), "label", GUI.HostDrawnLines().Last(l => l.StartsWith("label ") && l.EndsWith("D")).Split(' ', 3)[2])),
		Start.On("button", "Load"), "frames 10" };

	// the camera scrolled (the mouse at the screen's edges) until that place of the farm is well in view
	private static IEnumerable<Func<string>> Scrolled(Vector3 place)
	{
		Func<string> edge = () =>
		{
			Vector3 at = Control.GetMainCamera().WorldToScreenPoint(place);
			float x = at.x, y = Screen.height - at.y;
			// the screen y is taken from the top; the mouse goes to the edge on the side where the
			// place lies within 300 pixels of it (250 at the top), else to 100 across or 540 down
			// so that axis stays still; at (1700, 900) on 1920 by 1080 it goes to 1919 0, the top
			// right corner
			int mx = x < 300 ? 0 : x > Screen.width - 300 ? Screen.width - 1 : 100, my = y < 250 ? 0 : y > Screen.height - 300 ? Screen.height - 1 : 540;
			// with the place well inside on both axes the mouse rests at the centre and the
			// scrolling stops
			return mx == 100 && my == 540 ? "move 960 540" : "move " + mx + " " + my;
		};
		// at most 40 moves of 3 frames each, then the mouse is centred so the camera stops
		// wherever it has got to
		return Enumerable.Repeat(new[] { edge, () => "frames 3" }, 40).SelectMany(l => l).Append(() => "move 960 540").Append(() => "frames 10");
	}

	// a thing lying on the farm picked up and taken to the player's storage, into the player's goods
	private static object[] Stored(string thing)
	{
		return new object[] { Start.On("object", thing), "frames 60", Start.On("object", "Player Storage"), "frames 120" };
	}

	// the endless game's farm, where the player gathers (the stew and the stone top it leaves lying, by default), then scrolled to
	// the right and up, where the craftsman builds each upgrade named (Data/Upgrades: the kitchen costs the stew, the seats the stone
	// top, the first tent the wrench), paid with the player's goods; each time his dialog runs to its end. The restaurant is in view then.
	private static object[] Built(object[] gather, params string[] upgrades)
	{
		// the craftsman's dialog is over when the game is back in its Normal mode
		Func<bool> walking = () => GameState.Mode == GameMode.Normal;
		// null gathers the default stew and stone top; the moves to the right edge and the top
		// scroll toward the restaurant before Scrolled brings its place into view
		return new object[] { GameTests.ToFarm(story: false), "frames 30", gather ?? new[] { Stored("Scrap_Stew(Clone)"), Stored("StoneTop(Clone)") },
			"move 1919 540", "frames 20", "move 1500 0", "frames 15", "move 960 540", "frames 10", Scrolled(new Vector3(56, 0, 47)),
			upgrades.Select(id => new object[] { GameTests.Until(walking), Start.On("object", "Craftsman"), GameTests.Until(() => GUI.HostDrawnLines().Any(l => l.EndsWith(" " + id))), Start.On("texture", id), "frames 30" }),
			GameTests.Until(walking) };
	}

	// a click on the button (any when null) of a menu's row: the cooking menu's dish, the minion's work
	private static Func<string> OnRow(string dish, string button)
	{
		return () =>
		{
			string[] screen = GUI.HostDrawnLines().ToArray();
			// a drawn line reads "kind x,y,w,h text", so the dish label's y is the second number;
			// a dish not drawn makes Find give null and the parse throw
			int y = int.Parse(Start.Find(screen, "label", dish).Split(' ')[1].Split(',')[1]);
			// the last button within 20 pixels of that y; with button null any button of the row
			string line = screen.Last(l => l.StartsWith("button ") && (button == null || l.EndsWith(" " + button)) && Math.Abs(int.Parse(l.Split(' ')[1].Split(',')[1]) - y) < 20);
			int[] rect = line.Split(' ')[1].Split(',').Select(int.Parse).ToArray();
			// the rect's centre: "button 730,400,120,40 Cook" gives "click 790 420"
			return "click " + (rect[0] + rect[2] / 2) + " " + (rect[1] + rect[3] / 2);
		};
	}

	// the peppermint lying in the kitchen collected (the Cook button asks for it), corn grown on the farm: one goes into the player's
	// storage (the baked corn is offered to who has corn), Learn and the cooking game's Skip, then Cook: the empty hand is turned
	// down, the other corn goes in and comes back out with Abort (right-clicked as the player goes there), goes in again, the stored
	// one is taken out and goes in, the egg timer runs (the Skip's one-star time); saved and loaded while done, the dish counts once;
	// the baked corn is picked up
	[Fact]
	public void OvenCooksWhatThePlayerLearnedAndBrings()
	{
		List<object> seen = new List<object>();
		Func<Oven> oven = () => GameObject.Find("Oven").GetComponent<Oven>();
		// each call adds a pair: the oven's state and what the hand holds
		Func<string> state = () => { seen.Add(oven().GetState()); seen.Add(Control.GetPlayer().GetObjectInHandType()); return "frames 1"; };
		string[] menu = null;
		new Start().Here(GameTests.ToFarm(story: false), "frames 30", Start.On("object", "Peppermint"), "frames 150", RipeCorn, HarvestedCorn(30),
			Start.On("object", "Oven"), "frames 240", Start.Look(() => menu = GUI.HostDrawnLines().ToArray()), OnRow("Baked corn", "Learn"), "frames 60", Start.On("button", "Skip"), "frames 60",
			OnRow("Baked corn", "Cook"), "frames 10",
			Start.On("object", "Oven"), "frames 30", state, GameTests.ClickCell(31, 54), "frames 150", Start.On("object", "Oven"), "frames 2",
			() => Start.On("object", "Oven")().Replace("click", "rclick"), "frames 240", state,
			Start.On("object", "Oven"), "frames 30", Start.On("object", "Player Storage"), "frames 2", Start.On("texture", "Corn"), "frames 240", Start.On("object", "Oven"), "frames 240", state,
			Start.Look(() => seen.Add(oven().GetComponent<EggTimer>().enabled)), GameTests.Until(() => oven().GetState() != Oven.CookingState.Cooking, 300), state,
			SavedAndLoaded, Start.Look(() => seen.Add(GameState.DishesAccepted)), Start.On("object", "Oven"), "frames 30", state);

		// the menu read before Learn: the baked corn is offered, the mixed vegetables are not
		Assert.NotNull(Start.Find(menu, "label", "Baked corn"));
		Assert.Null(Start.Find(menu, "label", "Mixed vegetables"));
		// the empty hand turned down; the harvested corn back in hand after Abort; the stored corn
		// in and cooking with the egg timer on; done; one dish accepted after the save and load;
		// the dish taken out
		Assert.Equal(new object[] { Oven.CookingState.NeedIngredient1, ItemType.None,
			Oven.CookingState.NeedIngredient1, ItemType.Corn, Oven.CookingState.Cooking, ItemType.None, true,
			Oven.CookingState.Done, ItemType.None, 1, Oven.CookingState.NotCooking, ItemType.BakedCorn }, seen);
		// the peppermint collected stays in the goods through the cooking
		Assert.Equal(1, Control.GetPlayer().GetInventory().GetAmount(ItemType.Peppermint));
		// the first baked corn brings the merchant new goods (BaseFFYLChapter.OnUpgradeBuilt): carrot seeds and the golden hoe
		Inventory merchant = GameObject.Find("Merchant").GetComponent<Inventory>();
		Assert.Equal(10, merchant.GetAmount(ItemType.SEED_CARROT));
		Assert.Equal(1, merchant.GetAmount(ItemType.TOOL_HOE_GOLDEN));
	}

	// the craftsman builds the juicer too (it costs the three wood of the farm's stump, struck with the farm's axe), the merchant
	// sells an apple for the three stones lying on the farm; a customer pays with a used glass, which the player washes into an
	// empty one; without electricity the juicer turns the player down; with it, the apple and the glass make apple juice, picked up
	[Fact]
	public void JuicerMakesAGlassOfJuice()
	{
		List<object> seen = new List<object>();
		Func<Juicer> juicer = () => GameObject.Find("Apple Juicer").GetComponent<Juicer>();
		// each call adds three: juicing, a finished glass, what the hand holds
		Func<string> state = () => { seen.Add(juicer().IsJuicing()); seen.Add(juicer().HasFinishedGlass()); seen.Add(Control.GetPlayer().GetObjectInHandType()); return "frames 1"; };
		string[] goods = null;
		// besides the default gathering: the stones for the apple and the stump's wood for the
		// juicer
		object[] gather = { Stored("Scrap_Stew(Clone)"), Stored("StoneTop(Clone)"), Start.On("object", "Stone(Clone)"), "frames 90", Start.On("object", "Axe"), "frames 150", Start.On("object", "Stump"), "frames 240" };
		new Start().Here(Built(gather, "UPGRADE_KITCHEN", "UPGRADE_SEATS", "UPGRADE_APPLE_JUICER"),
			Start.On("object", "Merchant"), "frames 400", Start.On("texture", "Stone"), "frames 2", Start.On("texture", "Stone"), "frames 2", Start.On("texture", "Stone"), "frames 2",
			Start.On("texture", "Apple"), "frames 2", Start.On("button", "Make offer"), "frames 5", Start.On("button", "Leave"), "frames 30",
			"key LeftShift+LeftControl+F5", "frames 2", UsedGlassPaid(), TakenOut("UsedGlass"),
			Start.On("object", "WashingPan"), "frames 300", "key I", "frames 2", Start.Look(() => goods = GUI.HostDrawnLines().ToArray()), "key I",
			// electricity: the treadmill's zombie makes it, but the treadmill waits for the professor (87 dishes) and the laboratory (coins)
			Start.On("object", "Apple Juicer"), "frames 240", state, Give(ItemType.Electricity), Start.On("object", "Apple Juicer"), "frames 30", state,
			"frames 300", state, Start.On("object", "Apple Juicer"), "frames 30", state);

		// the goods read after the washing: the used glass became an empty one
		Assert.NotNull(Start.Find(goods, "texture", "EmptyGlass"));
		Assert.Null(Start.Find(goods, "texture", "UsedGlass"));
		// turned down without electricity; juicing with it; after 300 frames a finished glass;
		// taken, it is the apple juice in hand
		Assert.Equal(new object[] { false, false, ItemType.None, true, false, ItemType.None, false, true, ItemType.None, false, false, ItemType.AppleJuice }, seen);
		Assert.Equal(0, Control.GetPlayer().GetInventory().GetAmount(ItemType.Apple));
		// the apple and the empty glass both went into the juice
		Assert.Equal(0, Control.GetPlayer().GetInventory().GetAmount(ItemType.EmptyGlass));
	}

	// customers called (the developer mode's key J) and their orders accepted until one carries a used glass: the player asks
	// for it with his order (it is worth nothing to him, so the offer stands)
	private static IEnumerable<object> UsedGlassPaid()
	{
		BaseNpc customer = null;
		List<BaseNpc> asked = new List<BaseNpc>();
		bool carries = false, paid = false;
		// once the glass is paid, every later step of the rounds gives "#" in place of its own
		Func<Func<string>, Func<string>> unpaid = line => () => paid ? "#" : line();
		// Enqueued skips the customers asked already, so each round asks someone new; paid ends
		// the wait at once
		object[] one = { unpaid(() => "key J"), GameTests.Until(() => paid || (customer = Enqueued(asked.ToArray())) != null, 150),
			unpaid(() => { asked.Add(customer); return StoryTests.ClickObject(() => customer.gameObject)(); }), unpaid(() => "frames 150"),
			unpaid(() => (carries = customer.GetInventory().GetAmount(ItemType.UsedGlass) > 0) ? Start.On("texture", "UsedGlass")() : Start.On("button", "Accept")()),
			unpaid(() => "frames 5"), unpaid(() => { if(!carries) return "frames 30"; paid = true; return Start.On("button", "Make offer")(); }) };
		// the restaurant's four chairs
		return new object[] { Enumerable.Repeat(one, 4), "frames 150" };
	}

	// the restaurant open (the craftsman built kitchen and seats; before, the player gathered the peppermint, grew and stored two corn
	// and learned the baked corn), a customer comes, queues; the player puts the baked corn on with the stored corn (the inventory's
	// key I: a seated customer waits a minute, the time it cooks), the customer orders in the trade dialog (accepted), sits; a second one
	// (the developer mode's key J) is declined: he goes, and his order (a recipe) stays out of the player's goods (the second, as an order
	// taken counts as a dish accepted, and customers then want a drink too, which this test does not make); the player takes the baked
	// corn the first ordered out of the oven and serves it (a dish accepted), he leaves; the player takes the used plate from the
	// table, washes it and sits down
	[Fact]
	public void CustomerQueuesOrdersIsServedAndLeavesThePlateIsWashed()
	{
		List<object> seen = new List<object>();
		BaseNpc customer = null, declined = null;
		// the first customer's state at each call
		Func<string> state = () => { seen.Add(customer.State); return "frames 1"; };
		string[] screen = null;
		Func<string> dialog = () => { screen = GUI.HostDrawnLines().ToArray(); return "frames 1"; };
		// both harvested corn are stored, as Cooking takes two out of the goods
		object[] gather = { Stored("Scrap_Stew(Clone)"), Stored("StoneTop(Clone)"), Start.On("object", "Peppermint"), "frames 150", RipeCorn, HarvestedCorn(30), HarvestedCorn(31), Learned };
		// fast forward only until the first customer queues, then back to normal speed
		new Start().Here(Built(gather, "UPGRADE_KITCHEN", "UPGRADE_SEATS"), Start.On("texture", "Forward"),
			GameTests.Until(() => (customer = Enqueued()) != null, 400), Start.On("texture", "Play"), Cooking, "frames 450",
			state, Start.On("object", "Customer"), "frames 150", dialog, Start.On("button", "Accept"), "frames 150", state,
			Start.Look(() => seen.Add(GameState.DishesAccepted)), "key LeftShift+LeftControl+F5", "frames 2", "key J", GameTests.Until(() => (declined = Enqueued()) != null, 400),
			StoryTests.ClickObject(() => declined.gameObject), "frames 150", Start.On("button", "Decline"), "frames 150",
			Start.Look(() => seen.Add(Control.GetPlayer().GetInventory().GetItems().ContainsKey(declined.WantsFoodType + 2999))),
			TakenCooked, Start.Look(() => seen.Add(Control.GetPlayer().GetObjectInHandType())),
			StoryTests.ClickObject(() => customer.gameObject), "frames 120", state, GameTests.Until(() => customer.State == BaseNpc.CustomerState.Leaving, 120), state, "frames 60",
			Start.On("object", "UsedDish(Clone)"), "frames 150", Start.Look(() => seen.Add(Control.GetPlayer().GetObjectInHandType())), Start.On("object", "WashingPan"), "frames 150",
			// the player sits down on a free chair too
			Start.On("object", "Chair"), "frames 150", "screen");

		Assert.NotNull(Start.Find(screen, "button", "Decline"));
		// queued; seated after the order; one dish accepted; the declined order not in the goods;
		// the baked corn taken out; eating once served; leaving; the used plate picked up
		Assert.Equal(new object[] { BaseNpc.CustomerState.Enqueued, BaseNpc.CustomerState.Sitting, 1, false, ItemType.BakedCorn, BaseNpc.CustomerState.Eating,
			BaseNpc.CustomerState.Leaving, ItemType.UsedDish }, seen);
		// the plate washed in the pan goes into the goods, leaving the hand empty
		Assert.Equal(1, Control.GetPlayer().GetInventory().GetAmount(ItemType.Plate));
		Assert.Equal(ItemType.None, Control.GetPlayer().GetObjectInHandType());
		// the customer's chair is free again since his used plate was taken
		Assert.Equal(4, ((List<Chair>)typeof(RestaurantQueue).GetField("AvailableChairs", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(GameObject.Find("Restaurant").GetComponent<RestaurantQueue>())).Count);
		// the player stands exactly where a chair stands
		Assert.Contains(GameObject.FindObjectsOfType<Chair>(), chair => chair.transform.position == Control.GetPlayer().transform.position);
	}

	// the first tent built by the craftsman (it costs the wrench the endless game leaves far down the farm, taken to the storage);
	// a minion comes (the endless game sends one after 15 dishes: here the developer mode's key M) and is hired into the tent;
	// in his menu he is set to cook: while the player walks off and back to take back the baked corn he started at the oven (a
	// right click) and to cook there (a click, his last step), the minion leaves the oven to him and fetches no corn for it; set to
	// farm, he harvests the corn the player grew into the farm's crate and carries it to the storage; the night he spends at his
	// tent, in the morning he wants a dish and eats the one the player brings him
	[Fact]
	public void MinionIsHiredWorksTheFieldsAndIsFed()
	{
		Minion minion = null;
		List<string[]> menus = new List<string[]>();
		List<object> seen = new List<object>();
		// the minion's menu: the buttons whose rect starts at x 730, one list per call
		Func<string> menu = () => { menus.Add(GUI.HostDrawnLines().Where(l => l.StartsWith("button 730")).ToArray()); return "frames 1"; };
		Func<BaseCharacter> character = () => minion.GetComponent<BaseCharacter>();
		ItemType wanted = ItemType.None;
		bool fetched = false;
		object[] wrench = { Start.On("object", "Peppermint"), "frames 150", RipeCorn, HarvestedCorn(30), Learned,
			Scrolled(new Vector3(47, 0, 15)), Start.On("object", "Scrap_Wrench(Clone)"), GameTests.Until(() => Control.GetPlayer().GetObjectInHandType() == ItemType.Scrap_Wrench, 150),
			Scrolled(new Vector3(28, 0, 52)), Start.On("object", "Player Storage"), GameTests.Until(() => Control.GetPlayer().GetInventory().GetAmount(ItemType.Scrap_Wrench) == 1, 150) };
		// the developer mode is switched on first, as its key M sends the minion
		new Start().Here(Built(wrench, "UPGRADE_TENT1"), "key LeftShift+LeftControl+F5", "frames 2", "key M", "frames 2", Scrolled(new Vector3(46, 0, 48)),
			Start.Look(() => minion = GameObject.FindObjectOfType<Minion>()), GameTests.Until(() => minion.transform.position == new Vector3(56, 0, 41)), Start.On("object", "Minion"), "frames 20",
			Start.On("object", "Minion"), "frames 2", menu, OnRow("Work in the kitchen", null), "frames 2", menu, Start.On("button", "CloseButton"),
			Start.On("object", "Oven"), GameTests.Until(() => GUI.HostDrawnLines().Any(l => l.EndsWith(" Baked corn"))), OnRow("Baked corn", "Cook"), "frames 10",
			GameTests.ClickCell(62, 38), () => Start.On("object", "Oven")().Replace("click", "rclick"), Start.On("object", "Oven"), GameTests.Until(() => !Control.GetPlayer().GetTaskQueue().GetTasks().Any(t => t is CookItemTask)
				|| (fetched |= character().GetTaskQueue().GetTasks().Any(t => t is TakeFromStorageTask))), Start.Look(() => Assert.False(fetched, "the minion fetches corn")),
			Scrolled(new Vector3(54, 0, 33)), Start.On("object", "Minion"), "frames 2", OnRow("Work on the fields", null), "frames 2", menu,
			Start.On("button", "CloseButton"), GameTests.Until(() => character().GetTaskQueue().GetCurrentTask() is StoreTask, 100),
			Start.Look(() => { seen.Add(character().GetObjectInHandType()); seen.Add(character().ObjectInHand.GetComponent<Crate>().GetItems().Contains(ItemType.Corn)); }),
			// the night and the morning in fast forward
			Start.On("texture", "Forward"), GameTests.Until(() => minion.WantsFoodType != ItemType.None, 600), Start.On("texture", "Play"), Start.Look(() => wanted = minion.WantsFoodType),
			// the baked corn he wants cooked with the player's corn and his
			Scrolled(new Vector3(46, 0, 48)), Cooked, Scrolled(new Vector3(54, 0, 33)), Start.On("object", "Minion"), "frames 150",
			Start.Look(() => { seen.Add(minion.WantsFoodType); seen.Add(character().GetObjectInHandType()); seen.Add(Control.GetPlayer().GetObjectInHandType()); }));

		Assert.Equal(GameObject.Find("Tent 1").GetComponent<Tent>(), minion.GetHomeTent());
		Assert.Equal(minion.GetComponent<BaseCharacter>(), minion.GetHomeTent().GetInhabitant());
		// the marked work: fields, kitchen, fields
		Assert.Equal(new[] { "CloseButton", "RadioButton", "CloseButton" }, menus.Select(lines => lines[0].Split(' ')[2]));
		// the corn harvested into the crate on the way to the storage; the dish he wanted served: no more wish, it is in his hand
		Assert.Equal(ItemType.BakedCorn, wanted);
		// the crate in his hand with the corn in it; after serving, no wish, the dish in his hand
		// and the player's hand empty
		Assert.Equal(new object[] { ItemType.Crate, true, ItemType.None, wanted, ItemType.None }, seen);
	}

	// a customer comes and orders a dish and a drink (the drinks come when three dishes were accepted: here the developer
	// mode's key T three times), he is served the dish, which stands at his chair while he waits for his drink: after a minute
	// at the table he leaves; after four minutes it decays into an empty dish; the player can take it, and taken it holds the chair
	// no longer
	[Fact]
	public void PlateLeftOnATableDecaysAndLetsItsChairGo()
	{
		BaseNpc customer = null;
		Plate plate = null;
		List<object> seen = new List<object>();
		// three times key T counts three dishes, so the customer wants a drink too; his dish is
		// made at (53, 44) and marked cooked as the oven does, and the three tries to take it stop
		// once the hand holds something
		new Start().Here(Built(null, "UPGRADE_KITCHEN", "UPGRADE_SEATS"), "key LeftShift+LeftControl+F5", "frames 2", "key T", "frames 2", "key T", "frames 2", "key T", "frames 2",
			Start.On("texture", "Forward"), GameTests.Until(() => (customer = Enqueued()) != null, 400),
			Start.On("object", "Customer"), "frames 150", Start.On("button", "Accept"), "frames 150",
			// his dish stands beside the tables, as the oven makes it: this test is about its decay (the customer's test cooks it)
			Start.Look(() => (plate = Control.GetItemManager().CreateItem(customer.WantsFoodType, 53, 44).GetComponent<Plate>()).OnWasCooked()), "frames 1",
			() => Start.On("object", customer.WantsFoodType + "(Clone)")(), "frames 120", Start.On("object", "Customer"), "frames 120",
			Start.Look(() => { seen.Add(customer.WantsDrinkType != ItemType.None); seen.Add(customer.State); seen.Add(plate.IsDecayed()); }),
			GameTests.Until(() => plate.IsDecayed(), 300), Start.Look(() => { seen.Add(plate.tag); seen.Add(plate.GetChair() != null); seen.Add(customer.State); }),
			Start.On("texture", "Play"), Enumerable.Repeat(new object[] { (Func<string>)(() => Control.GetPlayer().ObjectInHand != null ? "#" : StoryTests.ClickObject(() => plate.gameObject)()),
				GameTests.Until(() => Control.GetPlayer().ObjectInHand != null, 30) }, 3));

		// before the decay: a drink still wanted, sitting, the plate whole; after: tagged
		// EmptyDish, still holding its chair, the customer leaving
		Assert.Equal(new object[] { true, BaseNpc.CustomerState.Sitting, false, "EmptyDish", true, BaseNpc.CustomerState.Leaving }, seen);
		Assert.Equal(plate.GetComponent<HandHeldObject>(), Control.GetPlayer().ObjectInHand);
		// taken into the hand, the plate holds its chair no longer
		Assert.Null(plate.GetChair());
	}
}
