using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The farm ("Game" scene), reached from the main menu through the character designer and the difficulty menu.
public class GameTests
{
	// Input lines made when the start reads them: like a player, a line can look at what the game shows now
	// (the GUI drawn in the last frame, where a cell of the farm is on the screen).
	private class LiveLines : TextReader
	{
		private readonly Queue<Func<string>> Lines;

		public LiveLines(IEnumerable<Func<string>> lines)
		{
			Lines = new Queue<Func<string>>(lines);
		}

		public override string ReadLine()
		{
			return Lines.Count > 0 ? Lines.Dequeue()() : null;
		}
	}

	private static string[] Play(Start start, params object[] lines)
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", start.DataPath);
		List<Func<string>> all = new List<Func<string>>();
		foreach(object line in lines)
		{
			if(line is string text)
				all.Add(() => text);
			else if(line is Func<string> live)
				all.Add(live);
			else if(line is string[] texts)
				all.AddRange(texts.Select(t => (Func<string>)(() => t)));
			else
				all.AddRange((IEnumerable<Func<string>>)line);
		}
		StringWriter output = new StringWriter();
		Driver.Run(new LiveLines(all), output);
		return output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
	}

	private static Func<string> ClickOn(string kind, string text)
	{
		return () => Start.Click(GUI.HostDrawnLines().ToArray(), kind, text);
	}

	// a click on the ground of a farm cell, where the current camera shows it
	private static Func<string> ClickCell(int x, int z, string command = "click")
	{
		return () =>
		{
			Vector3 screen = Control.GetCurrentCamera().WorldToScreenPoint(new Vector3(x, 0, z));
			return command + " " + Mathf.RoundToInt(screen.x) + " " + Mathf.RoundToInt(Screen.height - screen.y);
		};
	}

	// main menu → character designer (a named woman) → difficulty menu → the farm
	private static IEnumerable<Func<string>> ToFarm(bool story, bool tutorial = false, bool peaceful = true)
	{
		List<Func<string>> lines = new List<Func<string>> { () => "frames 90", ClickOn("button", story ? "Story" : "Endless game"), () => "frames 30" };
		if(!story)
			lines.AddRange(new[] { ClickOn("button", "Start"), () => "frames 30" });
		lines.AddRange(new[] { () => "frames 90", ClickOn("button", "Female"), ClickOn("textfield", ""), () => "type Tom", ClickOn("button", "Start game"), () => "frames 10" });
		if(story)
			lines.Add(ClickOn("toggle", tutorial ? "[ ] Yes, show me how it works" : "[ ] No, I know how to farm"));
		if(peaceful)
			lines.Add(ClickOn("toggle", "[ ] No, leave me in peace"));
		lines.AddRange(new[] { ClickOn("button", "Let's go"), () => "frames 120" });
		return lines;
	}

	// the prologue's opening: the camera flies in, the mentor speaks three times
	private static readonly string[] AfterOpening = { "frames 150", "key Space", "frames 10", "key Space", "frames 10", "key Space", "frames 10" };

	[Fact]
	public void NewStoryGameReachesTheFarm()
	{
		string[] screen = Play(new Start(), ToFarm(story: true), AfterOpening, "screen");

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
		Assert.Equal(Scenes.FarmStart, player.transform.position);
		Assert.Equal(GameMode.Normal, GameState.Mode);
	}

	[Fact]
	public void ClickOnTheGroundWalksAroundBlockedCellsOrSaysThereIsNoPath()
	{
		List<Vector3> walked = new List<Vector3>();
		Func<string> step = () => { walked.Add(Control.GetPlayer().transform.position); return "frames 10"; };
		// the prologue's fence runs along x = 36 from z = 42 to 53, its gap at z = 48 is closed by the cell east of it
		string[] screen = Play(new Start(), ToFarm(story: true), AfterOpening, ClickCell(38, 50), Enumerable.Repeat(step, 12), ClickCell(36, 45), "screen");

		Assert.Equal(new Vector3(38, 0, 50), walked.Last());
		Assert.Contains(walked, position => position.z >= 53.5f);
		Assert.DoesNotContain(walked, position => AStar.Instance.IsPositionBlocked(Helper.GetGridPosition(position)));
		Assert.NotNull(Start.Find(screen, "texture", "NoPathImage"));
		Assert.Equal(new Vector3(38, 0, 50), Control.GetPlayer().transform.position);
	}

	[Fact]
	public void HudSetsTheSpeedOpensTheMenuAndHandsOutTools()
	{
		List<object> seen = new List<object>();
		Func<string> speed = () => { seen.Add(Time.timeScale); return "frames 1"; };
		Func<string> hand = () => { seen.Add(Control.GetPlayer().GetObjectInHandType()); return "frames 1"; };
		string[] screen = Play(new Start(), ToFarm(story: false), "frames 30",
			ClickOn("texture", "Pause"), speed, ClickOn("texture", "Forward"), speed, ClickOn("texture", "Play"), speed,
			ClickOn("texture", "Slot1"), "frames 20", hand, "key Alpha2", "frames 20", hand, (Func<string>)(() => { var p = Control.GetPlayer(); Console.WriteLine("DBG " + p.GetTaskQueue().GetLastTask()?.GetType() + p.EstimatedObjectInHand + " " + p.GetTaskQueue().GetNumberOfTasks() + " " + GameState.Mode + " " + string.Join(",", p.GetTools())); return "frames 1"; }), ClickCell(31, 53, "rclick"), (Func<string>)(() => { var p = Control.GetPlayer(); Console.WriteLine("DBG2 " + p.EstimatedObjectInHand + " " + p.GetTaskQueue().GetNumberOfTasks() + " " + GameState.Mode+ " " + Input.mousePosition); return "frames 1"; }), "frames 20", hand,
			// the endless game leaves a stew on the farm: pick it up, put it down somewhere else
			ClickCell(29, 49), "frames 40", hand, ClickCell(31, 53, "rclick"), "frames 40", hand,
			"key Escape", "screen");

		Assert.Equal(new object[] { 0f, 3f, 1f, ItemType.TrowelSteel, ItemType.WateringCanGreen, ItemType.None, ItemType.Scrap_Stew, ItemType.None }, seen);
		Assert.Equal(new Vector3(31, 0, 53), GameObject.Find("Scrap_Stew(Clone)").transform.position);
		foreach(string button in new[] { "Continue", "Save game", "Load game", "Options", "Main menu", "Quit" })
			Assert.NotNull(Start.Find(screen, "button", button));
		Assert.Equal(GameMode.Paused, GameState.Mode);
		Assert.Null(Start.Find(screen, "texture", "HudCenter"));
	}
}
