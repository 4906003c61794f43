using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Dialogs, trading with the merchant, the craftsman's upgrades and the professor, played from the start.
public class TradingTests
{
	// what the dialog shows this frame: the current event's type (or "-" outside a dialog) and the figures in the dialog view
	private static string DialogState()
	{
		// Outside a dialog the result is "-"; inside, it is the event type and the figure count,
		// e.g. "Text 2".
		if(GameState.Mode != GameMode.Dialog)
			return "-";
		DialogEvent current = Dialog.GetControl().GetCurrentEvent();
		return (current == null ? "none" : current.Type.ToString()) + " " + Figures().Count();
	}

	// the figures moved into the dialog view (children of the dialog camera beside its fade plane), by their side
	private static IEnumerable<float> Figures()
	{
		// FadeOutPlane is a child of the camera, not a figure. x is local, so the two sides read
		// -2.9 and 2.9.
		return GameObject.Find("Camera Dialog").transform.Cast<Transform>().Where(t => t.name != "FadeOutPlane").Select(t => t.localPosition.x);
	}

	/// <summary>
	/// The mentor's welcome: both figures move in, the text stands until Space on its 45th frame,
	/// then they move out.
	/// </summary>
	[Fact]
	public void MentorsDialogMovesTheFiguresInWaitsForItsTimeAndIsSkippedBySpace()
	{
		List<string> seen = new List<string>();
		List<float> figures = new List<float>();
		int textFrames = 0;
		// each frame: what the dialog shows; Space once the text has stood for 45 frames (1.5 s of its 3 s)
		Func<string> frame = () =>
		{
			seen.Add(DialogState());
			if(seen.Last().StartsWith("Text"))
			{
				textFrames++;
				// The figures are read on the 10th text frame, once the moves in are done.
				if(textFrames == 10)
					figures.AddRange(Figures());
				// After the Space textFrames never grows past 45, so the asserted 45 also shows
				// that the text ended on that key.
				if(textFrames == 45)
					return "key Space";
			}
			return "frames 1";
		};
		StoryChapter010Preface preface = null;
		string[] screen = null;
		// The screen is read between the two runs of 60 frames, while the text stands.
		new Start().Here(GameTests.ToFarm(story: true), GameTests.AfterOpening,
			Start.Look(() => preface = (StoryChapter010Preface)Control.GetStoryteller().CurrentChapter), Start.On("object", "Mentor"),
			Enumerable.Repeat(frame, 60), Start.Look(() => screen = GUI.HostDrawnLines().ToArray()), Enumerable.Repeat(frame, 60));

		// the text under the dialog's key, in a bubble of the owner on the right
		Assert.Contains(screen, line => line.StartsWith("label ") && line.EndsWith(" Welcome, neighbour! Go and say hello to the farmer next door."));
		Assert.NotNull(Start.Find(screen, "texture", "ArrowRight"));
		// mentor and player moved in (two figures in the dialog view), the text waited without a click, Space ended it
		List<string> dialog = seen.Where(s => s != "-").Distinct().ToList();
		Assert.Equal(new[] { "MoveIn 1", "MoveIn 2", "Text 2", "MoveOut 2" }, dialog);
		Assert.Equal(45, textFrames);
		// The positions are sorted because the children's order is not fixed.
		Assert.Equal(new[] { -2.9f, 2.9f }, figures.OrderBy(x => x));
		Assert.True(preface.IsDialogFinished(preface.MentorWelcomeNeighbour));
		// The last frame is outside the dialog, and no figure is left in its view.
		Assert.Equal("-", seen.Last());
		Assert.Empty(Figures());
	}

	// the endless game's farm scrolled to the right (the mouse at the screen's right edge), where the merchant stands, and
	// further up (at the top edge), where the craftsman stands and the professor waits for a tent
	private static readonly string[] ToMerchant = { "move 1919 540", "frames 30", "move 960 540", "frames 10" };
	/// <summary>
	/// Right edge for 20 frames, then top edge for 15, then the mouse back in the middle.
	/// </summary>
	private static readonly string[] ToCraftsman = { "move 1919 540", "frames 20", "move 1500 0", "frames 15", "move 960 540", "frames 10" };

