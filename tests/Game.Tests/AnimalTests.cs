using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The animals of the farm: the cow, the chickens, the feeding trough and the treadmill.
public class AnimalTests
{
	private static Cow TheCow()
	{
		return (Cow)UnityEngine.Object.FindObjectOfType(typeof(Cow));
	}

	// the prologue's cow has no milk: a click makes the player talk to her, which makes her a little happier each time
	// while her milk slowly goes down, until she has enough to be milked: the milk goes into the player's hand
	[Fact]
	public void ClickingTheCowTalksToHerUntilSheHasMilkEnoughAndThenMilksHer()
	{
		List<float> milk = new List<float>();
		List<ItemType> hand = new List<ItemType>();
		// Each look records the cow's milk and the hand's item, then lets one frame pass. Twelve
		// looks run in all: milk[0] after the first click, milk[1] to milk[10] after each talk,
		// milk[11] after the last click.
		Func<string> look = () => { milk.Add(TheCow().GetMilkLevel()); hand.Add(Control.GetPlayer().GetObjectInHandType()); return "frames 1"; };
		object[] talk = { Start.On("object", "Cow(Clone)"), "frames 75", look };
		new Start().Here(GameTests.ToFarm(story: true), GameTests.AfterOpening, Start.On("object", "Cow(Clone)"), "frames 150", look,
			Enumerable.Repeat(talk, 10), Start.On("object", "Cow(Clone)"), "frames 150", look);

		// talked to, not milked: a little milk that goes down again until the next talk
		Assert.InRange(milk[0], 0.045f, 0.05f);
		// This is the net gain of one talk, measured after the 75 frames in which the milk goes
		// down again.
		Assert.InRange(milk[1] - milk[0], 0.04f, 0.0475f);
		Assert.True(milk[10] >= TheCow().MilkNeededForMilking, string.Join(" ", milk));
		// Looks 0 to 10 all come before the milking click, so none of them may show milk in the
		// hand.
		Assert.DoesNotContain(ItemType.Milk, hand.Take(11));
		// milked: her milk is gone, five milk in the hand
		Assert.Equal(0f, milk[11]);
		Assert.Equal(ItemType.Milk, hand[11]);
		Assert.Equal(5, Control.GetPlayer().ObjectInHand.GetComponent<Collectable>().Amount);
	}

	// fast forward; the mouse moves now and then, or the game would pause itself
	private static object[] Minutes(int looks, Func<string> look)
	{
		// There are looks / 2 repeats of two looks each, so an odd count loses one: Minutes(5)
		// gives four looks. The y alternates between 100 and 101, so every look follows a real
		// mouse move.
		return new object[] { Start.On("texture", "Forward"), Enumerable.Repeat(new object[] { "move 100 100", look, "move 100 101", look }, looks / 2) };
	}

	// the camera dragged with the middle button
	private static object[] Drag(int x, int y)
	{
		Func<string> down = () => { Input.HostButton(2, true); return "move 960 540"; };
		Func<string> up = () => { Input.HostButton(2, false); return "frames 1"; };
		// The middle button goes down at the screen's centre, moves half the way, then the whole
		// way, and is released. Drag(-800, 0) moves x from 960 to 560 to 160.
		return new object[] { down, "move " + (960 + x / 2) + " " + (540 + y / 2), "move " + (960 + x) + " " + (540 + y), up, "frames 1" };
	}

	// fast forward until the game shows what is waited for (at most the given frames); the mouse moves now and then, or the game
	// would pause itself
	private static object[] Wait(Func<bool> done, int frames)
	{
		int moves = 0;
		// There are frames / 10 steps sharing one delegate, so moves counts across all of them.
		// Every other step moves the mouse and the rest wait 20 frames: Wait(GrasGrown, 1500)
		// gives 150 steps, of which 75 wait, 1500 frames at most. Once done holds, each remaining
		// step returns "#" instead of waiting. Play then restores normal speed.
		return new object[] { Start.On("texture", "Forward"), Enumerable.Repeat<Func<string>>(() => done() ? "#" : moves++ % 2 == 0 ? "move 100 " + (100 + moves % 4) : "frames 20", frames / 10),
			Start.On("texture", "Play") };
	}

	private static bool GrasGrown()
	{
		// This is the cell the seeds were sown on in CowFromTheDeed.
		BasePlant gras = Control.GetTerrain().GetSoil(new Vector3(35, 0, 36)).GetPlant();
		return gras != null && gras.GetComponent<NormalPlant>().IsFullyGrown();
	}

