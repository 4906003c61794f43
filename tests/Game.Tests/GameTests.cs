using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The farm ("Game" scene), reached from the main menu through the character designer and the difficulty menu.
public class GameTests
{
	// a click on the ground of a farm cell, where the current camera shows it
	internal static Func<string> ClickCell(int x, int z, string command = "click")
	{
		return () =>
		{
			Vector3 screen = Control.GetCurrentCamera().WorldToScreenPoint(new Vector3(x, 0, z));
			// The command's y counts from the top of the screen, WorldToScreenPoint's from the
			// bottom.
			return command + " " + Mathf.RoundToInt(screen.x) + " " + Mathf.RoundToInt(Screen.height - screen.y);
		};
	}

	// ticks the checkbox unless it is ticked already (the choices of the last game stay)
	internal static Func<string> Choose(string text)
	{
		// A ticked toggle is drawn as "[x] text", an unticked one as "[ ] text".
		return () => Start.Find(GUI.HostDrawnLines().ToArray(), "toggle", "[x] " + text) != null ? "frames 1" : Start.Click(GUI.HostDrawnLines().ToArray(), "toggle", "[ ] " + text);
	}

	// main menu → character designer (a named woman) → difficulty menu → the farm
	internal static IEnumerable<Func<string>> ToFarm(bool story, bool peaceful = true)
	{
		List<Func<string>> lines = new List<Func<string>> { () => "frames 90", Start.On("button", story ? "Story" : "Endless game"), () => "frames 30" };
		// Only the endless game asks for this extra Start.
		if(!story)
			lines.AddRange(new[] { Start.On("button", "Start"), () => "frames 30" });
		lines.AddRange(new[] { () => "frames 90", Start.On("button", "Female"), Start.On("textfield", ""), () => "type Tom", Start.On("button", "Start game"), () => "frames 10" });
		// Only the story asks whether to play the tutorial.
		if(story)
			lines.Add(Choose("No, I know how to farm"));
		lines.Add(Choose(peaceful ? "No, leave me in peace" : "Yes, bring on the zombies"));
		lines.AddRange(new[] { Start.On("button", "Let's go"), () => "frames 120" });
		return lines;
	}

	// lines that wait (ten frames at a time; the mouse moves now and then, or the game would pause itself) until the game is so far
	internal static IEnumerable<Func<string>> Until(Func<bool> done, int tries = 60)
	{
		// "#" once done; otherwise every 20th try moves the mouse (y 100, 101, 100 at tries 0, 20,
		// 40) and the rest wait 10 frames, so 60 tries wait at most about 600 frames.
		return Enumerable.Range(0, tries).Select<int, Func<string>>(i => () => done() ? "#" : i % 20 == 0 ? "move 100 " + (100 + i / 20 % 2) : "frames 10");
	}

	// the prologue's opening: the camera flies in, the mentor speaks three times
	internal static readonly string[] AfterOpening = { "frames 150", "key Space", "frames 10", "key Space", "frames 10", "key Space", "frames 10" };

	[Fact]
	public void NewStoryGameReachesTheFarm()
	{
		string[] screen = new Start().Here(ToFarm(story: true), AfterOpening, "screen");

		Assert.Contains("scene Game", screen);
		foreach(string part in new[] { "HudCenter", "Sundial", "Hourhand", "Pause", "PlayActive", "Forward", "Options" })
			Assert.NotNull(Start.Find(screen, "texture", part));
		// the setup chapter made the story's people and handed over to the prologue
		Assert.Equal("CHAPTER_010_PREFACE", Control.GetStoryteller().CurrentChapter.GetName());
		Assert.NotNull(GameObject.Find("Merchant"));
		Assert.NotNull(GameObject.Find("Mentor"));
		// the designed player stands on the farm
		PlayerBehavior player = Control.GetPlayer();
		Assert.Equal("Tom", GameState.PlayerName);
		Assert.Equal(BaseCharacter.GenderType.Female, player.Gender);
		Assert.StartsWith("Female", player.GetVisuals().name);
		Assert.NotEmpty(player.GetClothTextures());
		// The fresh player has not moved from the farm's start.
		Assert.Equal(Scenes.FarmStart, player.transform.position);
		Assert.Equal(GameMode.Normal, GameState.Mode);
	}

	[Fact]
	public void ScreenShowsThePeopleInViewAndAClickThereTalksToThem()
	{
		StoryChapter010Preface preface = null;
		string[] screen = new Start().Here(ToFarm(story: true), AfterOpening, "screen",
			Start.Look(() => preface = (StoryChapter010Preface)Control.GetStoryteller().CurrentChapter), Start.On("object", "Mentor"), "frames 300");

		// only what stands in front of the camera: the mentor and the pump, not the zombies' spawn points far off
		Assert.NotNull(Start.Find(screen, "object", "Mentor"));
		Assert.NotNull(Start.Find(screen, "object", "Wasserpumpe"));
		// The tent is in the scene but out of the camera's view.
		Assert.Null(Start.Find(screen, "object", "Tent 4"));
		Assert.True(preface.IsDialogFinished(preface.MentorWelcomeNeighbour));
	}