	// a click on the first item of that kind the newest trade screen shows on the merchant's side of the table
	private static Func<string> OwnerOffer(string item)
	{
		return () =>
		{
			List<string> lines = GUI.HostDrawnLines().ToList();
			// The last "Offer" label starts the newest trade screen. FindLastIndex gives -1 when
			// there is none, and Skip(-1) then searches every line.
			int offer = lines.FindLastIndex(line => line.StartsWith("label ") && line.EndsWith(" Offer"));
			// First throws when that screen shows no such item.
			return Start.Click(new[] { lines.Skip(offer).First(line => line.StartsWith("texture ") && line.EndsWith(" " + item)) }, "texture", item);
		};
	}

	/// <summary>
	/// A trade with the merchant: one offer refused, one taken, then the player leaves.
	/// </summary>
	[Fact]
	public void MerchantTakesAFairOfferRefusesAGreedyOneAndLeavingEndsTheTrade()
	{
		List<string> scales = new List<string>();
		// The scale is the last drawn line naming " Scale"; its last word is the scale's state.
		Func<string> scale = () => { scales.Add(GUI.HostDrawnLines().Last(line => line.Contains(" Scale")).Split(' ').Last()); return "frames 1"; };
		Inventory player = null, merchant = null;
		GameMode mode = GameMode.Dialog;
		// the stew the endless game leaves on the farm goes into the storage box, that is, into the player's goods
		new Start().Here(GameTests.ToFarm(story: false), "frames 30", GameTests.ClickCell(29, 49), "frames 40", Start.On("object", "Player Storage"), "frames 80",
			ToMerchant, Start.On("object", "Merchant"), "frames 400",
			Start.On("texture", "Scrap_Stew"), "frames 2", scale, Start.On("texture", "Apple"), "frames 2", Start.On("texture", "Apple"), "frames 2", scale,
			Start.On("button", "Make offer"), "frames 5", scale, OwnerOffer("Apple"), "frames 2", scale,
			Start.On("button", "Make offer"), "frames 5", scale,
			Start.Look(() => { player = Control.GetPlayer().GetInventory(); merchant = GameObject.Find("Merchant").GetComponent<Inventory>(); }),
			Start.On("button", "Leave"), "frames 30", Start.Look(() => mode = GameState.Mode));

		// the stew alone, two apples for it (too much: refused, the offer comes back), one apple (fair: taken), the empty table
		Assert.Equal(new[] { "Scale-2_empty", "Scale2", "Scale2", "Scale0_1", "Scale0" }, scales);
		Assert.Equal(1, player.GetAmount(ItemType.Apple));
		Assert.Equal(0, player.GetAmount(ItemType.Scrap_Stew));
		// The merchant holds 49 apples after giving one to the player.
		Assert.Equal(49, merchant.GetAmount(ItemType.Apple));
		Assert.Equal(1, merchant.GetAmount(ItemType.Scrap_Stew));
		Assert.Equal(GameMode.Normal, mode);
	}