	// the cow as the player of an endless game gets her: gras is sown where she will live; the wrench, the stew and the stone slab
	// the game leaves on the farm are stored; the coop is built for the stump's wood, the trough for the stone's stones; the gras,
	// grown, is cut (it flies into the store the trough feeds from); the cow's deed is bought for the stored goods, and the view
	// goes back to the farm
	private static object[] CowFromTheDeed()
	{
		// toWrench and back are mirror drags, so the view ends where it started.
		object[] toWrench = { Drag(-800, 0), Drag(-800, 0), Drag(-800, 0), Drag(0, -400) };
		object[] back = { Drag(0, 400), Drag(800, 0), Drag(800, 0), Drag(800, 0) };
		return new object[] { GameTests.ToFarm(story: false), "frames 30",
			"key Alpha1", "frames 20", GameTests.ClickCell(35, 36), GameTests.ClickCell(35, 36), "frames 120", Start.On("object", "Gras Seeds"), "frames 120", GameTests.ClickCell(35, 36), "frames 120",
			toWrench, Start.On("object", "Scrap_Wrench(Clone)"), "frames 300", back, Start.On("object", "Player Storage"), "frames 300",
			Start.On("object", "Scrap_Stew(Clone)"), "frames 60", Start.On("object", "Player Storage"), "frames 80",
			Start.On("object", "StoneTop(Clone)"), "frames 60", Start.On("object", "Player Storage"), "frames 80",
			Start.On("object", "Axe"), "frames 150", Start.On("object", "Stump"), "frames 240",
			Start.On("object", "Hammer"), "frames 150", Start.On("object", "Stone"), "frames 240",
			Wait(GrasGrown, 1500), Start.On("object", "Scythe"), "frames 150", GameTests.ClickCell(35, 36), "frames 120",
			ToCraftsman, Start.On("object", "Craftsman"), Until("texture", "UPGRADE_CHICKEN_COOP", 900), Start.On("texture", "UPGRADE_CHICKEN_COOP"), "frames 200",
			Start.On("object", "Craftsman"), Until("texture", "UPGRADE_COW_TROUGH", 900), Start.On("texture", "UPGRADE_COW_TROUGH"), "frames 200",
			Start.On("object", "Merchant"), "frames 400", Start.On("texture", "Scrap_Stew"), "frames 2", Start.On("texture", "StoneTop"), "frames 2", Start.On("texture", "Scrap_Wrench"), "frames 2",
			Start.On("texture", "DEED_COW_TROUGH"), "frames 2", Start.On("button", "Make offer"), "frames 5", Start.On("button", "Leave"), "frames 30",
			"move 0 540", "frames 20", "move 100 1079", "frames 15", "move 960 540", "frames 10" };
	}

	// the endless game's farm scrolled to the right and up, where the craftsman stands (and the merchant below him)
	private static readonly string[] ToCraftsman = { "move 1919 540", "frames 20", "move 1500 0", "frames 15", "move 960 540", "frames 10" };

	// waits (at most the given frames) until the screen shows that element
	private static IEnumerable<Func<string>> Until(string kind, string text, int frames)
	{
		// This makes frames / 10 checks of the drawn lines and the visible objects, each waiting
		// 10 frames until the element is found.
		return Enumerable.Repeat<Func<string>>(() => Start.Find(GUI.HostDrawnLines().Concat(Scenes.VisibleObjects()).ToArray(), kind, text) != null ? "#" : "frames 10", frames / 10);
	}

	// the cow the deed brought grazes the gras that grew again beside her, and when she is hungry eats the gras the player
	// stored at the trough; her overlay shows her milk
	[Fact]
	public void TheCowGrazesAndEatsTheStoredGrasAtTheTrough()
	{
		List<Tuple<string, float, int>> seen = new List<Tuple<string, float, int>>();
		List<bool> overlay = new List<bool>();
		Func<string> look = () =>
		{
			BaseTask task = TheCow().GetTaskQueue().GetCurrentTask();
			// Item1 is the cow's current task, or "" when she has none. Item2 is her milk and
			// Item3 the gras in the player's inventory.
			seen.Add(Tuple.Create(task == null ? "" : task.GetType().Name, TheCow().GetMilkLevel(), Control.GetPlayer().GetInventory().GetAmount(ItemType.Gras)));
			overlay.Add(Start.Find(GUI.HostDrawnLines().ToArray(), "texture", "MilkBackground") != null && Start.Find(GUI.HostDrawnLines().ToArray(), "texture", "MilkOverlay") != null);
			return "frames 20";
		};
		new Start().Here(CowFromTheDeed(), Minutes(160, look));

		int grazing = seen.FindIndex(look => look.Item1 == "EatGrasTask"), fed = seen.FindIndex(look => look.Item1 == "EatAtThroughTask");
		Assert.True(grazing >= 0 && fed > grazing, string.Join(", ", seen));
		// the gras gave a quarter of her milk (a little of it is gone again), the trough's gras half of it, and the store is empty
		Assert.InRange(seen[seen.FindIndex(grazing, look => look.Item1 != "EatGrasTask")].Item2, 0.24f, 0.25f);
		// This is the look just before she starts eating at the trough.
		Assert.Equal(1, seen[fed - 1].Item3);
		int done = seen.FindIndex(fed, look => look.Item1 != "EatAtThroughTask");
		Assert.InRange(seen[done].Item2 - seen[fed - 1].Item2, 0.45f, 0.5f);
		Assert.Equal(0, seen[done].Item3);
		Assert.Contains(overlay, drawn => drawn);
	}

