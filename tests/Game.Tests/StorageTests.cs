using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Items, the inventory and the storages of the farm, played from a new endless game.
public class StorageTests
{
	/// <summary>
	/// Counts the storage's drawn pieces, meaning the enabled renderers of its children. The
	/// storage's own renderer is left out by its name. GameObject.Find gives null for a missing
	/// storage, so that case fails here.
	/// </summary>
	private static int Shown(string storage)
	{
		return GameObject.Find(storage).GetComponentsInChildren<MeshRenderer>().Count(r => r.enabled && r.gameObject.name != storage);
	}

	// the stew the endless game leaves on the farm is picked up; a right click on a dug patch puts it down beside the
	// patch, on the nearest cell without soil
	[Fact]
	public void PickUpAndDropBesideTheSoil()
	{
		List<object> seen = new List<object>();
		// Each look records what the player holds and costs one frame, so seen gets one entry per
		// look, in run order.
		Func<string> look = () => { seen.Add(Control.GetPlayer().GetObjectInHandType()); return "frames 1"; };
		new Start().Here(GameTests.ToFarm(story: false), "frames 30", "key Alpha1", "frames 20", GameTests.ClickCell(31, 50), GameTests.ClickCell(31, 50), "frames 150",
			"key Alpha1", "frames 20", look, Start.On("object", "Scrap_Stew(Clone)"), "frames 60", look, GameTests.ClickCell(31, 50, "rclick"), "frames 90", look);

		// The patch must really be dug, or putting the stew down beside the soil would prove
		// nothing.
		Assert.True(Control.GetTerrain().HasSoil(new Vector3(31, 0, 50)));
		// The three entries are taken before the pickup, after it, and after the right click.
		Assert.Equal(new object[] { ItemType.None, ItemType.Scrap_Stew, ItemType.None }, seen);
		// (30,0,49) is one cell diagonally off the clicked (31,0,50), so the stew did not land on
		// the patch itself.
		Assert.Equal(new Vector3(30, 0, 49), GameObject.Find("Scrap_Stew(Clone)").transform.position);
	}

	// the stump of the farm, struck with the axe, gives a wood at each strike: a popup over the player's head shows the gain
	// and goes after two seconds
	[Fact]
	public void StrikingTheStumpShowsEachGainInAPopupThatGoesAway()
	{
		List<string[]> screens = new List<string[]>();
		Func<string> look = () => { screens.Add(GUI.HostDrawnLines().ToArray()); return "frames 1"; };
		new Start().Here(GameTests.ToFarm(story: false), Start.On("object", "Axe"), "frames 150", Start.On("object", "Stump"),
			Enumerable.Repeat(look, 240), "frames 70", look);

		// The popup only needs to show in one of the 240 one-frame looks.
		string[] popup = screens.First(screen => Start.Find(screen, "texture", "Wood") != null);
		Assert.NotNull(Start.Find(popup, "texture", "SlotPlus"));
		Assert.Contains(popup, l => l.StartsWith("label ") && l.EndsWith(" 1"));
		// 70 frames after the last look, the wood icon is no longer drawn.
		Assert.Null(Start.Find(screens.Last(), "texture", "Wood"));
		// The popup's objects are gone, not merely hidden.
		Assert.Empty(GameObject.FindGameObjectsWithTag("ItemPopup"));
		// The strikes during the looks add up to three wood, one for each " 1" popup.
		Assert.Equal(3, Control.GetPlayer().GetInventory().GetAmount(ItemType.Wood));
	}

	// the stones lying on the farm fly into the player's storage when the player gets there; the stew the endless game
	// leaves on the farm is stored there (a click on the corn storage sends it there) and comes back out through its menu;
	// the tool cupboard has nothing to give yet
	[Fact]
	public void StoreInThePlayersStorageTakeBackThroughTheMenuAndFromAnEmptyCupboard()
	{
		List<object> seen = new List<object>();
		// Each look adds two entries: the item in hand and the stew counted in the inventory.
		Func<string> look = () => { seen.Add(Control.GetPlayer().GetObjectInHandType()); seen.Add(Control.GetPlayer().GetInventory().GetAmount(ItemType.Scrap_Stew)); return "frames 1"; };
		string[] menu = null;
		// The stones get 90 frames to fly in before their count is read once.
		string[] screen = new Start().Here(GameTests.ToFarm(story: false), "frames 30", Start.On("object", "Stone(Clone)"), "frames 90",
			Start.Look(() => seen.Add(Control.GetPlayer().GetInventory().GetAmount(ItemType.Stone))),
			Start.On("object", "Scrap_Stew(Clone)"), "frames 60", look, Start.On("object", "Corn Storage"), "frames 90", look,
			Start.Look(() => seen.Add(Control.GetPlayer().transform.position)), Start.On("object", "Player Storage"), "frames 2", "screen", Start.Look(() => menu = GUI.HostDrawnLines().ToArray()), Start.On("texture", "Scrap_Stew"), "frames 60", look,
			Start.On("object", "Tool Cupboard"), "frames 60", "screen", look);

		// the corn storage does not take the stew: the player takes it to the player's storage
		Assert.Equal(new object[] { 3, ItemType.Scrap_Stew, 0, ItemType.None, 1, new Vector3(28, 0, 51), ItemType.Scrap_Stew, 0, ItemType.Scrap_Stew, 0 }, seen);
		// Picked-up stones leave no object behind on the farm.
		Assert.Null(GameObject.Find("Stone(Clone)"));
		Assert.NotNull(Start.Find(menu, "label", "Your inventory"));
		// This is the screen after the tool cupboard: its scythe is drawn with a cross.
		Assert.NotNull(Start.Find(screen, "texture", "CrossImage"));
		Assert.NotNull(Start.Find(screen, "texture", "Scythe"));
		// Taking the stew out closed the player's storage menu.
		Assert.False(GameObject.Find("Player Storage").GetComponent<InventoryMenu>().enabled);
	}