	/// <summary>
	/// The craftsman's upgrades: two refused because a requirement is missing, the kitchen built
	/// for the stew.
	/// </summary>
	[Fact]
	public void CraftsmanBuildsWhatIsPaidForAndRefusesWhatIsNot()
	{
		List<string> events = new List<string>();
		Func<string> look = () => { events.Add(DialogState()); return "frames 1"; };
		UpgradeDatabase upgrades = null;
		EndlessChapter chapter = null;
		// the stew goes into the player's goods; the corn cannon needs the slingshot, an item with no Upgrade (a line between them)
		string[] screen = new Start().Here(GameTests.ToFarm(story: false), "frames 30", GameTests.ClickCell(29, 49), "frames 40", Start.On("object", "Player Storage"), "frames 80",
			ToCraftsman, Start.Look(() => Control.GetUpgradeDatabase().GetEntry("ITEM_CORN_CANNON").RequiresUpgrade = "ITEM_SLINGSHOT"), Start.On("object", "Craftsman"), "frames 300", "screen",
			// the seats need the kitchen, the first tent a wrench the player has not; the kitchen costs the stew
			Start.On("texture", "UPGRADE_SEATS"), "frames 2", Start.On("texture", "UPGRADE_TENT1"), "frames 2", look,
			Start.On("texture", "UPGRADE_KITCHEN"), "frames 2", look, "frames 40", look, "frames 160",
			Start.Look(() => { upgrades = Control.GetUpgradeDatabase(); chapter = (EndlessChapter)Control.GetStoryteller().CurrentChapter; }));

		// the tree shows what the endless game allows (no laboratory without the professor)
		foreach(string upgrade in new[] { "KITCHEN", "SEATS", "APPLE_JUICER", "GRAPE_JUICER", "TENT1", "TENT2", "TENT3", "TENT4", "CHICKEN_COOP", "COW_TROUGH", "MILK_MACHINE" })
			Assert.NotNull(Start.Find(screen, "texture", "UPGRADE_" + upgrade));
		// The laboratory bench stays out of the tree.
		Assert.Null(Start.Find(screen, "texture", "UPGRADE_LABORATORY_BENCH"));
		// the refused ones left the menu open; the kitchen was built, paid with the stew, and the chapter gave its seeds and its dialog
		// (the craftsman's figures in view again: the end of the last dialog does not take them away)
		Assert.Equal(new[] { "Craft 2", "MoveOut 2", "Text 2" }, events);
		Assert.True(upgrades.WasUpgraded("UPGRADE_KITCHEN"));
		// The built kitchen is drawn on the farm.
		Assert.True(GameObject.Find("Kitchen").renderer.enabled);
		Assert.False(upgrades.WasUpgraded("UPGRADE_SEATS"));
		Assert.False(upgrades.WasUpgraded("UPGRADE_TENT1"));
		Assert.Equal(0, Control.GetPlayer().GetInventory().GetAmount(ItemType.Scrap_Stew));
		// The chapter's seeds are three cucumber seeds.
		Assert.Equal(3, Control.GetPlayer().GetInventory().GetAmount(ItemType.SEED_CUCUMBER));
		Assert.True(chapter.IsDialogFinished(chapter.CraftsmanKitchenBuilt));
	}

	// the camera scrolled (the mouse at the screen's edges) until that place of the farm is well in view; where the farm's bounds stop
	// the camera, the mouse goes into the nearer corner
	internal static IEnumerable<Func<string>> Scrolled(float x, float z)
	{
		// The camera's position at the last step, zero before the first.
		Vector3 last = Vector3.zero;
		Func<string> edge = () =>
		{
			Vector3 at = Control.GetMainCamera().WorldToScreenPoint(new Vector3(x, 0, z));
			float sx = at.x, sy = Screen.height - at.y;
			// Within 300 px of the left or right edge, 250 of the top or 300 of the bottom, the
			// mouse goes to that edge. Otherwise it goes to (960, 540), which stops scrolling on
			// that axis.
			int mx = sx < 300 ? 0 : sx > Screen.width - 300 ? Screen.width - 1 : 960, my = sy < 250 ? 0 : sy > Screen.height - 300 ? Screen.height - 1 : 540;
			// If only a vertical scroll is wanted and the camera did not move since the last step,
			// the bounds hold it. The mouse then goes into the corner on the target's side.
			if(Control.GetMainCamera().transform.position == last && mx == 960 && my != 540)
				mx = sx < 960 ? 0 : Screen.width - 1;
			last = Control.GetMainCamera().transform.position;
			return "move " + mx + " " + my;
		};
		// 40 rounds of a move and 3 frames, about 120 frames at most. The same two lambdas repeat,
		// so last carries over between rounds, and the mouse ends in the middle.
		return Enumerable.Repeat(new[] { edge, () => "frames 3" }, 40).SelectMany(l => l).Append(() => "move 960 540").Append(() => "frames 10");
	}

	// a click (or right click) where the camera shows that object at the first of these points that nothing nearer covers, or null
	internal static string ClickAt(GameObject go, IEnumerable<Vector3> points, string command = "click")
	{
		// The points are tried in the given order.
		foreach(Vector3 point in points)
		{
			Vector3 at = Control.GetCurrentCamera().WorldToScreenPoint(point);
			RaycastHit hit;
			// The ray must hit go itself: a child's collider or anything in front counts as
			// covering it.
			if(Physics.Raycast(Control.GetCurrentCamera().ScreenPointToRay(at), out hit, 1000, Physics.DefaultRaycastLayers) && hit.collider.gameObject == go)
				return command + " " + Mathf.RoundToInt(at.x) + " " + Mathf.RoundToInt(Screen.height - at.y);
		}
		// Every point is covered.
		return null;
	}

