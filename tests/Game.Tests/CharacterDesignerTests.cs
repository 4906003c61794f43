/*
 * Drives the character designer scene through scripted input lines run by Start.Here, then checks
 * the designer, its dolls and the game state it passes on. Helpers build lines that find drawn
 * controls by their text when the line runs (Toggle, Step), snapshot a doll's look (LookOf) or
 * check how a character is rendered (AssertShown). Each test fills local variables through
 * Start.Look callbacks during the run and asserts on them afterwards. Every test enters the
 * designer through ToDesigner, so they all share the menu path and its waiting frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The character designer (Story / Endless in the main menu) and its difficulty menu, run through the start.
public class CharacterDesignerTests
{
	// a toggle by its text, checked or not
	private static Func<string> Toggle(string text)
	{
		// Every "[x] " in a copy of the drawn lines is turned into "[ ] ", so the toggle is found
		// by its unticked text whether it is ticked or not; the click goes where that line places
		// it.
		return () => Start.Click(GUI.HostDrawnLines().Select(l => l.Replace("[x] ", "[ ] ")).ToArray(), "toggle", "[ ] " + text);
	}

	/// <summary>
	/// For "Story" the middle slot only waits one frame, and any other mode clicks "Start" there.
	/// The 90 frames before the first click and the 30 after the last give the scenes time to load.
	/// </summary>
	private static object[] ToDesigner(string mode)
	{
		// the endless game first asks whether to skip the story
		return new object[] { "frames 90", Start.On("button", mode), mode == "Story" ? "frames 1" : Start.On("button", "Start"), "frames 30" };
	}

	// the '>' (or '<') button of a designer row, found by the row's label (column 1: the colour beside it)
	private static Func<string> Step(string label, int shift = 1, int column = 0)
	{
		return () =>
		{
			// This runs only when the line is due, so the row's position is read from what is
			// drawn at that moment.
			string line = Start.Find(GUI.HostDrawnLines().ToArray(), "label", label);
			int[] rect = line.Split(' ')[1].Split(',').Select(int.Parse).ToArray();
			// Only the sign of shift counts. The second token of the found line starts with the
			// label's x,y; the '>' button is 130 to the right of it, the '<' button 20 to the
			// left, both 20 down, and column 1 moves 210 further right. Example: a label at
			// 100,200 gives "click 230 220" for '>', "click 80 220" for '<' and "click 440 220"
			// for '>' in column 1.
			return "click " + (column * 210 + (shift > 0 ? rect[0] + 130 : rect[0] - 20)) + " " + (rect[1] + 20);
		};
	}

	// what a character wears: attachment file and texture variation per position, texture file per layer
	private static Dictionary<string, string> LookOf(BaseCharacter character)
	{
		// Keys are layer names, so attachment positions and texture layers share one map. An empty
		// attachment slot leaves its key out, which lets tests use ContainsKey to check that a
		// part was taken off.
		Dictionary<string, string> look = new Dictionary<string, string>();
		foreach(CharacterAttachmentData data in character.GetAttachments().GetCurrentData().Where(d => d != null))
			look[data.Layer.ToString()] = data.Filename + "#" + data.TextureVariationIndex;
		// A texture layer with the same name as an attachment position would overwrite that
		// position's entry here.
		foreach(CharacterTextureData data in character.GetFaceTextures().Concat(character.GetClothTextures()))
			look[data.Layer.ToString()] = data.Filename;
		return look;
	}

	private static BaseCharacter Doll(string gender)
	{
		return GameObject.Find("Doll " + gender).GetComponent<BaseCharacter>();
	}

	// the character shows what it wears: attachments on its bones with their texture, layer textures on its materials
	private static void AssertShown(BaseCharacter character)
	{
		foreach(CharacterAttachmentData data in character.GetAttachments().GetCurrentData().Where(d => d != null))
		{
			// Each attachment must show on a child named after its position, with its chosen
			// texture variation, hung on the Neck bone for the neck and on the Head bone for every
			// other position.
			Transform shown = Helper.GetChildRecursively(character.transform, "Attachment " + data.Layer);
			Assert.Same(data.Textures[data.TextureVariationIndex], shown.renderer.material.mainTexture);
			Assert.Equal(data.Layer == AttachmentPosition.Neck ? "Neck" : "Head", shown.parent.name);
		}
		// Gathers _MainTex and _MainTex2 to _MainTex4 from every material on the animated object's
		// first child; each layer texture must be among them, in any slot.
		List<Texture> layers = character.GetAnimatedObject().transform.GetChild(0).renderer.materials
			.SelectMany(m => Enumerable.Range(1, 4).Select(i => m.GetTexture(i == 1 ? "_MainTex" : "_MainTex" + i))).ToList();
		foreach(CharacterTextureData data in character.GetFaceTextures().Concat(character.GetClothTextures()))
			Assert.Contains(data.Texture, layers);
	}

	[Fact]
	public void NameGenderEveryPartAndRandomizeChangeTheDoll()
	{
		// These are the designer's row labels, and each is stepped forward once. The extra "Head"
		// step in column 1 hits the colour button beside the hat.
		string[] parts = { "Hair", "Hair color", "Beard", "Beard color", "Eyebrows", "Eyes", "Nose", "Mouth", "Jacket", "Shirt", "Trousers", "Shoes", "Head", "Face", "Neck" };
		Dictionary<string, string> male = null, female = null, femaleStepped = null;
		// As the "Bob 1" check shows, the "!" typed into the male name is not kept.
		new Start().Here(ToDesigner("Story"), Start.Look(() => { male = LookOf(Doll("Male")); female = LookOf(Doll("Female")); }),
			"type Bob 1!", parts.Select(p => Step(p)).ToArray(), Step("Head", 1, 1),
			Start.On("button", "Female"), "type Alice", Step("Hair", -1), Start.Look(() => femaleStepped = LookOf(Doll("Female"))),
			Start.On("button", "Random"));

		CharacterDesignerGui designer = UnityEngine.Object.FindObjectOfType<CharacterDesignerGui>();
		Assert.Equal("Bob 1", designer.MaleName);
		Assert.Equal("Alice", designer.FemaleName);
		Assert.True(Doll("Female").transform.position.y > Doll("Male").transform.position.y + 50, "the female doll is shown");

		Dictionary<string, string> changed = LookOf(Doll("Male"));
		// Layer keys differ from row labels: Beard is FacialHair and Trousers is Pants. The colour
		// rows only change the texture variation of these same keys.
		foreach(string part in new[] { "Hair", "FacialHair", "Eyebrows", "Eyes", "Nose", "Mouth", "Jacket", "Shirt", "Pants", "Shoes", "Head", "Face", "Neck" })
			Assert.True(male.GetValueOrDefault(part) != changed.GetValueOrDefault(part), part + " did not change: " + male.GetValueOrDefault(part));
		// the colour buttons step the hair to its next texture, the hat to its second one
		Assert.Equal((int.Parse(male["Hair"].Split('#')[1]) + 1) % 4, int.Parse(changed["Hair"].Split('#')[1]));
		Assert.EndsWith("#1", changed["Head"]);
		Assert.NotEqual(female["Hair"], femaleStepped["Hair"]);
		// Random must move the female doll away from the look recorded after her Hair step.
		Assert.NotEqual(femaleStepped.OrderBy(p => p.Key), LookOf(Doll("Female")).OrderBy(p => p.Key));
		AssertShown(Doll("Male"));
		AssertShown(Doll("Female"));
	}

	[Fact]
	public void StartGameAsksForANameThenTheDifficultyMenuLoadsTheGameWithTheDesignedPlayer()
	{
		string[] noName = null, menu = null;
		Dictionary<string, string> look = null;
		// The first "Start game" without a name only opens a prompt, which OK closes. The
		// difficulty menu comes with the second "Start game", after Alice is typed.
		string[] screen = new Start().Here(ToDesigner("Story"), Start.On("button", "Start game"), Start.Look(() => noName = GUI.HostDrawnLines().ToArray()),
			Start.On("button", "OK"), Start.On("button", "Female"), "type Alice", Start.Look(() => look = LookOf(Doll("Female"))), Start.On("button", "Start game"), "frames 30",
			Start.Look(() => menu = GUI.HostDrawnLines().ToArray()), Toggle("No, I know how to farm"), Toggle("No, leave me in peace"),
			Start.On("button", "Let's go"), "frames 60", "screen");

		Assert.NotNull(Start.Find(noName, "label", "Please enter a name for your character."));
		Assert.Null(Start.Find(noName, "button", "Let's go"));
		Assert.NotNull(Start.Find(menu, "label", "Do you want to play the tutorial?"));
		Assert.NotNull(Start.Find(menu, "label", "Should zombies attack your farm?"));
		Assert.Contains("scene Game", screen);
		Assert.Equal(TutorialMode.Off, GameState.TutorialMode);
		Assert.True(GameState.PeacefulMode);
		Assert.Equal("Alice", GameState.PlayerName);

		// the designed player (carried over by the PlayerSkinPreserver, which is done then) is the player of the farm
		Assert.Null(UnityEngine.Object.FindObjectOfType<PlayerSkinPreserver>());
		BaseCharacter player = GameObject.FindGameObjectWithTag("Player").GetComponent<BaseCharacter>();
		Assert.Equal(BaseCharacter.GenderType.Female, player.Gender);
		// Sorting both sides by key makes the comparison independent of dictionary order.
		Assert.Equal(look.OrderBy(p => p.Key), LookOf(player).OrderBy(p => p.Key));
		AssertShown(player);
		// the story's people made with the player: the craftsman has a man's clips, no zombie's; the mentor's zombie hair is his, not the database's
		Assert.Null(UnityEngine.Object.FindObjectOfType<Craftsman>().GetAnimatedObject().GetClip("attack"));
		Assert.DoesNotContain(Control.GetCharacterManager().AttachmentDatabase.Data, data => data.UseZombieTexture);
	}

	[Fact]
	public void ToMainMenuAsksFirst()
	{
		string[] asked = null, stayed = null;
		// One frame passes after "No" before the snapshot. The loaded scene's name is added last,
		// so the test can tell that the designer stayed.
		string[] screen = new Start().Here(ToDesigner("Endless game"), Start.On("button", "Main menu"), Start.Look(() => asked = GUI.HostDrawnLines().ToArray()),
			Start.On("button", "No"), "frames 1", Start.Look(() => stayed = GUI.HostDrawnLines().Append(Application.loadedLevelName).ToArray()),
			Start.On("button", "Main menu"), Start.On("button", "Yes"), "frames 60", "screen");

		Assert.NotNull(Start.Find(asked, "label", "Back to the main menu? Your character will be lost."));
		Assert.Null(Start.Find(stayed, "label", "Back to the main menu? Your character will be lost."));
		Assert.Equal("CharacterDesigner", stayed.Last());
		Assert.Contains("scene MainMenu", screen);
		Assert.NotNull(Start.Find(screen, "button", "Story"));
	}

	[Fact]
	public void TheDifficultyMenuAsksNoTutorialQuestionForEndlessAndIsNotThereBeforeItOpens()
	{
		// Typing Bob first lets "Start game" go straight to the difficulty menu.
		string[] screen = new Start().Here(ToDesigner("Endless game"), "type Bob", Start.On("button", "Start game"), "frames 30", "screen");
		Assert.NotNull(Start.Find(screen, "label", "Farm, cook and survive as long as you can."));
		Assert.Null(Start.Find(screen, "label", "Do you want to play the tutorial?"));
		Assert.NotNull(Start.Find(screen, "label", "Should zombies attack your farm?"));

		// A fresh run clicks where "Let's go" was drawn in the first run, without opening the
		// menu. The scene stays the designer, which shows the button is absent before the menu
		// opens.
		screen = new Start().Here(ToDesigner("Endless game"), Start.Click(screen, "button", "Let's go"), "frames 30", "screen");
		Assert.Contains("scene CharacterDesigner", screen);
	}

	[Fact]
	public void StepsPastTheEndTakeOffHatsAndJacketsButWrapOtherParts()
	{
		List<Dictionary<string, string>> looks = new List<Dictionary<string, string>>();
		// The first six snapshots are of the male doll and the ones after that are of the female
		// doll; the count is read when each snapshot is taken.
		Func<string> look = Start.Look(() => looks.Add(LookOf(Doll(looks.Count < 6 ? "Male" : "Female"))));
		List<CharacterAttachmentData> worn = new List<CharacterAttachmentData>();
		Func<string> wears = Start.Look(() => worn.AddRange(Doll("Female").GetAttachments().GetCurrentData().Where(d => d != null)));
		// Snapshots 0 to 3 follow the hat: none at the start, the Muetze after one step back, none
		// after a step forward, the Hut after another step forward. Snapshot 4 follows a jacket
		// stepped forward and back, snapshot 5 three shoe steps that wrap back to the first shoes,
		// and snapshot 6 a beard step on the female doll.
		new Start().Here(ToDesigner("Story"), look, Step("Head", -1), look, Step("Head"), look, Step("Head"), look,
			Step("Jacket"), Step("Jacket", -1), look, Enumerable.Repeat(Step("Shoes"), 3), look,
			Start.On("button", "Female"), Step("Beard"), look, Step("Head"), wears, Step("Head"), wears);

		Assert.False(looks[0].ContainsKey("Head"));
		Assert.StartsWith("Assets\\Characters\\Humans\\Attachments\\Head\\Muetze_01.prefab#", looks[1]["Head"]);
		Assert.False(looks[2].ContainsKey("Head"));
		Assert.StartsWith("Assets\\Characters\\Humans\\Attachments\\Head\\Hut_01.prefab#", looks[3]["Head"]);
		Assert.False(looks[4].ContainsKey("Jacket"));
		Assert.Equal(looks[0]["Shoes"], looks[5]["Shoes"]);
		Assert.False(looks[6].ContainsKey("FacialHair"), "no beard for her");
		// the hats she steps to are her own, not the database's entries (which the other doll steps to as well)
		Assert.Contains(worn, data => data.Filename.EndsWith("\\Muetze_01.prefab"));
		Assert.DoesNotContain(worn, data => Control.GetCharacterManager().AttachmentDatabase.Data.Contains(data));
	}
}
