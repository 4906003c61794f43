using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Chapter 020 "Intro" played on from the mentor's "We need a hammer" with the tutorial, as a player would: the traveler, the mentor,
// the corn buyer and what the tutorial's hints point at are clicked where the camera shows them, the quests are done on the farm.
public class IntroTests
{
	/// <summary>
	/// the current chapter, read anew on each call; once the story has moved past chapter 020 the
	/// cast throws, so the checks after the finale go through the intro kept in intro
	/// </summary>
	private static StoryChapter020Intro Intro()
	{
		return (StoryChapter020Intro)Control.GetStoryteller().CurrentChapter;
	}

	/// <summary>
	/// a private instance field of the intro read by reflection; for a name the chapter lacks
	/// GetField gives null and the call throws
	/// </summary>
	private static GameObject Person(string field)
	{
		return ((Component)typeof(StoryChapter020Intro).GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Intro())).gameObject;
	}

	/// <summary>
	/// read from the intro given, not from the current chapter, so it still works after chapter 040
	/// has begun
	/// </summary>
	private static bool Step(StoryChapter020Intro intro, string flag)
	{
		return (bool)typeof(StoryChapter020Intro).GetField(flag, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(intro);
	}

	private static int Wood()
	{
		return Control.GetPlayer().GetInventory().GetAmount(ItemType.WoodPlank);
	}

	/// <summary>
	/// the mentor is found by his object's name, every other person by the intro's field of that
	/// name
	/// </summary>
	private static Func<string> Click(string person)
	{
		return StoryTests.ClickObject(() => person == "Mentor" ? GameObject.Find("Mentor") : Person(person));
	}

	// the four patches of the corn, clear of where the mentor stands (29,50): the first where the tutorial marks one
	private static readonly (int x, int z)[] Patches = { (32, 50), (36, 51), (33, 54), (36, 54) };

	// the tutorial's hints of the intro
	private static readonly string[] Hints = { "SELECT_AXE", "CLICK_AREA_TO_DIG", "CLICK_POTATO_SEEDS", "CLICK_COINS", "NOTICE_SCALE", "TOO_MUCH", "CLICK_ON_WOOD",
		"DROP_FENCE", "CLICK_PLANT_TO_GRAB", "CLICK_ENEMY_TO_THROW" };

	// the hints on the screen with the game's mode and time scale, each time they change while a hint shows or has just gone
	private static void Watch(List<string> seen)
	{
		// a hint counts as shown when a drawn label ends with its text in the player's language
		string[] lines = GUI.HostDrawnLines().ToArray();
		string[] shown = Hints.Select(key => Language.Get("TUTORIAL_" + key)).Where(text => lines.Any(line => line.StartsWith("label ") && line.EndsWith(" " + text))).ToArray();
		// several hints at once are joined with " + "; with none the state starts with " |"
		string state = string.Join(" + ", shown) + " | " + GameState.Mode + " " + Time.timeScale;
		// the first state is kept only once a hint shows; after that a change is kept if a hint
		// shows or the last kept state had one, so "Select the axe | Normal 0" is followed by " |
		// Normal 1", while mode and time scale changes between hints are not kept
		if(seen.Count == 0 ? shown.Length > 0 : seen.Last() != state && (shown.Length > 0 || !seen.Last().StartsWith(" |")))
			seen.Add(state);
	}

	private static Soil SoilAt((int x, int z) patch)
	{
		return Control.GetTerrain().GetSoil(new Vector3(patch.x, 0, patch.z));
	}

	// with nothing to do, the player pumps water into the can when it is empty, else waters the next patch that needs it
	private static string WaterNext()
	{
		// a patch is dry below 0.6 humidity; while the player is busy or all four are wet the step
		// only waits a frame, so the twelve rounds may end idle
		Soil dry = Patches.Select(SoilAt).FirstOrDefault(soil => soil.GetHumidity() < 0.6f);
		if(dry == null || !Control.GetPlayer().GetTaskQueue().IsEmpty())
			return "frames 1";
		// an empty can is filled at the pump before any further patch is watered
		if(Control.GetPlayer().ObjectInHand.GetComponent<WateringCan>().CurrentTank == 0)
			return StoryTests.ClickObject(() => GameObject.Find("Wasserpumpe"))();
		return GameTests.ClickCell((int)dry.transform.position.x, (int)dry.transform.position.z)();
	}

	private static string FertilizeNext()
	{
		Soil poor = Patches.Select(SoilAt).FirstOrDefault(soil => soil.GetFertility() < 0.6f);
		if(poor == null || !Control.GetPlayer().GetTaskQueue().IsEmpty())
			return "frames 1";
		return GameTests.ClickCell((int)poor.transform.position.x, (int)poor.transform.position.z)();
	}

	// a click (or right click) on a part of the object that the camera shows (what stands before it may hide its middle)
	private static Func<string> ClickVisible(Func<GameObject> target, string command = "click")
	{
		return () =>
		{
			GameObject go = target();
			// the box's centre and the middles of its six faces, pulled in to 0.8 of the extents
			// so each point lies inside the box; when none of the seven can be clicked the step
			// only waits a frame
			Bounds box = go.GetComponent<Collider>().bounds;
			return TradingTests.ClickAt(go, new[] { Vector3.zero, Vector3.up, Vector3.forward, Vector3.left, Vector3.right, Vector3.back }
				.Select(side => box.center + Vector3.Scale(side, box.extents) * 0.8f), command) ?? "frames 1";
		};
	}

	// the in-game menu saves the game over the intro's autosave and loads it again
	private static readonly object[] SaveAndLoad = { "key Escape", "frames 2", Start.On("button", "Save game"), "frames 2", Start.On("label", "Autosave"), "frames 2",
		Start.On("button", "Save"), "frames 3", Start.On("button", "Load game"), "frames 2", Start.On("label", "Autosave"), "frames 2", Start.On("button", "Load"), "frames 120" };

	// a click on what the tutorial's hint points at
	private static Func<string> Hint<T>(string command = "click") where T : TutorialEventBase
	{
		// the first object found with that hint; with none the step throws, so the bikers' hint is
		// waited for before it is clicked
		return ClickVisible(() => UnityEngine.Object.FindObjectOfType<T>().gameObject, command);
	}

	// the intro with the tutorial chosen at the start, from the chapter skip (developer mode) on: the mentor asks for a hammer and
	// walks to the traveler (passing the finale's place without starting it); the traveler's talk gives the axe and the wood quest
	// (the game stands still until the axe is selected), the stumps are chopped; the wood buys the hammer, the mentor clears the
	// stones (the game saved and loaded meanwhile) and hands over the hoe (a patch is marked: the game waits for its double click),
	// the seed, the can and the fertilizer, each with its quest (saved and loaded with the fertilizer's quest open); the grown corn
	// goes to the corn buyer for coins, the coins buy the traveler's seeds (the trade shows its hint), the bikers steal the corn and
	// the mentor asks for the fence; the wood storage and the gap of the fence are marked, the fence closes the path west and the
	// bikers attack it (Escape pauses that, with no skip): the player grabs corn from the plant marked and throws it at the biker
	// marked, which is hit and runs off; the zombies come, the finale leads to chapter 030, whose three talks end in chapter 040
	// with the people where 030 sent them. Each hint holds the game until the player does what it says.
	[Fact]
	public void IntroWithTheTutorialFromTheHammerToTheFenceAndTheBikersThroughTheAftermathToTheBakedCorn()
	{
		List<string> sheet = new List<string>();
		List<string> done = new List<string>();
		List<string> hints = new List<string>();
		Func<string> look = () =>
		{
			// the quest sheet's labels at x 1650, each look adding all of them, so a quest shown
			// at two looks is listed twice; the third part keeps the text with its spaces
			sheet.AddRange(GUI.HostDrawnLines().Where(line => line.StartsWith("label 1650,")).Select(line => line.Split(' ', 3)[2]));
			done.AddRange(Control.GetQuestControl().GetActiveQuests().Where(quest => quest.IsConditionMet()).Select(quest => quest.GetType().Name));
			Watch(hints);
			return "frames 1";
		};
		// every wait also watches the hints, so a hint that comes and goes between two looks is
		// still recorded
		Func<Func<bool>, IEnumerable<Func<string>>> until = condition => GameTests.Until(() => { Watch(hints); return condition(); }, 300);
		int coinsForCorn = 0, healthBefore = 0;
		StoryChapter020Intro intro = null;
		BaseCharacter marked = null, biker = null;
		GameObject corn = null;
		// each starts as the opposite of what is asserted, so a Look that never ran fails the test
		bool streetOpen = false, finaleEarly = true, hit = false, skip = true, stonesCleared = false, mentorStunned = false;
		// All holds when there are no stones at all, so with no storm stone the condition is met
		// at once
		Func<bool> stormStones = () => UnityEngine.Object.FindObjectsOfType<Stone>().Where(stone => stone.name == "Storm Stone").All(stone => stone.Hitpoints == 0);
		new Start().Here(StoryTests.ToStory(tutorial: true), GameTests.AfterOpening, "frames 30", Hint<TutorialEventClickOnObject>(), "frames 150", "key LeftShift+LeftControl+F5", "frames 2", "key O", "frames 30",
			Enumerable.Repeat(new object[] { "frames 100", "key Space", "frames 30" }, 7), Enumerable.Repeat(new object[] { "move 100 100", "frames 100", "move 100 101", "frames 100" }, 5),
			Click("Mentor"), until(() => Intro().IsDialogFinished(Intro().MentorNeedHammer)), until(() => Vector3.Distance(GameObject.Find("Mentor").transform.position, new Vector3(53, 0, 31)) < 0.1f),
			// the traveler's talk (Space carries it on) ends in the axe's hint: its key; then the stumps the mentor leaves, one click each
			Click("Traveler"), Enumerable.Repeat(new object[] { "frames 60", "key Space" }, 12), "frames 30", look, "frames 30", look, "key Alpha4", "frames 30", look,
			Enumerable.Range(12, 11).Select(x => StoryTests.ClickObject(() => UnityEngine.Object.FindObjectsOfType<Stump>().First(stump => stump.transform.position == new Vector3(x, 0, 29)).gameObject)),
			until(() => Control.GetPlayer().GetInventory().GetAmount(ItemType.WoodPlank) >= 20), look,
			Click("Traveler"), until(() => Intro().IsDialogFinished(Intro().TravelerHasWood)),
			Click("Mentor"), until(() => Intro().IsDialogFinished(Intro().MentorHasHammer)), SaveAndLoad, until(stormStones), Start.Look(() => stonesCleared = stormStones()),
			// the hoe: a double click digs a patch (the first where the tutorial marks one)
			Click("Mentor"), until(() => Intro().IsDialogFinished(Intro().MentorDig)), "frames 60", look,
			Patches.Select(p => new object[] { GameTests.ClickCell(p.x, p.z), GameTests.ClickCell(p.x, p.z), until(() => SoilAt(p) != null), "frames 30" }), look,
			// the mentor's seed sows one patch, the corn seeds of the farm the others
			Click("Mentor"), until(() => Intro().IsDialogFinished(Intro().MentorSow)), "frames 60", look,
			Patches.Select((p, n) => new object[] { n == 1 ? StoryTests.ClickObject(() => UnityEngine.Object.FindObjectsOfType<HandHeldObject>().First(bag => bag.transform.position == new Vector3(26, 0, 57)).gameObject) : () => "frames 1", "frames 60",
				GameTests.ClickCell(p.x, p.z), until(() => SoilAt(p).GetPlant() != null), "frames 30" }), look,
			Click("Mentor"), until(() => Intro().IsDialogFinished(Intro().MentorWater)), "frames 60", look,
			Enumerable.Repeat(new object[] { (Func<string>)WaterNext, "frames 100" }, 12), look,
			Click("Mentor"), until(() => Intro().IsDialogFinished(Intro().MentorFertilize)), "frames 60", look,
			Enumerable.Repeat(new object[] { (Func<string>)FertilizeNext, "frames 100" }, 8), look, SaveAndLoad,
			// the harvest talk brings the corn buyer; her wish makes the corn grow at once; the fertilizer is put down, the corn
			// harvested by hand and put into the storage
			Click("Mentor"), until(() => Intro().IsDialogFinished(Intro().MentorHarvest)), "frames 200",
			Click("CornBuyer"), until(() => Intro().IsDialogFinished(Intro().CornBuyerWantsCorn)), "frames 100", look, GameTests.ClickCell(31, 47, "rclick"), "frames 60",
			Patches.Select(p => new object[] { GameTests.ClickCell(p.x, p.z), until(() => Control.GetPlayer().GetObjectInHandType() == ItemType.Corn),
				StoryTests.ClickObject(() => GameObject.FindGameObjectWithTag("PlayerStorage")), until(() => Control.GetPlayer().ObjectInHand == null) }), look,
			Click("CornBuyer"), until(() => Intro().IsDialogFinished(Intro().CornBuyerGetsCorn)), "frames 30",
			Start.Look(() => coinsForCorn = Control.GetPlayer().GetInventory().GetAmount(ItemType.Coins)),
			// the traveler trades now: three coins for his corn seed; the trade done, the bikers steal the corn
			Click("Traveler"), "frames 300", look, Start.On("texture", "Corn"), "frames 2", Enumerable.Repeat(new object[] { Start.On("texture", "Coins"), "frames 2" }, 3),
			Start.On("button", "Make offer"), "frames 5", look, Start.On("button", "Leave"), "frames 400",
			Click("Mentor"), until(() => Intro().IsDialogFinished(Intro().MentorWasRobbed)), "frames 30", look,
			Start.Look(() => { intro = Intro(); streetOpen = intro.IsFeatureAllowed(BaseChapter.AllowableFeatures.StreetAccess); finaleEarly = Step(intro, "IntroFinaleRoutineStarted"); }),
			// the fence: the wood storage's hint is clicked (it is empty); the two stumps left give two planks, each taken from the
			// wood storage and put down in the gap of the fence (the first where the tutorial marks it); then back to the field
			Hint<TutorialEventClickOnObject>(), "frames 30", look,
			Enumerable.Range(1, 2).Select(n => new object[] { StoryTests.ClickObject(() => UnityEngine.Object.FindObjectsOfType<Stump>().Where(stump => stump.Hitpoints > 0)
				.OrderBy(stump => Vector3.Distance(stump.transform.position, Control.GetPlayer().transform.position)).First().gameObject), until(() => Wood() >= n) }),
			new[] { 50, 51 }.Select(z => new object[] { StoryTests.ClickObject(() => GameObject.Find("Wood Storage")), until(() => Control.GetPlayer().GetObjectInHandType() == ItemType.WoodPlank),
				look, z == 50 ? Hint<TutorialEventRightclickArea>("rclick") : GameTests.ClickCell(23, z, "rclick"), z == 51 ? GameTests.ClickCell(31, 56) : () => "frames 1",
				until(() => GameState.Fences[23, z] != null) }), look,
			"frames 5", "key Escape", "frames 2", Start.Look(() => skip = Start.Find(GUI.HostDrawnLines().ToArray(), "button", "Skip") != null), "key Escape",
			// the bikers run at the fence: the plant marked gives corn, which is thrown at the biker marked
			until(() => UnityEngine.Object.FindObjectOfType<TutorialEventClickOnObject>() != null), Hint<TutorialEventClickOnObject>(), until(() => Control.GetPlayer().GetObjectInHandType() == ItemType.Corn), look,
			// (the biker marked is the nearest; if the mentor's corn has driven it off already, the player throws at the nearest one left)
			Start.Look(() => { marked = UnityEngine.Object.FindObjectOfType<TutorialEventClickOnObject>().GetComponent<BaseCharacter>(); biker = UnityEngine.Object.FindObjectsOfType<BaseNpc>()
				.Where(npc => npc.CanBeFoughtBy(Control.GetPlayer())).OrderBy(npc => Vector3.Distance(npc.transform.position, Control.GetPlayer().transform.position)).First();
				// the biker's health before the throw; the corn's object compares equal to null
				// once destroyed, which marks the throw as landed
				healthBefore = (int)biker.Health; corn = Control.GetPlayer().ObjectInHand.gameObject; }),
			Hint<TutorialEventClickOnObject>(), () => biker == marked ? "frames 1" : ClickVisible(() => biker.gameObject)(), until(() => corn == null), Start.Look(() => hit = corn == null), look,
			// the zombies come, the mentor runs to meet them (he wins his fight: the zombie is stunned, not he) and the finale knocks the
			// player out: chapter 030, whose talks (Space carries them on) lead to chapter 040, and its people walk to their places
			Enumerable.Range(0, 900).Select<int, Func<string>>(i => () => { mentorStunned |= GameObject.Find("Mentor").GetComponent<BaseCharacter>().GetIsStunned();
				// the flag holds once the mentor was stunned in any round; the rounds cycle key
				// Space, a one pixel move and 30 frames, so i = 1 moves to 100 101 and i = 4 to
				// 100 100
				return Control.GetStoryteller().CurrentChapter.GetName() == "CHAPTER_040_BAKED_CORN" ? "#" : new[] { "key Space", "move 100 " + (100 + i % 2), "frames 30" }[i % 3]; }),
			until(() => new[] { "Craftsman", "Merchant", "MinionBiker" }.All(id => ((BaseStoryCharacters)Control.GetStoryteller().CurrentChapter).GetCharacterFromIdString(id).GetTaskQueue().IsEmpty())));

		// (the sheet is not drawn while a hint holds the game: under the patch's hint the dig quest's start does not show)
		Assert.Equal(new[] { "Collect wood for the traveler (0/20)", "Collect wood for the traveler (0/20)", "Collect wood for the traveler (0/20)",
			"Collect wood for the traveler (20/20)", "Dig patches for planting (4/4)", "Grow corn (0/4)", "Grow corn (4/4)", "Water all plants", "Water all plants", "Fertilize all plants",
			"Fertilize all plants", "Harvest corn (0/4)", "Harvest corn (4/4)", "Close the path to the west with a fence", "Close the path to the west with a fence" }, sheet);
		Assert.Equal(new[] { "HaveItemsQuest", "HaveSoilsQuest", "HavePlantsQuest", "PlantsIrrigatedQuest", "PlantsFertilizedQuest", "HaveItemsQuest", "ClosePathQuest" }, done);
		// each hint as it shows, with the game's mode and time scale; and as it has gone
		Assert.Equal(new[] { "Select the axe | Normal 0", " | Normal 1", "Double-click here to dig a patch | TutorialPause 0", " | Normal 1",
			"Click the coins to pay | Dialog 1", " | Normal 1", "Click the wood to pick up planks | TutorialPause 0", " | Normal 1",
			"Right-click here to put the fence down | TutorialPause 0", " | Normal 1", "Click a plant to grab its fruit | TutorialPause 0", " | Normal 1",
			"Click an enemy to throw at it | TutorialPause 0", " | Normal 1" }, hints);
		Assert.True(Control.GetPlayer().HasTool(ItemType.Hammer));
		Assert.True(Control.GetPlayer().HasTool(ItemType.Hoe));
		// ten coins for the four corn; the traveler's seed takes three of them and leaves seven
		Assert.Equal(10, coinsForCorn);
		Assert.Equal(7, Control.GetPlayer().GetInventory().GetAmount(ItemType.Coins));
		Assert.True(streetOpen);
		Assert.False(finaleEarly);
		// saved and loaded while the mentor clears the stones, he goes on; the bikers' attack offers no skip
		Assert.True(stonesCleared);
		Assert.False(skip);
		// the player's corn flew to the biker and hit it (3 of its health), which drove it off
		Assert.True(hit);
		// the corn's hit takes 3 off the biker's health, compared in whole numbers
		Assert.Equal(healthBefore - 3, (int)biker.Health);
		Assert.False(biker.IsFightable);
		// the intro kept before the finale, as the current chapter is 040 by now
		foreach(string step in new[] { "BikerAttackRoutineStarted", "ZombieAttackRoutineStarted", "IntroFinaleRoutineStarted", "IsPlayerKnockedOut" })
			Assert.True(Step(intro, step), step);
		Assert.False(mentorStunned);
		// chapter 030 is no longer current, so it is found among the storyteller's children
		StoryChapter030Aftermath aftermath = Control.GetStoryteller().GetComponentInChildren<StoryChapter030Aftermath>();
		Assert.True(aftermath.IsDialogFinished(aftermath.Aftermath) && aftermath.IsDialogFinished(aftermath.Aftermath1) && aftermath.IsDialogFinished(aftermath.Aftermath2));
		BaseStoryCharacters chapter = (BaseStoryCharacters)Control.GetStoryteller().CurrentChapter;
		Assert.Equal("CHAPTER_040_BAKED_CORN", chapter.GetName());
		Assert.Equal(new Vector3(56, 0, 47), chapter.GetCharacterFromIdString("Craftsman").transform.position);
		Assert.Equal(new Vector3(56, 0, 31), chapter.GetCharacterFromIdString("Merchant").transform.position);
		Assert.Equal(new Vector3(66, 0, 22), chapter.GetCharacterFromIdString("MinionBiker").transform.position);
		Assert.Equal(GameMode.Normal, GameState.Mode);
	}
}