	// a click where the screen shows that figure (its upper body, or lower) and nothing nearer covers it, or null
	private static string ClickOn(Component who)
	{
		Bounds bounds = who.GetComponent<Collider>().bounds;
		// Points at 0.7, 0 and -0.5 of half the height from the center. With center y 1 and
		// extents y 1, that gives 1.7, 1 and 0.5.
		return ClickAt(who.gameObject, new[] { 0.7f, 0f, -0.5f }.Select(up => bounds.center + Vector3.up * bounds.extents.y * up));
	}

	// a click on that figure as soon as the screen shows it so
	internal static IEnumerable<Func<string>> OnFigure(Func<Component> who)
	{
		bool clicked = false;
		// All 100 lines share clicked, so only the first that finds a free point clicks, after up
		// to 300 frames of trying. Each enumeration restarts the iterator with clicked false.
		for(int i = 0; i < 100; i++)
			yield return () =>
		{
			if(clicked)
				return "#";
			string click = ClickOn(who());
			clicked = click != null;
			return click ?? "frames 3";
		};
	}

	// the upgrades built by the craftsman one after the other, each as soon as the player walks again (his dialogs run to their end)
	internal static IEnumerable<object> Crafted(params string[] upgrades)
	{
		Func<bool> walking = () => GameState.Mode == GameMode.Normal;
		// For each upgrade: wait until the player walks, open the craftsman, wait until the
		// upgrade's id is drawn, then click it.
		return upgrades.Select(id => (object)new object[] { GameTests.Until(walking), Start.On("object", "Craftsman"), GameTests.Until(() => GUI.HostDrawnLines().Any(l => l.EndsWith(" " + id))),
			Start.On("texture", id), "frames 30" }).Append(GameTests.Until(walking));
	}

	// The professor comes to an endless farm as the game sends him (EndlessChapter.OnDishCooked): the player takes the wood of so many
	// storm stumps (the axe) and the stones of so many storm stones (the hammer) and stores the wrench the game leaves far down the farm;
	// the craftsman builds the first three tents for it. The dishes are counted by the developer mode's key T (cooking 87 dishes would take
	// hours): after 15, 30 and 70 a minion comes to the restaurant's door and is hired into the next tent by a click, after 87 the professor
	// comes to the door.
	internal static object[] ProfessorCame(int stumps, int stones)
	{
		Vector3 door = new Vector3(56, 0, 41);
		// A newcomer is a minion without a home tent.
		Func<Minion> newcomer = () => UnityEngine.Object.FindObjectsOfType<Minion>().FirstOrDefault(m => m.GetHomeTent() == null);
		// The game runs forward until the newcomer stands exactly on the door cell, then plays on.
		Func<int, object[]> dishes = count => new object[] { Enumerable.Repeat(new[] { "key T", "frames 2" }, count),
			Start.On("texture", "Forward"), GameTests.Until(() => newcomer() != null && newcomer().transform.position == door), Start.On("texture", "Play") };
		// These lines are used three times, and each enumerates OnFigure anew.
		object[] hired = { OnFigure(newcomer), "frames 10" };
		// Dish counts: 15, then 15 + 15 = 30, then 30 + 40 = 70, then 70 + 17 = 87 for the
		// professor.
		return new object[] { GameTests.ToFarm(story: false), "frames 30",
			Start.On("object", "Axe"), "frames 150", Scrolled(16, 34), Enumerable.Repeat(new object[] { Start.On("object", "Storm Stump"), "frames 240" }, stumps),
			Scrolled(22, 51), Start.On("object", "Hammer"), "frames 150", Scrolled(16, 34), Enumerable.Repeat(new object[] { Start.On("object", "Storm Stone"), "frames 240" }, stones),
			Scrolled(47, 15), Start.On("object", "Scrap_Wrench(Clone)"), GameTests.Until(() => Control.GetPlayer().GetObjectInHandType() == ItemType.Scrap_Wrench, 150),
			Scrolled(28, 52), Start.On("object", "Player Storage"), GameTests.Until(() => Control.GetPlayer().GetInventory().GetAmount(ItemType.Scrap_Wrench) == 1, 150),
			Scrolled(56, 45), Crafted("UPGRADE_TENT1", "UPGRADE_TENT2", "UPGRADE_TENT3"),
			"key LeftShift+LeftControl+F5", "frames 2", dishes(15), hired, dishes(15), hired, dishes(40), hired,
			Enumerable.Repeat(new[] { "key T", "frames 2" }, 17), Start.On("texture", "Forward"),
			GameTests.Until(() => GameObject.Find("Professor") != null && GameObject.Find("Professor").transform.position == door), Start.On("texture", "Play") };
	}

