using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The woods: the farm's scene entrance leads there with the player's tools; what is gathered there comes back to the farm.
public class WoodsTests
{
	// drags the view with the middle button by (dx, dy) pixels
	internal static IEnumerable<Func<string>> Drag(int dx, int dy)
	{
		// The press starts at 960 540 and the pointer gets there in two halves; with dx 440 it
		// passes 1180 before it stops at 1400.
		yield return () => { Input.HostButton(2, true); return "move 960 540"; };
		yield return () => "move " + (960 + dx / 2) + " " + (540 + dy / 2);
		yield return () => "move " + (960 + dx) + " " + (540 + dy);
		// The button is released only after the last move, so the whole path counts as one drag.
		yield return () => { Input.HostButton(2, false); return "frames 1"; };
	}

	[Fact]
	public void TheWoodsTakeThePlayersToolsGiveStonesAndZombiesAndTheWayBackBringsTheStonesHome()
	{
		List<object> seen = new List<object>();
		Func<string> woods = () =>
		{
			seen.Add(Application.loadedLevelName + " " + Control.GetPlayer().transform.position + " " + string.Join(",", Control.GetPlayer().GetTools())
				+ " zombies " + UnityEngine.Object.FindObjectsOfType<ZombieWoods>().Length);
			return "frames 1";
		};
		// The cast holds only while the woods chapter runs, so the stones are read before the way
		// back.
		Func<string> stones = () => { seen.Add(((WoodsChapter)Control.GetStoryteller().CurrentChapter).GetStoneCounter()); return "frames 1"; };
		// the endless game's golden shovel digs up the golden hammer in the woods, which breaks the stones (an item is named
		// after its type, which has several names: the one the game gives it)
		string[] screen = new Start().Here(GameTests.ToFarm(story: false), "frames 30", Drag(440, -490), Drag(440, -490), "frames 30",
			Start.On("object", "Woods Entrance"), "frames 600", woods, "key Alpha1", "frames 30", GameTests.ClickCell(52, 19), GameTests.ClickCell(52, 19), "frames 300",
			Start.On("object", ItemType.GoldenHammer + "(Clone)"), "frames 200", Start.On("object", "Stone"), "frames 600", stones,
			// a click on a zombie of the woods (the view dragged up to where it strolls about its spawn point, and back to the
			// way out): the player loses the fight and half of the stones
			Enumerable.Repeat(Drag(0, 450), 4), Drag(500, 300), "frames 10", Start.On("object", "Zombie"), "frames 300", stones,
			Drag(-500, -300), "frames 10", Drag(0, -450), "frames 10", Drag(0, -450), "frames 10", Start.On("object", "Farm Entrance"), "frames 600", "screen");

		// The 3 stones fall to 2 after the lost fight, so the lost half of 3 comes to 1.
		Assert.Equal(new object[] { "Woods (50.0, 0.0, 9.0) " + ItemType.GoldenShovel + " zombies 2", 3, 2 }, seen);
		Assert.Contains("scene Game", screen);
		Assert.Equal(new Vector3(3, 0, 45), Control.GetPlayer().transform.position);
		// These are the 2 stones that were left after the fight and came home.
		Assert.Equal(2, Control.GetPlayer().GetInventory().GetAmount(ItemType.Stone));
		Assert.True(Control.GetPlayer().HasTool(ItemType.GoldenShovel));
	}

	// the farm's axe and scythe, picked up, go along to the woods: a stump gives wood, a weed grass; the way back puts them into
	// the player's goods on the farm, each shown in a popup over the player
	[Fact]
	public void TheToolsBroughtAlongGatherWoodAndWeedsThatTheWayBackBringsHome()
	{
		List<int> counted = new List<int>();
		// The counters are read in the woods, before the farm entrance is clicked, while the woods
		// chapter is still the current one.
		Func<string> count = () => { WoodsChapter woods = (WoodsChapter)Control.GetStoryteller().CurrentChapter; counted.Add(woods.GetWoodCounter()); counted.Add(woods.GetWeedCounter()); return "frames 1"; };
		List<string> popups = new List<string>();
		// Popups are collected only once the farm scene has loaded; the 500 repeats give 500
		// frames of looking.
		Func<string> look = () => { if(Application.loadedLevelName == "Game") popups.AddRange(GUI.HostDrawnLines().Where(line => line.StartsWith("texture "))); return "frames 1"; };
		new Start().Here(GameTests.ToFarm(story: false), "frames 30", Start.On("object", "Axe"), "frames 150", Start.On("object", "Scythe"), "frames 150",
			Drag(440, -490), Drag(440, -490), "frames 30", Start.On("object", "Woods Entrance"), "frames 600",
			Start.On("object", "Stump"), "frames 400", Start.On("object", "Weed"), "frames 300", count, Start.On("object", "Farm Entrance"), Enumerable.Repeat(look, 500));

		Assert.Equal(new[] { 3, 1 }, counted);
		Assert.Equal("Game", Application.loadedLevelName);
		Assert.Equal(3, Control.GetPlayer().GetInventory().GetAmount(ItemType.Wood));
		Assert.Equal(1, Control.GetPlayer().GetInventory().GetAmount(ItemType.Grass));
		Assert.Contains(popups, line => line.EndsWith(" Wood"));
		Assert.Contains(popups, line => line.EndsWith(" Gras"));
	}
}
