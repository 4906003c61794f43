/*
 * Tests saving and loading by building input sequences (the story prologue, the save menu, the
 * load menu) and checking both the printed screens and the XML savegames in the player's SaveGames
 * folder. The prologue is played and saved only once, through the lazy SavedFarm. WithFarm copies
 * that First.xml into a new player's folder under other names, so most tests start from a savegame
 * without replaying the story. Farm blanks the values that change with time so two savegames can
 * be compared element by element, and AssertCameBack allows those values only a small forward
 * drift. Screens cuts the output into screens at each "scene" line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

// Saving and loading games: the save/load menu in the game and in the main menu, Resume, Delete and the autosave,
// each run through the start as its own program (a restart of the game is a new program on the same save folder).
public class SaveTests
{
	/// <summary>
	/// Story, a female character named Tom, both tutorial offers declined, then three Space presses
	/// ten frames apart, ending on the farm.
	/// </summary>
	private static readonly string[] StoryFarm = { "frames 90", "@button Story", "frames 120", "@button Female", "@textfield ",
		"type Tom", "@button Start game", "frames 10", "@toggle [ ] No, I know how to farm", "@toggle [ ] No, leave me in peace",
		"@button Let's go", "frames 270", "key Space", "frames 10", "key Space", "frames 10", "key Space", "frames 10" };

	// the in-game menu's save menu: the name field emptied (a typed letter gives it the focus), then NAME typed
	private static IEnumerable<string> SaveAs(string name)
	{
		// Escape opens the in-game menu; the two frames let it appear before its Save game button
		// is looked for.
		yield return "key Escape";
		yield return "frames 2";
		yield return "@button Save game";
		yield return "type x";
		// Forty backspaces, one per frame, clear the typed "x" plus up to 39 characters of any
		// name already in the field.
		for(int i = 0; i < 40; i++)
		{
			yield return "key Backspace";
			yield return "frames 1";
		}
		// With an empty name nothing is typed, so Save is pressed on an empty field; this is how
		// the refusal is provoked.
		if(name != "")
			yield return "type " + name;
		yield return "@button Save";
		yield return "frames 3";
		// The screen is taken three frames after Save, while the result message is still shown;
		// the final Escape closes the menu.
		yield return "screen";
		yield return "key Escape";
		yield return "frames 2";
	}

	private static IEnumerable<string> Load(string name, bool inGame)
	{
		// In the game, Escape opens the menu; from a fresh start, 90 frames wait for the main
		// menu. "@label NAME" selects that savegame in the list, and 120 frames let it load.
		return (inGame ? new[] { "key Escape", "frames 2" } : new[] { "frames 90" })
			.Concat(new[] { "@button Load game", "frames 2", "@label " + name, "@button Load", "frames 120" });
	}

	// the prologue's farm, saved once as "First" (the empty name first), shared by the tests that need a savegame
	private static readonly Lazy<(Start player, string[] screen)> SavedFarm = new Lazy<(Start, string[])>(() =>
	{
		Start player = new Start();
		// Play concatenates the sequences; the returned output holds the two screens taken by the
		// two SaveAs runs.
		return (player, player.Play(StoryFarm, SaveAs(""), SaveAs("First")));
	});

	private static Start WithFarm(params string[] names)
	{
		Start player = new Start();
		// The folder has to exist before copying into it.
		Directory.CreateDirectory(Path.Combine(player.DataPath, "SaveGames"));
		foreach(string name in names)
			File.Copy(SavedFarm.Value.player.File("First"), player.File(name));
		return player;
	}

	private static XElement Element(string file, string name, string value)
	{
		return XDocument.Load(file).Root.Element(name).Element(value);
	}

	private static float Number(string file, string name, string value)
	{
		// Invariant culture, so a saved "12.5" parses the same on any system locale.
		return float.Parse(Element(file, name, value).Value, CultureInfo.InvariantCulture);
	}

	// the saved objects by name and id, without the values that go on with time (the day time and the clock)
	private static Dictionary<string, string> Farm(string file)
	{
		XDocument document = XDocument.Load(file);
		// ToList takes a snapshot before any value is changed. The values are emptied rather than
		// the elements removed, so the compared documents still contain those elements.
		foreach(XElement running in document.Descendants().Where(e => e.Name == "Time" || e.Name == "DaylightProgress" || e.Name == "TimeSinceFeeding").ToList())
			running.Value = "";
		// Keys are "Name Id", or "Name " when there is no Id; two top-level elements with the same
		// key would make ToDictionary throw.
		return document.Root.Elements().ToDictionary(e => e.Name + " " + (string)e.Attribute("Id"), e => e.ToString());
	}

	private static List<string[]> Screens(string[] output)
	{
		List<string[]> screens = new List<string[]>();
		// Each screen runs from just after the previous scene line through its own scene line. For
		// example, [a, scene X, b, c, scene Y, d] gives [a, scene X] and [b, c, scene Y], and the
		// trailing d is dropped.
		for(int start = 0, end; (end = Array.FindIndex(output, start, l => l.StartsWith("scene "))) >= 0; start = end + 1)
			screens.Add(output[start..(end + 1)]);
		return screens;
	}

	// the farm as saved, a few seconds of play later
	private static void AssertCameBack(string saved, string again)
	{
		Assert.Equal(Farm(saved), Farm(again));
		foreach(var (name, value) in new[] { ("GameState", "Time"), ("Daycycle", "DaylightProgress") })
			Assert.InRange(Number(again, name, value) - Number(saved, name, value), 0, value == "Time" ? 10 : 0.02f);
	}

	[Fact]
	public void SavingInTheGameWritesTheFarmUnderTheTypedNameAndAnEmptyNameIsRefused()
	{
		(Start player, string[] screen) = SavedFarm.Value;
		Assert.Contains(screen, l => l.StartsWith("label ") && l.EndsWith(" Please enter a name for the savegame."));
		Assert.Contains(screen, l => l.StartsWith("label ") && l.EndsWith(" Game saved."));
		// Only First.xml exists, so the attempt with the empty name wrote no file.
		Assert.Equal(new[] { "First.xml" }, Directory.GetFiles(Path.Combine(player.DataPath, "SaveGames")).Select(Path.GetFileName));

		XElement savegame = XDocument.Load(player.File("First")).Root;
		Assert.Equal("1", (string)savegame.Attribute("Version"));
		Assert.Equal("CHAPTER_010_PREFACE", Element(player.File("First"), "SerializationState", "CurrentChapter").Value);
		Assert.Equal("Tom", Element(player.File("First"), "GameState", "PlayerName").Value);
		foreach(string saved in new[] { "Player", "Soil", "NormalPlant", "Cow", "Fence", "Story", "Daycycle" })
			Assert.NotNull(savegame.Element(saved));
	}

	[Fact]
	public void LoadingInTheGameAndFromTheMainMenuBringsTheFarmBackAsSaved()
	{
		Start player = WithFarm("First");
		string farm = player.File("First");

		// another new game, played for a minute, then the savegame loaded from the in-game menu
		string[] moves = Enumerable.Range(0, 3).SelectMany(i => new[] { "frames 600", "move " + (10 + i) + " 10" }).ToArray();
		player.Play(StoryFarm, moves, SaveAs("Other"), Load("First", true), SaveAs("Again"));
		Assert.NotEqual(Farm(farm), Farm(player.File("Other")));
		// Other was saved well after First by the game clock, so loading First can be told apart
		// from just carrying on.
		Assert.True(Number(player.File("Other"), "GameState", "Time") > Number(farm, "GameState", "Time") + 50);
		// Again is saved after loading First, so it must match First apart from the time drift.
		AssertCameBack(farm, player.File("Again"));

		// the player moved and given apples in the savegame, loaded after a restart from the main menu
		XDocument edited = XDocument.Load(farm);
		XElement me = edited.Root.Element("Player");
		me.Element("Position").SetAttributeValue("x", "33");
		// ItemId 2190 with Amount 7; because AssertCameBack compares the whole edited file, the
		// added item and the new position must both survive the load.
		me.Element("Inventory").Add(new XElement("InventoryItem", new XElement("ItemId", 2190), new XElement("Amount", 7)));
		edited.Save(farm);
		// A new Start on the same data folder stands for a restart of the game.
		new Start { DataPath = player.DataPath }.Play(Load("First", false), SaveAs("Restarted"));
		AssertCameBack(farm, player.File("Restarted"));
		Assert.Equal("33", (string)Element(player.File("Restarted"), "Player", "Position").Attribute("x"));
	}

	[Fact]
	public void ResumeLoadsTheNewestValidSavegameAndOneOfAnOlderVersionIsNotOffered()
	{
		// File dates are set so that First is the oldest and Ann is one hour old. Old (version
		// 0.7) and Broken (the first 200 characters of First) are written now, making them the
		// newest files; Resume therefore has to pass over both and pick Ann.
		Start player = WithFarm("First", "Ann", "Old");
		XDocument ann = XDocument.Load(player.File("Ann"));
		ann.Root.Element("GameState").Element("PlayerName").Value = "Ann";
		ann.Save(player.File("Ann"));
		XDocument old = XDocument.Load(player.File("Old"));
		old.Root.SetAttributeValue("Version", "0.7");
		old.Save(player.File("Old"));
		File.SetLastWriteTime(player.File("First"), DateTime.Now.AddHours(-2));
		File.SetLastWriteTime(player.File("Ann"), DateTime.Now.AddHours(-1));
		File.WriteAllText(player.File("Broken"), File.ReadAllText(player.File("First"))[..200]);

		// Clicking Old shows the version message; Cancel returns to the main menu, where Resume is
		// pressed.
		string[] screen = player.Play(new[] { "frames 90", "@button Load game", "frames 2", "@label Old", "screen",
			"@button Cancel", "frames 2", "@button Resume", "frames 120" }, SaveAs("Resumed"));
		// The first screen is the load list with Old selected.
		string[] list = Screens(screen)[0];
		Assert.Contains(list, l => l.StartsWith("label ") && l.EndsWith(" This savegame is from an older version and cannot be loaded."));
		Assert.Contains(list, l => l.StartsWith("label ") && l.EndsWith(" Player: Ann"));
		// The truncated savegame still appears in the list by name.
		Assert.NotNull(Start.Find(list, "label", "Broken"));
		Assert.NotNull(Start.Find(list, "textfield", ""));
		// The Resumed save carries Ann's name, so Resume loaded Ann and not an older or invalid
		// file.
		Assert.Equal("Ann", Element(player.File("Resumed"), "GameState", "PlayerName").Value);
	}

	[Fact]
	public void AfterTheStoryEndsTheCreditsGoBackToTheAutosave()
	{
		Start player = WithFarm("Autosave");
		// With this setting, the end of the credits leads into the game instead of back to the
		// main menu.
		File.WriteAllText(Path.Combine(player.DataPath, "settings.txt"), "Bool GotoGameAfterCredits=True\n");
		string[] screen = player.Play(new[] { "frames 90", "@button Credits", "frames 3900", "screen" }, SaveAs("Back"));
		Assert.Contains("scene Game", screen);
		// Tom comes from the copied autosave, so the game that was entered is the autosave.
		Assert.Equal("Tom", Element(player.File("Back"), "GameState", "PlayerName").Value);
	}

	[Fact]
	public void DeletingASavegameAsksFirstThenItIsGoneFromTheList()
	{
		Start player = WithFarm("First");
		// X asks before deleting. The three screens show the question, the list after No, and the
		// list after Yes.
		string[] screen = player.Play(new[] { "frames 90", "@button Load game", "frames 2", "@button X", "frames 2", "screen",
			"@button No", "frames 2", "screen", "@button X", "frames 2", "@button Yes", "frames 2", "screen" });
		List<string[]> screens = Screens(screen);
		Assert.Contains(screens[0], l => l.StartsWith("label ") && l.Contains("Really delete the savegame") && l.Contains("'First'?"));
		Assert.NotNull(Start.Find(screens[1], "label", "First"));
		Assert.Null(Start.Find(screens[2], "label", "First"));
		Assert.False(File.Exists(player.File("First")));
	}

	[Fact]
	public void TheGameIsSavedAsAutosaveAfterTenMinutesOfPlay()
	{
		Start player = new Start();
		string[] toFarm = { "frames 90", "@button Endless game", "frames 30", "@button Start", "frames 120", "@button Female",
			"@textfield ", "type Tom", "@button Start game", "frames 10", "@toggle [ ] No, leave me in peace", "@button Let's go", "frames 120" };
		// three times as fast (the HUD's forward button); the mouse moves now and then, or the game pauses itself
		string[] play = Enumerable.Range(0, 16).SelectMany(i => new[] { "frames 400", "move " + (10 + i % 2) + " 10" }).ToArray();
		// "@texture Forward" clicks the HUD's forward button before the 16 blocks of 400 frames.
		player.Play(toFarm, new[] { "@texture Forward" }, play);
		// The autosave's clock must lie between 600 and 640, so it was written shortly after ten
		// minutes of game time.
		Assert.InRange(Number(player.File("Autosave"), "GameState", "Time"), 600, 640);
	}
}