	// the player, waiting beside the trough, takes its gras out of its storage while the hungry cow is on her way: she finds it
	// empty, shows a cross, gets no milk, and stays away from the empty trough
	[Fact]
	public void AHungryCowFindingTheTroughEmptyShowsACrossAndStaysAway()
	{
		float milkWhenTaken = -1, milkWhenRefused = -1;
		int tripsAfterwards = 0;
		Func<string> look = () =>
		{
			bool eating = TheCow().GetTaskQueue().GetCurrentTask() is EatAtThroughTask;
			if(milkWhenTaken < 0 && eating)
			{
				milkWhenTaken = TheCow().GetMilkLevel();
				// the trough's own "Storage" (the other storages' names end alike)
				return Start.Click(Scenes.VisibleObjects().Where(line => line.Split(' ', 3)[2] == "Storage").ToArray(), "object", "Storage");
			}
			// Milk is taken at the first cross after the gras was removed. After that, any look
			// that finds her eating at the trough counts, so one trip may add several. Only zero
			// matters.
			if(milkWhenTaken >= 0 && milkWhenRefused < 0 && Start.Find(GUI.HostDrawnLines().ToArray(), "texture", "CrossImage") != null)
				milkWhenRefused = TheCow().GetMilkLevel();
			else if(milkWhenRefused >= 0 && eating)
				tripsAfterwards++;
			return "frames 10";
		};
		new Start().Here(CowFromTheDeed(), GameTests.ClickCell(31, 41), "frames 60", Minutes(300, look));

		Assert.True(milkWhenRefused >= 0 && milkWhenRefused <= milkWhenTaken, milkWhenTaken + " " + milkWhenRefused);
		Assert.Equal(0, tripsAfterwards);
		Assert.Equal(ItemType.Gras, Control.GetPlayer().GetObjectInHandType());
		Assert.Equal(0, Control.GetPlayer().GetInventory().GetAmount(ItemType.Gras));
		Assert.True(GameObject.Find("Feeding Trough Preface").GetComponent<FeedingTrough>().IsPositionAvailable());
	}

	// a chicken comes with the chicken coop's deed: the craftsman builds the coop for the stump's wood, the merchant then sells
	// the deed (paid with the stew and the stone slab the endless game leaves on the farm), and the chicken strolls about her
	// place on the farm and lays an egg now and then
	[Fact]
	public void ChickensWanderAboutTheFarmAndLayEggs()
	{
		Chicken chicken = null;
		HashSet<Vector3> at = new HashSet<Vector3>();
		// The chicken exists only after the deed is used, so it is looked up at the first look.
		// Vector3 hashes by exact Equals, not by the 1e-5 tolerance of ==, so even tiny moves
		// count as new positions.
		Func<string> look = () => { chicken = chicken ?? UnityEngine.Object.FindObjectOfType<Chicken>(); at.Add(chicken.transform.position); return "frames 50"; };
		new Start().Here(GameTests.ToFarm(story: false), "frames 30",
			Start.On("object", "Scrap_Stew(Clone)"), "frames 60", Start.On("object", "Player Storage"), "frames 80",
			Start.On("object", "StoneTop(Clone)"), "frames 60", Start.On("object", "Player Storage"), "frames 80",
			Start.On("object", "Axe"), "frames 150", Start.On("object", "Stump"), "frames 240",
			ToCraftsman, Start.On("object", "Craftsman"), Until("texture", "UPGRADE_CHICKEN_COOP", 900), Start.On("texture", "UPGRADE_CHICKEN_COOP"), "frames 200",
			Start.On("object", "Merchant"), "frames 400", Start.On("texture", "Scrap_Stew"), "frames 2", Start.On("texture", "StoneTop"), "frames 2",
			Start.On("texture", "DEED_CHICKEN_COOP"), "frames 2", Start.On("button", "Make offer"), "frames 5", Start.On("button", "Leave"), "frames 30",
			Minutes(20, look));

		Assert.True(at.Count >= 5, string.Join(" ", at));
		// Every position seen stays within 5 of (45, 36) in both x and z.
		Assert.All(at, position => Assert.True(Mathf.Abs(position.x - 45) <= 5 && Mathf.Abs(position.z - 36) <= 5, position.ToString()));
		// Single also asserts that exactly one egg exists.
		HandHeldObject egg = ((HandHeldObject[])UnityEngine.Object.FindObjectsOfType(typeof(HandHeldObject))).Single(item => item.ItemType == ItemType.Egg);
		Assert.True(Vector3.Distance(egg.transform.position, new Vector3(45, 0, 36)) < 8);
		// the deed was used up
		Assert.Equal(0, Control.GetPlayer().GetInventory().GetAmount(ItemType.DEED_CHICKEN_COOP));
		Assert.Equal(0, Control.GetPlayer().GetInventory().GetAmount(ItemType.Scrap_Stew));
	}

