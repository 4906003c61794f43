using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The story's chapters, their quests, the tutorial and the endless game, played from the main menu.
public class StoryTests
{
	// main menu → character designer → difficulty menu with the tutorial's choice → the farm of a new story game
	internal static IEnumerable<Func<string>> ToStory(bool tutorial, bool peaceful = true)
	{
		// Plain commands are wrapped in lambdas so the list holds one type. The empty text field
		// is clicked before the name is typed.
		List<Func<string>> lines = new List<Func<string>> { () => "frames 90", Start.On("button", "Story"), () => "frames 120",
			Start.On("button", "Female"), Start.On("textfield", ""), () => "type Tom", Start.On("button", "Start game"), () => "frames 10",
			GameTests.Choose(tutorial ? "Yes, show me how it works" : "No, I know how to farm"),
			GameTests.Choose(peaceful ? "No, leave me in peace" : "Yes, bring on the zombies"), Start.On("button", "Let's go"), () => "frames 120" };
		return lines;
	}

	// a click on a world object where the main camera shows it
	internal static Func<string> ClickObject(Func<GameObject> target, string command = "click")
	{
		// The target runs when the line runs, not when it is built, so objects made later in the
		// run are still found.
		return () =>
		{
			GameObject go = target();
			Collider box = go.GetComponent<Collider>();
			// The collider's center is used when there is one, else the pivot.
			Vector3 center = box != null ? box.bounds.center : go.transform.position;
			Vector3 screen = Control.GetCurrentCamera().WorldToScreenPoint(center);
			// WorldToScreenPoint counts y up from the bottom, while the click commands count down
			// from the top.
			return command + " " + Mathf.RoundToInt(screen.x) + " " + Mathf.RoundToInt(Screen.height - screen.y);
		};
	}

	private static StoryChapter010Preface Preface()
	{
		// The cast throws once the story has moved past the prologue.
		return (StoryChapter010Preface)Control.GetStoryteller().CurrentChapter;
	}

