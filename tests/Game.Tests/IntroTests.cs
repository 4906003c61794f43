using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Chapter 020 "Intro" played on from the mentor's "We need a hammer", as a player would: the traveler, the mentor and the
// corn buyer are clicked where the camera shows them, the quests are done on the farm.
public class IntroTests
{
	private static StoryChapter020Intro Intro()
	{
		return (StoryChapter020Intro)Control.GetStoryteller().CurrentChapter;
	}

	private static GameObject Person(string field)
	{
		return ((Component)typeof(StoryChapter020Intro).GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Intro())).gameObject;
	}

	private static bool Step(StoryChapter020Intro intro, string flag)
	{
		return (bool)typeof(StoryChapter020Intro).GetField(flag, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(intro);
	}

	private static int Wood()
	{
		return Control.GetPlayer().GetInventory().GetAmount(ItemType.WoodPlank);
	}

	private static Func<string> Click(string person)
	{
		return StoryTests.ClickObject(() => person == "Mentor" ? GameObject.Find("Mentor") : Person(person));
	}

	// the four patches of the corn, clear of where the mentor stands (29,50)
	private static readonly (int x, int z)[] Patches = { (33, 51), (36, 51), (33, 54), (36, 54) };

	private static Soil SoilAt((int x, int z) patch)
	{
		return Control.GetTerrain().GetSoil(new Vector3(patch.x, 0, patch.z));
	}

	// with nothing to do, the player pumps water into the can when it is empty, else waters the next patch that needs it
	private static string WaterNext()
	{
		Soil dry = Patches.Select(SoilAt).FirstOrDefault(soil => soil.GetHumidity() < 0.6f);
		if(dry == null || !Control.GetPlayer().GetTaskQueue().IsEmpty())
			return "frames 1";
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

	// the intro from the chapter skip (developer mode) on: the mentor asks for a hammer and walks to the traveler (passing the
	// finale's place without starting it); the traveler's talk gives the axe and the wood quest, the stumps are chopped; the wood
	// buys the hammer, the mentor clears the stones and hands over the hoe, the seed, the can and the fertilizer, each with its
	// quest; the grown corn goes to the corn buyer for coins, the coins buy the traveler's seeds, the bikers steal the corn and
	// the mentor asks for the fence; the fence closes the path west, the bikers attack it, the zombies come and the finale leads
	// to chapter 030
	[Fact]
	public void IntroQuestsFromTheHammerToTheFenceAreDoneOneAfterTheOtherAndTheIntroEndsInTheAftermath()
	{
		List<string> sheet = new List<string>();
		List<string> done = new List<string>();
		Func<string> look = () =>
		{
			sheet.AddRange(GUI.HostDrawnLines().Where(line => line.StartsWith("label 1650,")).Select(line => line.Split(' ', 3)[2]));
			done.AddRange(Control.GetQuestControl().GetActiveQuests().Where(quest => quest.IsConditionMet()).Select(quest => quest.GetType().Name));
			return "frames 1";
		};
		Func<Func<bool>, IEnumerable<Func<string>>> until = condition => GameTests.Until(condition, 300);
		int coinsForCorn = 0;
		StoryChapter020Intro intro = null;
		bool streetOpen = false, finaleEarly = true;
		new Start().Here(StoryTests.ToStory(tutorial: false), GameTests.AfterOpening, "key LeftShift+LeftControl+F5", "frames 2", "key O", "frames 30",
			Enumerable.Repeat(new object[] { "frames 100", "key Space", "frames 30" }, 7), Enumerable.Repeat(new object[] { "move 100 100", "frames 100", "move 100 101", "frames 100" }, 5),
			Click("Mentor"), until(() => Intro().IsDialogFinished(Intro().MentorNeedHammer)), until(() => Vector3.Distance(GameObject.Find("Mentor").transform.position, new Vector3(53, 0, 31)) < 0.1f),
			// the traveler's talk (Space carries it on), then the stumps the mentor leaves: one click each, the player does them one after the other
			Click("Traveler"), Enumerable.Repeat(new object[] { "frames 60", "key Space" }, 12), "frames 30", look,
			Enumerable.Range(12, 11).Select(x => StoryTests.ClickObject(() => UnityEngine.Object.FindObjectsOfType<Stump>().First(stump => stump.transform.position == new Vector3(x, 0, 29)).gameObject)),
			until(() => Control.GetPlayer().GetInventory().GetAmount(ItemType.WoodPlank) >= 20), look,
			Click("Traveler"), until(() => Intro().IsDialogFinished(Intro().TravelerHasWood)),
			Click("Mentor"), until(() => Intro().IsDialogFinished(Intro().MentorHasHammer)),
			until(() => UnityEngine.Object.FindObjectsOfType<Stone>().Where(stone => stone.name == "Storm Stone").All(stone => stone.Hitpoints == 0)),
			// the hoe: a double click digs a patch
			Click("Mentor"), until(() => Intro().IsDialogFinished(Intro().MentorDig)), "frames 60", look,
			Patches.Select(p => new object[] { GameTests.ClickCell(p.x, p.z), GameTests.ClickCell(p.x, p.z), until(() => SoilAt(p) != null), "frames 30" }), look,
			// the mentor's seed sows one patch, the corn seeds of the farm the others
			Click("Mentor"), until(() => Intro().IsDialogFinished(Intro().MentorSow)), "frames 60", look,
			Patches.Select((p, n) => new object[] { n == 1 ? StoryTests.ClickObject(() => GameObject.Find("Corn Seeds")) : () => "frames 1", "frames 60",
				GameTests.ClickCell(p.x, p.z), until(() => SoilAt(p).GetPlant() != null), "frames 30" }), look,
			Click("Mentor"), until(() => Intro().IsDialogFinished(Intro().MentorWater)), "frames 60", look,
			Enumerable.Repeat(new object[] { (Func<string>)WaterNext, "frames 100" }, 12), look,
			Click("Mentor"), until(() => Intro().IsDialogFinished(Intro().MentorFertilize)), "frames 60", look,
			Enumerable.Repeat(new object[] { (Func<string>)FertilizeNext, "frames 100" }, 8), look,
			// the harvest talk brings the corn buyer; her wish makes the corn grow at once; the fertilizer is put down, the corn
			// harvested by hand and put into the storage
			Click("Mentor"), until(() => Intro().IsDialogFinished(Intro().MentorHarvest)), "frames 200",
			Click("CornBuyer"), until(() => Intro().IsDialogFinished(Intro().CornBuyerWantsCorn)), "frames 100", look, GameTests.ClickCell(31, 47, "rclick"), "frames 60",
			Patches.Select(p => new object[] { GameTests.ClickCell(p.x, p.z), until(() => Control.GetPlayer().GetObjectInHandType() == ItemType.Corn),
				StoryTests.ClickObject(() => GameObject.FindGameObjectWithTag("PlayerStorage")), until(() => Control.GetPlayer().ObjectInHand == null) }), look,
			Click("CornBuyer"), until(() => Intro().IsDialogFinished(Intro().CornBuyerGetsCorn)), "frames 30",
			Start.Look(() => coinsForCorn = Control.GetPlayer().GetInventory().GetAmount(ItemType.Coins)),
			// the traveler trades now: three coins for his corn seed; the trade done, the bikers steal the corn
			Click("Traveler"), "frames 300", Start.On("texture", "Corn"), "frames 2", Enumerable.Repeat(new object[] { Start.On("texture", "Coins"), "frames 2" }, 3),
			Start.On("button", "Make offer"), "frames 5", Start.On("button", "Leave"), "frames 400",
			Click("Mentor"), until(() => Intro().IsDialogFinished(Intro().MentorWasRobbed)), "frames 30", look,
			Start.Look(() => { intro = Intro(); streetOpen = intro.IsFeatureAllowed(BaseChapter.AllowableFeatures.StreetAccess); finaleEarly = Step(intro, "IntroFinaleRoutineStarted"); }),
			// the fence: the two stumps left give two planks, each taken from the wood storage and put down in the gap of the fence
			Enumerable.Range(1, 2).Select(n => new object[] { StoryTests.ClickObject(() => UnityEngine.Object.FindObjectsOfType<Stump>().Where(stump => stump.Hitpoints > 0)
				.OrderBy(stump => Vector3.Distance(stump.transform.position, Control.GetPlayer().transform.position)).First().gameObject), until(() => Wood() >= n) }),
			new[] { 50, 51 }.Select(z => new object[] { StoryTests.ClickObject(() => GameObject.Find("Wood Storage")), until(() => Control.GetPlayer().GetObjectInHandType() == ItemType.WoodPlank),
				GameTests.ClickCell(23, z, "rclick"), until(() => GameState.Fences[23, z] != null) }), look,
			// the bikers run at the fence and are driven off with corn; the zombies come, the mentor runs to meet them and the finale
			// knocks the player out: chapter 030 (Space carries the talks on)
			Enumerable.Range(0, 600).Select<int, Func<string>>(i => () => Control.GetStoryteller().CurrentChapter.GetName() == "CHAPTER_030_AFTERMATH" ? "#"
				: new[] { "key Space", "move 100 " + (100 + i % 2), "frames 30" }[i % 3]));

		Assert.Equal(new[] { "Collect wood for the traveler (0/20)", "Collect wood for the traveler (20/20)", "Dig patches for planting (0/4)",
			"Dig patches for planting (4/4)", "Grow corn (0/4)", "Grow corn (4/4)", "Water all plants", "Water all plants", "Fertilize all plants",
			"Fertilize all plants", "Harvest corn (0/4)", "Harvest corn (4/4)", "Close the path to the west with a fence", "Close the path to the west with a fence" }, sheet);
		Assert.Equal(new[] { "HaveItemsQuest", "HaveSoilsQuest", "HavePlantsQuest", "PlantsIrrigatedQuest", "PlantsFertilizedQuest", "HaveItemsQuest", "ClosePathQuest" }, done);
		Assert.True(Control.GetPlayer().HasTool(ItemType.Hammer));
		Assert.True(Control.GetPlayer().HasTool(ItemType.Hoe));
		Assert.Equal(10, coinsForCorn);
		Assert.Equal(7, Control.GetPlayer().GetInventory().GetAmount(ItemType.Coins));
		Assert.True(streetOpen);
		Assert.False(finaleEarly);
		Assert.Equal("CHAPTER_030_AFTERMATH", Control.GetStoryteller().CurrentChapter.GetName());
		foreach(string step in new[] { "BikerAttackRoutineStarted", "ZombieAttackRoutineStarted", "IntroFinaleRoutineStarted", "IsPlayerKnockedOut" })
			Assert.True(Step(intro, step), step);
	}

	// with the tutorial on, the traveler's talk ends in the tutorial's tool event: the game stands still under "Select the axe"
	// until the axe's key puts it in hand
	[Fact]
	public void WithTheTutorialTheTravelersTalkWaitsForTheAxeToBeSelected()
	{
		List<object> seen = new List<object>();
		Func<string> look = () =>
		{
			seen.Add(Start.Find(GUI.HostDrawnLines().ToArray(), "label", "Select the axe") != null);
			seen.Add(Time.timeScale);
			seen.Add(Control.GetPlayer().GetObjectInHandType());
			return "frames 1";
		};
		new Start().Here(StoryTests.ToStory(tutorial: true), GameTests.AfterOpening, "frames 30",
			StoryTests.ClickObject(() => UnityEngine.Object.FindObjectOfType<TutorialEventClickOnObject>().gameObject), "frames 150", "key LeftShift+LeftControl+F5", "frames 2", "key O", "frames 30",
			Enumerable.Repeat(new object[] { "frames 100", "key Space", "frames 30" }, 7), Enumerable.Repeat(new object[] { "move 100 100", "frames 100", "move 100 101", "frames 100" }, 5),
			Click("Mentor"), GameTests.Until(() => Intro().IsDialogFinished(Intro().MentorNeedHammer), 300),
			GameTests.Until(() => Vector3.Distance(GameObject.Find("Mentor").transform.position, new Vector3(53, 0, 31)) < 0.1f, 300),
			Click("Traveler"), Enumerable.Repeat(new object[] { "frames 60", "key Space" }, 12), "frames 30", look, "frames 60", look, "key Alpha4", "frames 30", look);

		Assert.Equal(new object[] { true, 0f, ItemType.None, true, 0f, ItemType.None, false, 1f, ItemType.Axe }, seen);
		Assert.NotNull(Control.GetQuestControl().GetActiveQuests().OfType<HaveItemsQuest>().SingleOrDefault());
	}
}
