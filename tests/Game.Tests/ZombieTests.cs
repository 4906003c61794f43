using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Zombies on the farm of an endless game with zombies: they come in the evening, eat fruit, fight, are hit and turned back.
public class ZombieTests
{
	// fast forward into the evening, when the endless chapter sends its zombies; the mouse moves now and then, or the
	// game would pause itself; look runs between the steps of 20 frames (2 s of game time), or of fewer frames
	internal static IEnumerable<object> ToEvening(Func<string> look, int steps, bool peaceful = false, int frames = 20)
	{
		yield return GameTests.ToFarm(story: false, peaceful: peaceful);
		yield return "frames 30";
		yield return Start.On("texture", "Forward");
		for(int i = 0; i < steps; i++)
		{
			// Every third step the pointer moves, with y alternating between 100 and 101 (steps 0,
			// 3 and 6 give 100, 101 and 100), so each move is a real change.
			if(i % 3 == 0)
				yield return "move 100 " + (100 + i % 2);
			yield return "frames " + frames;
			yield return look;
		}
	}

	private static Zombie FirstZombie()
	{
		// This is null when no zombie is in the scene, and the looks below test for that.
		return UnityEngine.Object.FindObjectsOfType<Zombie>().FirstOrDefault();
	}

	[Fact]
	public void ZombiesComeInTheEveningAtTheSpawnersForTheFarmAndEatTheFruitTheyFind()
	{
		Zombie zombie = null;
		float progress = 0;
		Vector3 spawned = Vector3.zero;
		int level = 0;
		List<string> tasks = new List<string>();
		int fruitPickedUp = 0;
		Func<string> look = () =>
		{
			// Only the first zombie is followed; its time of day, spawn point and level are taken
			// on the frame it appears.
			if(zombie == null && FirstZombie() != null)
			{
				zombie = FirstZombie();
				progress = Control.GetDaycycle().GetProgress();
				spawned = zombie.transform.position;
				level = zombie.GetLevel();
			}
			if(zombie != null)
			{
				tasks.Add(zombie.GetTaskQueue().GetCurrentTask()?.GetType().Name);
				if(zombie.ObjectInHand != null && zombie.ObjectInHand.tag == "Fruit")
					fruitPickedUp++;
			}
			// it went back into the woods
			return progress > 0 && zombie == null ? "quit" : "frames 1";
		};
		new Start().Here(ToEvening(look, 2400, frames: 3));

		// the first comes in the evening from one of the spawners, with the level of its keyframe list
		Assert.InRange(progress, 0.64f, 0.84f);
		Assert.Contains(GameObject.FindGameObjectsWithTag("ZombieSpawner"), spawner => Vector3.Distance(spawner.transform.position, spawned) < 2);
		Assert.Equal(1, level);
		// it went for the fruit it found (the apples of the farm's tree, the produce lying on the farm), ate one and went back
		// into the woods
		Assert.True(fruitPickedUp > 0, string.Join(",", tasks));
		Assert.Contains("ZombieEatFruitTask", tasks);
		// Unity's == also holds for a destroyed object, so this passes once the zombie is gone,
		// where Assert.Null would not.
		Assert.True(zombie == null);
	}

	[Fact]
	public void AClickOnAZombieTakesThePlayerToItAndTheFightStunsTheLoser()
	{
		bool clicked = false;
		List<string> seen = new List<string>();
		Func<string> look = () =>
		{
			PlayerBehavior player = Control.GetPlayer();
			// Screen y counts from the bottom, so a y above 250 keeps the zombie clear of the HUD.
			if(!clicked && FirstZombie() != null && Scenes.VisibleObjects().Any(o => o.EndsWith(" Zombie"))
				&& Camera.main.WorldToScreenPoint(FirstZombie().collider.bounds.center).y > 250)
			{
				clicked = true;
				// The click runs at once, and its command is handed on as this frame's step.
				return Start.On("object", "Zombie")();
			}
			if(clicked)
			{
				// A fight outranks being stunned, which outranks the current task; "-" stands for
				// an empty queue.
				string state = player.IsFighting != null ? "fight" : player.GetIsStunned() ? "stunned" : player.GetTaskQueue().GetCurrentTask()?.GetType().Name ?? "-";
				// Only changes of state are kept, so the expected list holds no repeats.
				if(seen.Count == 0 || seen.Last() != state)
					seen.Add(state);
			}
			return seen.Contains("stunned") ? "quit" : "frames 1";
		};
		// sampled every few frames, as the fight lasts two seconds of game time
		new Start().Here(ToEvening(look, 2000, frames: 3));

		// the player walked to the zombie, fought it and lost: a fight with the player ends with the zombie as its winner
		Assert.Equal(new[] { "GotoZombieTask", "fight", "stunned" }, seen);
		Zombie zombie = FirstZombie();
		Assert.False(zombie.GetIsStunned());
		Assert.Null(zombie.IsFighting);
	}

	// a click where the main camera shows the object
	private static string ClickOn(Component thing)
	{
		Vector3 screen = Camera.main.WorldToScreenPoint(thing.collider.bounds.center);
		// The click counts y from the top: at a screen height of 1080, a point at y 300 is clicked
		// at 780.
		return "click " + Mathf.RoundToInt(screen.x) + " " + Mathf.RoundToInt(Screen.height - screen.y);
	}