	[Fact]
	public void ClickOnTheGroundWalksAroundBlockedCellsOrSaysThereIsNoPath()
	{
		List<Vector3> walked = new List<Vector3>();
		Func<string> step = () => { walked.Add(Control.GetPlayer().transform.position); return "frames 10"; };
		// the prologue's fence runs along x = 36 from z = 42 to 53 (its gap at z = 48 is closed by the cell east of it) and along z = 42
		string[] screen = new Start().Here(ToFarm(story: true), AfterOpening, ClickCell(38, 50), Enumerable.Repeat(step, 12), ClickCell(33, 42), "screen");

		// The walk around the fence ends on the clicked cell.
		Assert.Equal(new Vector3(38, 0, 50), walked.Last());
		// The way passes the fence's north end rather than through it.
		Assert.Contains(walked, position => position.z >= 53.5f);
		Assert.DoesNotContain(walked, position => AStar.Instance.IsPositionBlocked(Helper.GetGridPosition(position)));
		Assert.NotNull(Start.Find(screen, "texture", "NoPathImage"));
		// The unreachable click did not move the player.
		Assert.Equal(new Vector3(38, 0, 50), Control.GetPlayer().transform.position);
	}

	[Fact]
	public void HudSetsTheSpeedOpensTheMenuAndHandsOutTools()
	{
		List<object> seen = new List<object>();
		Func<string> speed = () => { seen.Add(Time.timeScale); return "frames 1"; };
		Func<string> hand = () => { seen.Add(Control.GetPlayer().GetObjectInHandType()); return "frames 1"; };
		Func<string> menu = () => { seen.Add(GameState.Mode); return "frames 1"; };
		string[] screen = new Start().Here(ToFarm(story: false), "frames 30",
			Start.On("texture", "Pause"), speed, Start.On("texture", "Forward"), speed, Start.On("texture", "Play"), speed,
			Start.On("texture", "Slot1"), "frames 20", hand, "key Alpha2", "frames 20", hand, "key Alpha2", "frames 20", hand,
			"key Alpha1", "frames 20", hand, ClickCell(31, 53, "rclick"), "frames 20", hand,
			// the endless game leaves a stew on the farm: pick it up, put it down somewhere else
			ClickCell(29, 49), "frames 40", hand, ClickCell(31, 53, "rclick"), "frames 40", hand,
			Start.On("texture", "Options"), menu, Start.On("button", "Continue"), menu, "key Escape", "screen");

		// a slot takes the tool of another slot away; the tool in hand goes back to the tool belt on its own key and on a right click
		Assert.Equal(new object[] { 0f, 3f, 1f, ItemType.TrowelSteel, ItemType.WateringCanGreen, ItemType.None, ItemType.TrowelSteel, ItemType.None,
			ItemType.Scrap_Stew, ItemType.None, GameMode.Paused, GameMode.Normal }, seen);
		Assert.Equal(new Vector3(31, 0, 53), GameObject.Find("Scrap_Stew(Clone)").transform.position);
		foreach(string button in new[] { "Continue", "Save game", "Load game", "Options", "Main menu", "Quit" })
			Assert.NotNull(Start.Find(screen, "button", button));
		Assert.Equal(GameMode.Paused, GameState.Mode);
		Assert.Equal(0f, Time.timeScale);
		// The HUD is not drawn while the menu is open.
		Assert.Null(Start.Find(screen, "texture", "HudCenter"));
	}

	[Fact]
	public void TheDayGoesByAndTheLanternsBurnAtNight()
	{
		List<float> progress = new List<float>();
		List<Color> sun = new List<Color>();
		List<bool> lanterns = new List<bool>();
		List<string> hourHand = new List<string>();
		Func<string> look = () =>
		{
			progress.Add(Control.GetDaycycle().GetProgress());
			sun.Add(GameObject.Find("Sun").GetComponent<Light>().color);
			lanterns.Add(GameObject.Find("Lantern Light").GetComponent<Light>().enabled && GameObject.Find("Lantern Glass").renderer.material.name == "LanternNight");
			hourHand.Add(Start.Find(GUI.HostDrawnLines().ToArray(), "texture", "Hourhand"));
			return "frames 1";
		};
		// fast forward (3 game minutes in 20 s = 600 frames) through a day of 10 minutes; the mouse moves now and then, or the game would pause itself
		Func<int, string[]> minutes = count => Enumerable.Repeat(new[] { "move 100 100", "frames 300", "move 100 101", "frames 300" }, count).SelectMany(line => line).ToArray();
		new Start().Here(ToFarm(story: false), "frames 30", look, Start.On("texture", "Forward"), minutes(3), look, minutes(4), look);

		Assert.True(progress[0] < progress[1] && progress[1] < 0.61f && progress[2] > 0.61f, string.Join(" ", progress));
		// The lanterns burn only in the last look.
		Assert.Equal(new[] { false, false, true }, lanterns);
		Assert.Equal(3, sun.Distinct().Count());
		Assert.Equal(3, hourHand.Distinct().Count());
		Assert.DoesNotContain(null, hourHand);
	}