	// the player takes the cart's shaft and pulls it along, then puts it down: it stays where it stood and blocks its cell
	[Fact]
	public void TheCartIsPulledAndPutDown()
	{
		List<object> seen = new List<object>();
		GameObject karren = null;
		// Three entries per look: the item in hand, the cart's position, and whether the cart's
		// position is blocked.
		Func<string> look = () => { seen.Add(Control.GetPlayer().GetObjectInHandType()); seen.Add(karren.transform.position); seen.Add(AStar.Instance.IsPositionBlocked(karren.transform.position)); return "frames 1"; };
		// The cart is found once, before it is taken, so every look reads the same object.
		new Start().Here(GameTests.ToFarm(story: false), "frames 30", Start.Look(() => karren = GameObject.Find("Cart(Clone)")),
			Start.On("object", "Cart(Clone)"), "frames 60", look, GameTests.ClickCell(30, 46), "frames 90", look, GameTests.ClickCell(28, 44, "rclick"), "frames 90", look);

		// the cart follows a step behind the player, who ends on the cell clicked; put down, it blocks the cell it stands on
		Assert.Equal(new object[] { ItemType.Cart, new Vector3(34, 0, 46), false, ItemType.Cart }, seen.Take(4).ToArray());
		// seen[4] must lie half a cell to a cell east of x 30, which is the side the cart came
		// from (x 34).
		Assert.InRange(((Vector3)seen[4]).x, 30.5f, 31f);
		// seen[5] is taken while the cart is still pulled and is not checked.
		Assert.Equal(new object[] { ItemType.None, true }, new[] { seen[6], seen[8] });
		// The put-down cart sits on (29,45), one cell diagonally off the player's (28,44).
		Assert.Equal(new Vector3(29, 0, 45), Helper.GetGridPosition((Vector3)seen[7]));
		Assert.Equal(new Vector3(28, 0, 44), Control.GetPlayer().transform.position);
	}