	// the professor's intro waits for a click; then, the three tents taken by the minions, he asks for a tent
	[Fact]
	public void ProfessorsIntroWaitsForTheClickThenHeAsksForATent()
	{
		// The professor's intro, then his request once the three tents are taken.
		List<string> seen = new List<string>();
		Func<string> look = () => { seen.Add(DialogState()); return "frames 1"; };
		string[] screen = new Start().Here(ProfessorCame(3, 0), Start.On("object", "Professor"), "frames 300", look,
			"click 960 300", "frames 30", look, Start.On("object", "Professor"), "frames 60", "screen");

		// the minions live in the three tents; his intro stood past its 4 seconds until the click; without a tent he asks for one
		Assert.Equal(new[] { "Tent 1", "Tent 2", "Tent 3" }, UnityEngine.Object.FindObjectsOfType<Minion>().Select(m => m.GetHomeTent().name).OrderBy(n => n));
		Assert.Equal(87, GameState.DishesAccepted);
		// The intro still showed Text after 300 frames; the click ended it.
		Assert.Equal(new[] { "Text 2", "-" }, seen);
		Assert.Contains(screen, line => line.StartsWith("label ") && line.EndsWith(" I'd love to stay, but there is no free tent."));
	}

	// lines that wait in the developer mode's speed 20x (10x at the game's frame rate, as Unity's maximumDeltaTime allows) until the game
	// is so far, doing what the player does meanwhile (or moving the mouse, else the game would pause itself)
	internal static object[] Fast(Func<bool> done, int tries, Func<string> meanwhile)
	{
		// Even tries move the mouse and odd ones wait 10 frames. i = 0 gives "move 100 100", i = 2
		// gives "move 100 102", i = 4 gives "move 100 100" again, so each move differs from the
		// one before.
		return new object[] { "key F8", Enumerable.Range(0, tries).Select<int, Func<string>>(i => () => done() ? "#" : meanwhile() ?? (i % 2 == 0 ? "move 100 " + (100 + i % 4) : "frames 10")), "key F5" };
	}

	internal static Professor TheProfessor()
	{
		return UnityEngine.Object.FindObjectOfType<Professor>();
	}

	// the professor come, the fourth tent and his bench built (wood and stones for them all); his intro clicked on, he moves in
	internal static object[] ProfessorMovedIn()
	{
		// Six stumps and two stones instead of three and none also pay for the fourth tent and the
		// bench.
		return new object[] { ProfessorCame(6, 2), Crafted("UPGRADE_TENT4", "UPGRADE_LABORATORY_BENCH"),
			Start.On("object", "Professor"), "frames 200", "click 960 300", "frames 60", Start.On("object", "Professor"), "frames 60" };
	}