	private static T Field<T>(object owner, string name)
	{
		// The field may be public or not. GetField gives null for an unknown name, so a wrong name
		// fails here.
		return (T)owner.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public).GetValue(owner);
	}

	// the zombies a night the current chapter brings on the given day at the dish progress of 87 dishes (three a night)
	private static float ZombiesOnDay(int day)
	{
		// This changes shared game state: DishesAccepted stays 87 and DayNumber stays changed
		// after the call, so the tests call it last.
		GameState.DishesAccepted = 87;
		Control.GetStoryteller().CurrentChapter.GetType().GetField("DayNumber", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(Control.GetStoryteller().CurrentChapter, day);
		// The unboxing cast only works if GetNumberOfZombies returns exactly a float.
		return (float)typeof(BaseFFYLChapter).GetMethod("GetNumberOfZombies", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(Control.GetStoryteller().CurrentChapter, null);
	}

	// the next plant of the prologue that needs water (not the wheat under the sprinkler, not the grass)
	private static GameObject DrySoil()
	{
		// The tag search gives no fixed order; the first dry plant found is the one watered.
		foreach(GameObject plant in GameObject.FindGameObjectsWithTag("Plant"))
		{
			NormalPlantData data = plant.GetComponent<NormalPlantData>();
			Soil soil = plant.GetComponent<NormalPlant>().GetSoil();
			// Dry means humidity under the withered threshold.
			if(data.Type != PlantType.Wheat && data.Type != PlantType.Gras && soil.GetHumidity() < GameState.WitheredThreshold)
				return plant;
		}
		// When every plant is watered, WaterNextPlant only waits.
		return null;
	}

	// pumps water into the can when it is empty, else waters the next dry plant
	private static string WaterNextPlant()
	{
		GameObject dry = DrySoil();
		if(dry == null)
			return "frames 1";
		// Each call makes at most one click, so refilling the can uses a round of its own.
		if(UnityEngine.Object.FindObjectOfType<WateringCan>().CurrentTank == 0)
			return ClickObject(() => GameObject.Find("Wasserpumpe"))();
		return ClickObject(() => dry)();
	}

	// harvests the next ripe plant of a fruit the player has less than two of (the grass is not harvested now)
	private static string HarvestNextFruit()
	{
		foreach(GameObject plant in GameObject.FindGameObjectsWithTag("Plant"))
		{
			NormalPlantData data = plant.GetComponent<NormalPlantData>();
			ItemType fruit = Control.GetPlantManager().GetItemTypeFromPlantType(data.Type);
			// A plant is harvested only while fewer than two of its fruit are held, so no fruit is
			// taken a third time.
			if(data.Type != PlantType.Gras && plant.GetComponent<NormalPlant>().IsFullyGrown() && Control.GetPlayer().GetInventory().GetAmount(fruit) < 2)
				return ClickObject(() => plant)();
		}
		return "frames 1";
	}

	// the prologue's quests one after the other on the quest sheet: the mentor hands over the can and the plants dry up;
	// watered, the harvest's quest follows; two of every fruit in the box, the neighbour gives the scythe for the grass; each talk waits its seconds
	[Fact]
	public void PrologueQuestsShowAndAreDoneWhenTheirConditionHolds()
	{
		List<string[]> screens = new List<string[]>();
		Func<string> look = () => { screens.Add(GUI.HostDrawnLines().ToArray()); return "frames 1"; };
		// Whatever the harvest put in hand goes into the player's storage.
		Func<string> store = () => Control.GetPlayer().ObjectInHand == null ? "frames 1" : ClickObject(() => GameObject.FindGameObjectWithTag("PlayerStorage"))();
		List<object> lines = new List<object> { ToStory(tutorial: false), GameTests.AfterOpening, look,
			ClickObject(() => Field<BaseCharacter>(Preface(), "Neighbour").gameObject), "frames 150",
			ClickObject(() => Field<BaseCharacter>(Preface(), "Mentor").gameObject), "frames 300", look };
		// 26 rounds of one click each cover the plants and the refills between them.
		for(int i = 0; i < 26; i++)
			lines.AddRange(new object[] { (Func<string>)WaterNextPlant, "frames 100" });
		lines.AddRange(new object[] { "frames 120", look, "key Alpha2", "frames 30" });
		// Ten rounds, one per fruit of the quest's (0/10).
		for(int i = 0; i < 10; i++)
			lines.AddRange(new object[] { (Func<string>)HarvestNextFruit, "frames 150", store, "frames 150" });
		// screens[4] is read after the neighbour's talk; the look after the tool cupboard is not
		// checked.
		lines.AddRange(new object[] { look, ClickObject(() => Field<BaseCharacter>(Preface(), "Neighbour").gameObject), "frames 250", look,
			ClickObject(() => GameObject.Find("Tool Cupboard")), "frames 150", look });
		new Start().Here(lines);

		// the tutorial is off: no hint on the neighbour nor on the pump
		Assert.Null(Start.Find(screens[0], "label", "Click a person to talk"));
		Assert.Null(Start.Find(screens[1], "label", "Click the water pump to fill your watering can"));
		Assert.NotNull(Start.Find(screens[1], "label", "Water all plants"));
		Assert.Null(DrySoil());
		Assert.Null(Start.Find(screens[2], "label", "Water all plants"));
		Assert.NotNull(Start.Find(screens[2], "label", "Have two of every fruit (0/10)"));
		Assert.NotNull(Start.Find(screens[3], "label", "Have two of every fruit (10/10)"));
		// the neighbour took the fruit and gave the scythe: it waits in the box, and the tool cupboard hands it out
		Assert.Null(Start.Find(screens[4], "label", "Have two of every fruit (10/10)"));
		Assert.NotNull(Start.Find(screens[4], "label", "Get the scythe"));
		Assert.NotNull(Start.Find(screens[4], "label", "Cut grass (0/6)"));
		Assert.Equal(0, Control.GetPlayer().GetInventory().GetAmount(ItemType.Corn));
		Assert.True(Control.GetPlayer().HasTool(ItemType.Scythe));
		// Tools are kept apart from the inventory's amounts: the scythe counts 0 there while it is
		// in hand.
		Assert.Equal(0, Control.GetPlayer().GetInventory().GetAmount(ItemType.Scythe));
		Assert.Equal(ItemType.Scythe, Control.GetPlayer().GetObjectInHandType());
		Assert.Equal("CHAPTER_010_PREFACE", Control.GetStoryteller().CurrentChapter.GetName());
	}

	// with the tutorial chosen, the prologue points at the neighbour and stops the game until the player clicks there (H, a key of
	// the developer mode, changes nothing); the mentor's talk then points at the pump (each talk waits its seconds before the game goes
	// on); skipped to the intro (developer mode) with the watering quest open, the intro's game saves
	[Fact]
	public void TutorialPointsAtWhatToClickAndGoesOnWhenClicked()
	{
		List<object> seen = new List<object>();
		StoryChapter010Preface preface = null;
		bool saved = false;
		Func<string> look = () =>
		{
			seen.Add(GameState.Mode);
			seen.Add(Start.Find(GUI.HostDrawnLines().ToArray(), "label", "Click a person to talk") != null);
			seen.Add(Start.Find(GUI.HostDrawnLines().ToArray(), "label", "Click the water pump to fill your watering can") != null);
			seen.Add(Start.Find(GUI.HostDrawnLines().ToArray(), "label", "Click the plant to water it") != null);
			return "frames 1";
		};
		// H is pressed before the developer mode is switched on by Ctrl+Shift+F5 further down.
		new Start().Here(ToStory(tutorial: true), GameTests.AfterOpening, "frames 30", "key H", "frames 2", look,
			ClickObject(() => UnityEngine.Object.FindObjectOfType<TutorialEventClickOnObject>().gameObject), "frames 150", look,
			ClickObject(() => Field<BaseCharacter>(Preface(), "Mentor").gameObject), "frames 300", look,
			ClickObject(() => GameObject.Find("Wasserpumpe")), "frames 200", look,
			ClickObject(() => UnityEngine.Object.FindObjectOfType<TutorialEventClickOnObject>().gameObject), "frames 150", look, Start.Look(() => preface = Preface()),
			"key LeftShift+LeftControl+F5", "frames 2", "key O", "frames 5", "key Escape", "frames 2", Start.On("button", "Skip"), "frames 40", "key Escape", "frames 2",
			Start.On("button", "Save game"), "frames 2", Start.On("button", "Save"), "frames 3", Start.Look(() => saved = Start.Find(GUI.HostDrawnLines().ToArray(), "label", "Game saved.") != null));

		// Four entries per look: the game mode, then whether each of the three hints shows.
		Assert.Equal(new object[] { GameMode.TutorialPause, true, false, false, GameMode.Normal, false, false, false, GameMode.TutorialPause, false, true, false,
			GameMode.TutorialPause, false, false, true, GameMode.Normal, false, false, false }, seen);
		// The neighbour's intro ran to its end after the click on the tutorial's object.
		Assert.True(preface.IsDialogFinished(preface.NeighbourIntro));
		Assert.True(saved);
	}

	// the developer mode (Ctrl+Shift+F5, as the game's debug object switches it) skips a chapter with O: the prologue hands over
	// to the intro's setup, which opens the intro; the intro's skip gives its tools and opens the aftermath, whose three talks
	// end by themselves in the chapter of the baked corn, with the craftsman and the merchant at their places (its zombies a night:
	// one at most on the second day, three from the third)
	[Fact]
	public void SkippingAChapterMovesTheStoryOnToTheNext()
	{
		List<string> chapters = new List<string>();
		Func<string> look = () =>
		{
			string name = Control.GetStoryteller().CurrentChapter.GetName();
			// A chapter is recorded only when it differs from the last one, so each appears once
			// however many looks see it.
			if(chapters.Count == 0 || chapters.Last() != name)
				chapters.Add(name);
			return "frames 1";
		};
		// About 60 frames pass after the first O, then some 600 (100 looks of six frames) for the
		// aftermath's talks to end by themselves.
		new Start().Here(ToStory(tutorial: false), GameTests.AfterOpening, "key LeftShift+LeftControl+F5", "frames 2", look,
			"key O", Enumerable.Repeat(look, 60), "key O", Enumerable.Repeat(new object[] { look, "frames 5" }, 100));

		Assert.Equal(new[] { "CHAPTER_010_PREFACE", "CHAPTER_020_INTRO", "CHAPTER_030_AFTERMATH", "CHAPTER_040_BAKED_CORN" }, chapters);
		foreach(ItemType tool in new[] { ItemType.Hammer, ItemType.Axe, ItemType.Hoe })
			Assert.True(Control.GetPlayer().HasTool(tool), tool.ToString());
		Assert.Equal(new Vector3(56, 0, 47), UnityEngine.Object.FindObjectOfType<Craftsman>().transform.position);
		Assert.Equal(new Vector3(56, 0, 31), UnityEngine.Object.FindObjectOfType<Merchant>().transform.position);
		// The flag is set although the tutorial was declined.
		Assert.True(Settings.GetBool("HasPlayedTutorialOnce", false));
		Assert.Equal(GameMode.Normal, GameState.Mode);
		// ZombiesOnDay changes the chapter's day and the dish count, so it comes last.
		Assert.Equal(new[] { 1f, 3f, 3f }, new[] { 2, 3, 4 }.Select(ZombiesOnDay));
	}

	// the intro (chapter 020) from what the prologue's skip left: its opening talk goes on with Space, then the mentor clears the
	// weeds the storm left (by their savegame ids) and, clicked, asks for a hammer
	[Fact]
	public void IntrosMentorClearsTheStormsWeedsThenAsksForAHammer()
	{
		List<string> texts = new List<string>();
		Func<string> talk = () => { texts.AddRange(GUI.HostDrawnLines().Where(line => line.StartsWith("label "))); return "frames 1"; };
		// Seven Spaces go 130 frames apart. Then the mouse moves between two points so the game
		// does not pause itself while the mentor works.
		new Start().Here(ToStory(tutorial: false), GameTests.AfterOpening, "key LeftShift+LeftControl+F5", "frames 2", "key O", "frames 30",
			Enumerable.Repeat(new object[] { "frames 100", "key Space", "frames 30" }, 7), Enumerable.Repeat(new object[] { "move 100 100", "frames 100", "move 100 101", "frames 100" }, 5),
			ClickObject(() => GameObject.Find("Mentor")), Enumerable.Repeat(talk, 60));

		Assert.Equal("CHAPTER_020_INTRO", Control.GetStoryteller().CurrentChapter.GetName());
		// Zero hitpoints means the weed is cleared.
		foreach(int id in new[] { -54, -81, -53, -98, -96, -89, -95, -52, -80, -77, -56 })
			Assert.Equal(0, StandardControl.GetSerializeManager().GetRegisteredObject(id).GetComponent<EnvironmentObstacle>().Hitpoints);
		// Every label drawn in the 60 frames after the click is kept, repeats included.
		Assert.Contains(texts, line => line.EndsWith(" We need a hammer. The traveler may have one."));
	}

	// the endless game: the merchant, the craftsman and the first things on the farm; zombies come in the evening as the
	// dish progress says (one a night before any dish is accepted), and a new day begins
	[Fact]
	public void EndlessGameStartsWithItsPeopleAndBringsZombiesAtNightAndNewDays()
	{
		List<(float progress, int day, int zombies)> seen = new List<(float, int, int)>();
		Func<string> look = () =>
		{
			seen.Add((Control.GetDaycycle().GetProgress(), Field<int>(Control.GetStoryteller().CurrentChapter, "DayNumber"), UnityEngine.Object.FindObjectsOfType<Zombie>().Length));
			return "frames 1";
		};
		List<object> lines = new List<object> { GameTests.ToFarm(story: false, peaceful: false), "frames 30", look, Start.On("texture", "Forward") };
		// Eleven rounds of 600 frames, with the mouse moved twice in each so the game does not
		// pause itself.
		for(int i = 0; i < 11; i++)
			lines.AddRange(new object[] { "move 100 100", "frames 300", "move 100 101", "frames 300", look });
		new Start().Here(lines);

		Assert.Equal("CHAPTER_ENDLESS", Control.GetStoryteller().CurrentChapter.GetName());
		Assert.Equal(new Vector3(56, 0, 31), UnityEngine.Object.FindObjectOfType<Merchant>().transform.position);
		Assert.Equal(new Vector3(56, 0, 47), UnityEngine.Object.FindObjectOfType<Craftsman>().transform.position);
		foreach(string item in new[] { "StoneTop(Clone)", "Scrap_Stew(Clone)", "Scrap_Wrench(Clone)" })
			Assert.NotNull(GameObject.Find(item));
		foreach(ItemType tool in new[] { ItemType.GoldenShovel, ItemType.Watercan, ItemType.Fertilizer, ItemType.GemRake })
			Assert.True(Control.GetPlayer().HasTool(tool), tool.ToString());
		// 0.64 of the day splits the first day: no zombie before it, one after.
		Assert.All(seen.Where(s => s.day == 1 && s.progress < 0.64f), s => Assert.Equal(0, s.zombies));
		Assert.Contains(seen, s => s.day == 1 && s.progress > 0.64f && s.zombies == 1);
		Assert.Equal(2, seen.Last().day);
		// The day has just begun, under 0.2 of its progress.
		Assert.True(seen.Last().progress < 0.2f);
		// the second day brings one zombie a night at most, the third and later three
		Assert.Equal(new[] { 1f, 3f, 3f }, new[] { 2, 3, 4 }.Select(ZombiesOnDay));
	}
}