	[Fact]
	public void AnAppleInHandIsThrownAtTheClickedZombieAndHitsIt()
	{
		List<string> seen = new List<string>();
		Zombie target = null;
		Func<string> look = () =>
		{
			PlayerBehavior player = Control.GetPlayer();
			// This runs only with empty hands and nothing queued, so the apple is not clicked
			// again while the player walks to it.
			if(target == null && player.GetObjectInHandType() == ItemType.None && player.GetTaskQueue().IsEmpty())
			{
				// a fallen apple of the farm's tree
				HandHeldObject apple = UnityEngine.Object.FindObjectsOfType<HandHeldObject>().FirstOrDefault(item => item.ItemType == ItemType.Apple && item.enabled && item.transform.position.y == 0);
				if(apple != null)
					return ClickOn(apple);
			}
			// a zombie in view, above the HUD
			if(target == null && player.GetObjectInHandType() == ItemType.Apple && FirstZombie() != null && Scenes.VisibleObjects().Any(o => o.EndsWith(" Zombie"))
				&& Camera.main.WorldToScreenPoint(FirstZombie().collider.bounds.center).y > 250)
			{
				target = FirstZombie();
				seen.Add("health " + target.Health);
				return ClickOn(target);
			}
			if(target != null)
			{
				string state = player.GetTaskQueue().GetCurrentTask()?.GetType().Name + (player.ObjectInHand != null ? " holding" : " thrown") + (target.GetIsStunned() ? " stunned " + target.Health : "");
				// seen is never empty here, because the health entry went in when the target was
				// set.
				if(seen.Last() != state)
					seen.Add(state);
				if(target.GetIsStunned() && !(player.GetTaskQueue().GetCurrentTask() is ThrowAtZombieTask))
					return "quit";
			}
			return "frames 1";
		};
		new Start().Here(ToEvening(look, 3500, frames: 3));

		// the player threw the apple at the zombie: it hit for 3 of its 6 health and stunned it
		Assert.Equal(new[] { "health 6", "ThrowAtZombieTask holding" }, seen.Take(2));
		// The hit took 3 of the 6 health.
		Assert.Equal("TaskQueueTask thrown stunned 3", seen.Last());
		Assert.All(seen.Skip(2).SkipLast(1), state => Assert.StartsWith("ThrowAtZombieTask thrown", state));
	}

	// the craftsman makes a slingshot for wood and a stone; put down beside the apple tree, it turns to the zombie that comes for the
	// apples, shoots a stone of the player's goods at it each time it reloads, and asks for stones when they are gone
	[Fact]
	public void ASlingshotFromTheCraftsmanShootsTheStonesOfThePlayerAtAZombieInRange()
	{
		Slingshot slingshot = null;
		Zombie zombie = null;
		List<string> seen = new List<string>();
		Func<string> look = () =>
		{
			slingshot = slingshot ?? UnityEngine.Object.FindObjectOfType<Slingshot>();
			int stones = Control.GetPlayer().GetInventory().GetAmount(ItemType.Stone);
			zombie = zombie ?? FirstZombie();
			string state = "stones " + stones + (zombie != null ? " health " + zombie.Health : "");
			if(seen.Count == 0 || seen.Last() != state)
				seen.Add(state);
			string asked = GUI.HostDrawnLines().FirstOrDefault(line => line.StartsWith("texture ") && line.EndsWith(" Stone"));
			if(stones == 0 && asked != null)
				seen.Add(asked);
			return stones == 0 && asked != null ? "quit" : "frames 1";
		};
		// Skip(2) drops ToEvening's farm setup and its first wait, since the farm is already set
		// up.
		new Start().Here(GameTests.ToFarm(story: false, peaceful: false), "frames 30",
			Start.On("object", "Axe"), "frames 150", TradingTests.Scrolled(16, 34), Start.On("object", "Storm Stump"), "frames 240",
			TradingTests.Scrolled(22, 51), Start.On("object", "Hammer"), "frames 150", TradingTests.Scrolled(16, 34), Start.On("object", "Storm Stone"), "frames 240",
			TradingTests.Scrolled(56, 45), TradingTests.Crafted("Slingshot"), Start.Look(() => seen.Add("in hand " + Control.GetPlayer().GetObjectInHandType())),
			TradingTests.Scrolled(38, 40), GameTests.ClickCell(36, 42, "rclick"), "frames 100", ToEvening(look, 3000, frames: 3).Skip(2));

		// the stones left after the price went one by one into the slingshot's shots, each a hit on the zombie
		Assert.Equal("in hand Slingshot", seen[0]);
		Assert.Equal(new Vector3(36, 0, 42), slingshot.transform.position);
		// Each of the 2 stones left takes 3 health, from 6 to 3 to 0, and each stone is gone
		// before its hit shows.
		Assert.Equal(new[] { "stones 2", "stones 2 health 6", "stones 1 health 6", "stones 1 health 3", "stones 0 health 3", "stones 0 health 0", "stones 0" }, seen.Skip(1).SkipLast(1));
		// the zombie gone, the next one in range finds it empty: it asks for a stone
		Assert.EndsWith(" Stone", seen.Last());
		Assert.Equal(1, Control.GetPlayer().GetInventory().GetAmount(ItemType.WoodPlank));
	}

	[Fact]
	public void PeacefulModeKeepsTheZombiesAway()
	{
		float progress = 0;
		int zombies = 0;
		Func<string> look = () =>
		{
			progress = Control.GetDaycycle().GetProgress();
			// The counts are summed over every frame, so a single zombie on any frame fails the
			// test.
			zombies += UnityEngine.Object.FindObjectsOfType<Zombie>().Length;
			// 0.85 lies past 0.84, the latest point by which the first zombie has come when
			// zombies are on.
			return progress > 0.85f ? "quit" : "frames 1";
		};
		new Start().Here(ToEvening(look, 300, peaceful: true));

		Assert.True(progress > 0.85f);
		Assert.Equal(0, zombies);
	}
}