	// The professor's chapter to its end. He comes (see ProfessorCame), moves into the fourth tent and thanks for the bench; ten minutes
	// later he goes to the woods, and back at his bench in the morning he needs a zombie: the treadmill is built and his potion given.
	// At night the peaceful game sends zombies for the empty treadmill; the player waits beside it, and one is lured onto it; any other
	// that comes for the player is hit with the potion (a zombie turns back into a human). Eight minutes of research later he gives
	// the golden scythe (kept as a tool), which cuts the farm's healing plant; handed to him, the plant makes his cure: thrown at the
	// treadmill's zombie it cures it, the player gets the third potion, the game is saved and the credits roll (Space carries his talk on).
	[Fact]
	public void ProfessorsResearchEndsWithTheCureTheAutosaveAndTheCredits()
	{
		List<ItemType> hand = new List<ItemType>();
		Func<string> held = () => { hand.Add(Control.GetPlayer().GetObjectInHandType()); return "frames 1"; };
		Func<Treadmill> treadmill = () => GameObject.FindGameObjectWithTag("Laufband").GetComponent<Treadmill>();
		// Outside 0.6 to 0.86 of the day.
		Func<bool> working = () => Control.GetDaycycle().GetProgress() < 0.6f || Control.GetDaycycle().GetProgress() > 0.86f;
		// He stands exactly on his bench cell, no dialog is open, and the player has nothing
		// queued.
		Func<bool> atBench = () => TheProfessor().transform.position == new Vector3(64, 0, 17) && GameState.Mode == GameMode.Normal && Control.GetPlayer().GetTaskQueue().IsEmpty();
		// Waits up to 100 for the item to be in hand, then records it once.
		Func<ItemType, object> holds = item => new object[] { GameTests.Until(() => Control.GetPlayer().GetObjectInHandType() == item && GameState.Mode == GameMode.Normal, 100), held };
		// a zombie that comes for the player once the treadmill is taken is hit with the potion in hand (it turns back into a human)
		Func<string> potion = () =>
		{
			PlayerBehavior player = Control.GetPlayer();
			// A target only exists once the treadmill has its zombie: another fightable one within
			// 9 units, more than 250 px above the screen's bottom.
			Zombie zombie = treadmill().GetTreadingZombie() == null ? null : UnityEngine.Object.FindObjectsOfType<Zombie>().FirstOrDefault(z => z != treadmill().GetTreadingZombie() && z.IsFightable
				&& Vector3.Distance(z.transform.position, player.transform.position) < 9 && Control.GetMainCamera().WorldToScreenPoint(z.transform.position).y > 250);
			// null lets Fast fall back to moving the mouse or waiting.
			if(zombie == null || player.GetObjectInHandType() != ItemType.Potion1 || GameState.Mode != GameMode.Normal || !player.GetTaskQueue().IsEmpty())
				return null;
			return ClickOn(zombie);
		};
		// the professor's talk carried on by Space until the credits roll
		Func<string> space = () =>
		{
			if(Application.loadedLevelName == "Credits")
				return "#";
			// The third potion is recorded once, on the first frame it is in hand.
			if(Control.GetPlayer().GetObjectInHandType() == ItemType.Potion3 && hand.Last() != ItemType.Potion3)
				hand.Add(ItemType.Potion3);
			return "key Space";
		};
		new Start().Here(ProfessorMovedIn(), OnFigure(TheProfessor), "frames 30",
			Fast(() => TheProfessor().DoesNeedZombie() && working() && atBench(), 1500, () => null), Scrolled(62, 16), OnFigure(TheProfessor), GameTests.Until(atBench),
			Scrolled(56, 45), Crafted("UPGRADE_TREADMILL"), Fast(() => working() && atBench(), 1500, () => null), Scrolled(62, 16), OnFigure(TheProfessor), holds(ItemType.Potion1),
			GameTests.ClickCell(60, 17), Fast(() => treadmill().GetTreadingZombie() != null, 1500, potion),
			Fast(() => TheProfessor().GetComponent<BaseNpc>().ShouldDrawAlarm && working() && atBench(), 1500, potion), OnFigure(TheProfessor), holds(ItemType.Plant2),
			Scrolled(22, 56), Start.On("object", "HerbPlanted"), holds(ItemType.Potion2), Scrolled(62, 16), OnFigure(TheProfessor),
			"key F8", Enumerable.Repeat(new[] { space, () => Application.loadedLevelName == "Credits" ? "#" : "frames 10" }, 200));

		// in hand: his potion, the golden scythe, the healing plant, his third potion; the game saved with his story finished (where the
		// game keeps its saves: the folder of the first start in this process), the credits
		Assert.Equal(new[] { ItemType.Potion1, ItemType.Plant2, ItemType.Potion2, ItemType.Potion3 }, hand);
		// The save is read from the directory the game reports for its saves.
		Assert.Contains("<IsStoryFinished>True</IsStoryFinished>", System.IO.File.ReadAllText(SavegameManager.GetSaveGamesDirectory() + "/Autosave.xml"));
		Assert.Equal("Credits", Application.loadedLevelName);
	}
}
