using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The cooking game ("CookingGame"): Learn and Practice in the oven's cooking menu.
public class CookingGameTests
{
	// a drag down through the fruit in steps, the mouse following it where the screen shows it
	private static IEnumerable<Func<string>> Cut(string fruit)
	{
		// Keeps the last place the fruit was seen, so a step where it cannot be found moves to
		// where it last was; the first step must find it.
		int[] at = null;
		Func<int, Func<string>> move = dy => () =>
		{
			string seen = Start.Find(Scenes.VisibleObjects().ToArray(), "object", "Fruit " + fruit);
			// The second space-separated word of the object line holds the screen position as
			// "x,y".
			at = seen != null ? seen.Split(' ')[1].Split(',').Select(int.Parse).ToArray() : at;
			return "move " + at[0] + " " + (at[1] + dy);
		};
		// The press comes 250 pixels above the fruit and the release 100 below it, in steps of 50,
		// so the drag runs through the whole fruit.
		return new[] { move(-250), () => "press", move(-200), move(-150), move(-100), move(-50), move(0), move(50), move(100), () => "release" };
	}

	[Fact]
	public void LearnCutsTheRecipesFruitsIntoThePotAndTheFarmKeepsTheTimeEarned()
	{
		List<float> cookingTimes = new List<float>();
		// Reads the pasta's cooking time each time it runs; -1 before the recipe is learned.
		Func<string> cookingTime = Start.Look(() => cookingTimes.Add(Control.GetDishManager().GetDish(ItemType.Pasta).CookingTime));
		List<string[]> screens = new List<string[]>();
		int splatters = 0;
		// A snapshot of one screen: what the host drew, the visible objects and the scene name;
		// each call adds one entry to screens.
		Func<string> screen = () => { screens.Add(GUI.HostDrawnLines().Concat(Scenes.VisibleObjects()).Append("scene " + Application.loadedLevelName).ToArray()); return "#"; };
		// the spaghetti are offered to who has corn (Dish.IsAvailableToPlayer): the merchant's corn, put in the inventory here
		new Start().Here(GameTests.ToFarm(story: false), Start.Look(() => Control.GetPlayer().GetInventory().PutItem(ItemType.Corn, 1, false)),
			Start.On("object", "Oven"), "frames 200", cookingTime, Start.On("button", "Learn"), "frames 145",
			Cut("Wheat"), "frames 45", Cut("Egg"), "frames 45", Cut("Tomato"), "frames 20", screen, Start.Look(() => splatters = UnityEngine.Object.FindObjectsOfType<CookingGameSplatter>().Length),
			Start.On("button", "Back to the farm"), "frames 60", cookingTime, screen, Start.On("button", "Practice"), "frames 60", "key Escape", Start.On("button", "Restart"), "frames 30", screen,
			Start.On("button", "Skip"), "frames 60", cookingTime, Start.On("button", "Practice"), "frames 30", "key Escape", Start.On("button", "Stop cooking"), "frames 60", cookingTime, screen);

		// both halves of each fruit (wheat, egg, tomato) fell into the pot in time: three stars
		Assert.NotNull(Start.Find(screens[0], "label", "Perfect! Three stars."));
		// The cuts left splatters in the scene.
		Assert.True(splatters > 0);
		// learned in three-star time; a later Skip earns the one-star time (60 s), which does not take the better one away
		Assert.Equal(new[] { -1f, 30f, 30f, 30f }, cookingTimes);
		// back on the farm, the player stands at the oven's menu again (the saved CookMenuTask) with the dish's time
		Assert.Contains("scene Game", screens[1]);
		Assert.NotNull(Start.Find(screens[1], "label", "30s"));
		// Restart begins the game anew (the recipe shows during the count-down), Abort goes back to the farm's menu
		Assert.Contains("scene CookingGame", screens[2]);
		Assert.NotNull(Start.Find(screens[2], "label", "Recipe"));
		Assert.Contains("scene Game", screens[3]);
		Assert.NotNull(Start.Find(screens[3], "button", "Practice"));
	}
}