	// the professor moved in (TradingTests); ten minutes after the bench he goes to the woods (meanwhile he works, where his walks
	// lead is noted) and then needs a zombie: the craftsman builds the treadmill
	private static object[] TreadmillBuilt(List<Vector3> walks)
	{
		// TargetPosition is not public, so it is read by reflection. Renaming the field breaks
		// this silently at run time.
		Func<string> note = () => { walks.AddRange(TradingTests.TheProfessor().GetComponent<BaseCharacter>().GetTaskQueue().GetTasks().OfType<GotoTask>().Select(task =>
			(Vector3)typeof(GotoTask).GetField("TargetPosition", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(task))); return null; };
		return new object[] { TradingTests.ProfessorMovedIn(), TradingTests.Fast(() => TradingTests.TheProfessor().DoesNeedZombie(), 600, note),
			TradingTests.Scrolled(56, 45), TradingTests.Crafted("UPGRADE_TREADMILL") };
	}

	// the treadmill the craftsman built beside the professor: its corn lures a zombie coming for the player onto it, where
	// the zombie runs and makes the electricity the juicers need
	[Fact]
	public void TheTreadmillsCornLuresAZombieWhoseRunningMakesElectricity()
	{
		int electricityBefore = -1;
		List<Vector3> walks = new List<Vector3>();
		// This is set only by the first look, before the player reaches the treadmill.
		Func<string> look = () => { if(electricityBefore < 0) electricityBefore = Control.GetPlayer().GetInventory().GetAmount(ItemType.Electricity); return "frames 50"; };
		// the professor come and the treadmill built when he needs a zombie; a zombie out of the woods: the developer mode's key (or the
		// night's, when the building ran into the evening); the player walks to the treadmill and waits until one treads
		new Start().Here(TreadmillBuilt(walks), "key Z", "frames 1", TradingTests.Scrolled(60, 18), GameTests.ClickCell(60, 18), look, Start.On("texture", "Forward"),
			GameTests.Until(() => GameObject.FindGameObjectWithTag("Laufband").GetComponent<Treadmill>().GetTreadingZombie() != null, 400), "frames 100");

		Treadmill treadmill = GameObject.FindGameObjectWithTag("Laufband").GetComponent<Treadmill>();

		Assert.Equal(GameObject.Find("Tent 4").GetComponent<Tent>(), TradingTests.TheProfessor().GetHomeTent());
		// at work he walked about the free ground by his bench too, besides the bench, the water and the treadmill's place
		Assert.Contains(walks, at => at.z >= 14 && at.z <= 24 && !new[] { new Vector3(64, 0, 17), new Vector3(65, 0, 18), new Vector3(63, 0, 15) }.Contains(at) && !AStar.Instance.IsPositionBlocked(at));
		Assert.True(treadmill.GetComponent<Upgrade>().GetWasUpgraded());
		Assert.Equal(0, electricityBefore);
		// the lured one: key Z's, or the night's when the building ran into the night
		Zombie zombie = treadmill.GetTreadingZombie();
		Assert.NotNull(zombie);
		// Assert.Equal uses Equals, so the y of 0.6f must match exactly, with no tolerance.
		Assert.Equal(new Vector3(63, 0.6f, 13), zombie.transform.position);
		Assert.Equal(1, Control.GetPlayer().GetInventory().GetAmount(ItemType.Electricity));
		Assert.False(GameObject.Find("Mais_Fruit_UV").GetComponent<Collider>().enabled);
	}
}