	// digging with the golden trowel now and then turns up an egg: the loot dropper throws it a cell or two away. Picked
	// up, it goes into the egg storage, whose pieces show how many it holds, comes back out and into the crate on the
	// farm; the empty tomato storage has nothing to give; the crate carried to the player's storage is emptied there
	[Fact]
	public void DugUpLootIsScatteredStoredTakenOutAndPutIntoTheCrate()
	{
		// Zero means "not found yet". No dug cell is the origin (x 31 to 33, z 40 to 48), so the
		// sentinel never mixes with a real cell.
		Vector3 dug = Vector3.zero, landed = Vector3.zero;
		HandHeldObject loot = null;
		List<object> seen = new List<object>();
		// Three entries per look: the item in hand, the eggs in the inventory, and the egg storage
		// pieces drawn.
		Func<string> look = () => { seen.Add(Control.GetPlayer().GetObjectInHandType()); seen.Add(Control.GetPlayer().GetInventory().GetAmount(ItemType.Egg)); seen.Add(Shown("Egg Storage")); return "frames 1"; };
		List<object> lines = new List<object> { GameTests.ToFarm(story: false), "frames 30", "key Alpha1", "frames 20" };
		foreach(int z in new[] { 48, 47, 45, 44, 43, 42, 41, 40 })
			foreach(int x in new[] { 31, 32, 33 })
			{
				// Once the egg is out, the remaining digs only wait.
				Func<string> dig = () => loot == null ? GameTests.ClickCell(x, z)() : "frames 1";
				// the loot is seen while it flies and where it lands
				Func<string> watch = () =>
				{
					// The first egg found stays the loot; ?? keeps it from being replaced by a
					// later one.
					loot = loot ?? UnityEngine.Object.FindObjectsOfType<HandHeldObject>().FirstOrDefault(h => h.ItemType == ItemType.Egg);
					// The cell being watched when the egg first shows counts as the cell that gave
					// it.
					if(loot != null && dug == Vector3.zero)
						dug = new Vector3(x, 0, z);
					if(loot != null)
						landed = loot.transform.position;
					// past the cell that gave the loot the run goes on quickly (a long wait without input would pause the game)
					return loot != null && dug != new Vector3(x, 0, z) ? "frames 1" : "frames 10";
				};
				// Each cell gets two digs and 15 watches, which is 150 frames of watching while no
				// egg has shown.
				lines.AddRange(new object[] { dig, dig, Enumerable.Repeat(watch, 15) });
			}
		lines.AddRange(new object[] { "key Alpha1", "frames 20", Start.On("object", "Egg(Clone)"), "frames 90", look,
			Start.On("object", "Egg Storage"), "frames 120", look, Start.On("object", "Egg Storage"), "frames 60", look,
			Start.On("object", "Crate(Clone)"), "frames 90", look, Start.On("object", "Tomato Storage"), "frames 60", "screen", look,
			Start.Look(() => seen.Add(GameObject.Find("Crate(Clone)").GetComponent<Crate>().GetItems()[0])), Start.On("object", "Crate(Clone)"), "frames 60",
			Start.On("object", "Player Storage"), "frames 120", look });
		string[] screen = new Start().Here(lines.ToArray());

		// "A cell or two away", diagonals included: 1, √2 ≈ 1.41, 2 and √5 ≈ 2.24 all lie in [1,
		// 2.5).
		Assert.True(Vector3.Distance(dug, landed) >= 1 && Vector3.Distance(dug, landed) < 2.5f, dug + " " + landed);
		// The egg comes to rest on a cell's point, within 0.01.
		Assert.True(Vector3.Distance(landed, Helper.GetGridPosition(landed)) < 0.01f);
		// the crate is carried to the player's storage, which takes the egg out of it
		Assert.Equal(new object[] { ItemType.Egg, 0, 0, ItemType.None, 1, 1, ItemType.Egg, 0, 0, ItemType.None, 0, 0, ItemType.None, 0, 0,
			ItemType.Egg, ItemType.Crate, 1, 1 }, seen);
		Assert.True(GameObject.Find("Crate(Clone)").GetComponent<Crate>().IsEmpty());
		// The crate's egg piece is hidden again once the crate is emptied.
		Assert.False(GameObject.Find("Crate(Clone)").transform.Find("Contents/Egg 1").renderer.enabled);
		Assert.NotNull(Start.Find(screen, "texture", "CrossImage"));
		Assert.NotNull(Start.Find(screen, "texture", "Tomato"));
	}

	// the inventory menu draws a slot for each kind the player has, with its count, sorted by kind and within a kind by
	// value (the stones before the stew stored earlier), empty slots after them; the mouse over a slot shows the item's name
	[Fact]
	public void TheInventoryCountsSortsAndDrawsItsSlotsWithTooltips()
	{
		string[] menu = null;
		// The mouse goes 20 px right of and below the stone slot's drawn point, inside the slot,
		// so the last screen shows its tooltip.
		string[] screen = new Start().Here(GameTests.ToFarm(story: false), "frames 30",
			Start.On("object", "Scrap_Stew(Clone)"), "frames 60", Start.On("object", "Player Storage"), "frames 60", Start.On("object", "Stone(Clone)"), "frames 90",
			Start.On("object", "Player Storage"), "frames 2", Start.Look(() => menu = GUI.HostDrawnLines().ToArray()),
			() => { string[] stone = Start.Find(menu, "texture", "Stone").Split(' ')[1].Split(','); return "move " + (int.Parse(stone[0]) + 20) + " " + (int.Parse(stone[1]) + 20); }, "frames 2", "screen");

		// The second space-separated word of a texture line is its comma-separated position; every
		// part of it must parse as an int.
		int[] stew = Start.Find(menu, "texture", "Scrap_Stew").Split(' ')[1].Split(',').Select(int.Parse).ToArray();
		int[] stone = Start.Find(menu, "texture", "Stone").Split(' ')[1].Split(',').Select(int.Parse).ToArray();
		// The stone sorts before the stew although it was stored later: same row, and the stew one
		// 70 px slot to the right.
		Assert.Equal(stew[1], stone[1]);
		Assert.Equal(stone[0] + 70, stew[0]);
		// A slot under the mouse is drawn as SlotHover, so both kinds are counted: 16 slots in
		// all.
		Assert.Equal(16, menu.Count(line => line.StartsWith("texture ") && line.EndsWith(" Slot")) + menu.Count(line => line.EndsWith(" SlotHover")));
		// The stone's count label starts one pixel right of its slot and reads 3.
		Assert.Contains(menu, line => line.StartsWith("label " + (stone[0] + 1) + ",") && line.EndsWith(" 3"));
		// The name shows only once the mouse is over the slot.
		Assert.Null(Start.Find(menu, "label", "Stone"));
		Assert.NotNull(Start.Find(screen, "label", "Stone"));
		Assert.NotNull(Start.Find(screen, "texture", "SlotHover"));
	}
}