	[Fact]
	public void CameraMovesByKeysAndDraggingAndShowsTheMap()
	{
		List<Vector3> at = new List<Vector3>();
		List<Camera> current = new List<Camera>();
		Func<string> camera = () => { at.Add(Control.GetMainCamera().transform.position); current.Add(Control.GetCurrentCamera()); return "frames 1"; };
		// the middle button goes down at the screen's centre, the mouse moves 300 pixels left, the button goes up
		Func<string> middleDown = () => { Input.HostButton(2, true); return "move 960 540"; };
		Func<string> middleUp = () => { Input.HostButton(2, false); return "frames 1"; };
		new Start().Here(ToFarm(story: false), "move 960 540", "frames 30", camera, "key D", "frames 20", camera,
			middleDown, "move 760 540", "move 660 540", middleUp, camera, "key Tab", "frames 5", camera, "key Tab", "frames 5", camera,
			// a slow automatic move (as a chapter starts it), then the button held on the ground: the camera follows the walk at its height
			Start.Look(() => Control.GetCameraControls().MoveCameraTowardsPosition(new Vector3(32, 0, 50), 2)), "move 960 600", "press", "frames 20", "release", "frames 30", camera);

		Vector3 right = Control.GetMainCamera().transform.right;
		Assert.True(Vector3.Dot(at[1] - at[0], right) > 0.1f);
		Assert.True(Vector3.Dot(at[2] - at[1], right) > 3f);
		// Switching to the map with Tab leaves the main camera where it was.
		Assert.Equal(at[2], at[3]);
		Assert.Equal(new[] { "Camera Main", "Camera Main", "Camera Main", "Camera Map", "Camera Main", "Camera Main" }, current.Select(c => c.name));
		// Following the walk keeps the camera's height to three decimals.
		Assert.Equal(at[0].y, at[5].y, 3);
		Assert.Equal(GameMode.Normal, GameState.Mode);
	}

	// the grid rules the walks rest on, far from the farm's own cells
	[Fact]
	public void PathsGoAroundBlockedCellsAndEndNextToWhatCannotBeReached()
	{
		AStar grid = AStar.Instance;
		// Starts from an empty list so that only the cells added here block, far from the farm's
		// own.
		grid.ClearBlockingList();
		for(int z = 200; z <= 204; z++)
			grid.AddToBlockingList(205, z);
		// Eight cells ring (220, 220): the centre is free but cannot be reached.
		foreach(Vector2 cell in new[] { new Vector2(219, 219), new Vector2(220, 219), new Vector2(221, 219), new Vector2(219, 220), new Vector2(221, 220),
			new Vector2(219, 221), new Vector2(220, 221), new Vector2(221, 221) })
			grid.AddToBlockingList((int)cell.x, (int)cell.y, AStar.BlockingType.Grid);
		BaseCharacterWeight walker = new BaseCharacterWeight();

		IntVector2[] path = AStar.GetPath(new Vector3(203, 0, 202), new Vector3(207, 0, 202), walker);
		Assert.Equal(new IntVector2(207, 202), path.Last());
		// The path crosses x = 205 only above or below the wall.
		Assert.Contains(path, cell => cell.x == 205 && (cell.y < 200 || cell.y > 204));
		for(int i = 1; i < path.Length; i++)
		{
			Assert.False(grid.IsPositionBlocked(new Vector3(path[i].x, 0, path[i].y), walker));
			// no corner is cut: a diagonal step needs both cells beside it free
			Assert.False(grid.IsPositionBlocked(new Vector3(path[i].x, 0, path[i - 1].y), walker) || grid.IsPositionBlocked(new Vector3(path[i - 1].x, 0, path[i].y), walker));
		}

		// the fenced cell cannot be reached: the way ends beside the fence, and there is no path for a click
		Assert.False(AStar.PathExists(new Vector3(210, 0, 220), new Vector3(220, 0, 220)));
		Assert.True(AStar.PathExists(new Vector3(210, 0, 220), new Vector3(203, 0, 202)));
		// The nearest cell on the way is west of the ring, where 219 is fenced.
		Assert.Equal(new IntVector2(218, 220), AStar.GetPath(new Vector3(210, 0, 220), new Vector3(220, 0, 220), walker).Last());
		Assert.True(grid.IsPositionBlocked(new Vector3(300, 0, 10)));
		// Removes this test's cells from the list.
		grid.ClearBlockingList();
	}
}
