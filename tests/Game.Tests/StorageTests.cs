using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Items, the inventory and the storages of the farm, played from a new endless game.
public class StorageTests
{
	private static int Shown(string storage)
	{
		return GameObject.Find(storage).GetComponentsInChildren<MeshRenderer>().Count(r => r.enabled && r.gameObject.name != storage);
	}

	// the stew the endless game leaves on the farm goes into the player's storage and comes back out through its menu;
	// the tool cupboard has nothing to give yet
	[Fact]
	public void StoreInThePlayersStorageTakeBackThroughTheMenuAndFromAnEmptyCupboard()
	{
		List<object> seen = new List<object>();
		Func<string> look = () => { seen.Add(Control.GetPlayer().GetObjectInHandType()); seen.Add(Control.GetPlayer().GetInventory().GetAmount(ItemType.Scrap_Stew)); return "frames 1"; };
		string[] menu = null;
		string[] screen = new Start().Here(GameTests.ToFarm(story: false), "frames 30",
			Start.On("object", "Scrap_Stew(Clone)"), "frames 60", look, Start.On("object", "Player Storage"), "frames 60", look,
			Start.On("object", "Player Storage"), "frames 2", "screen", Start.Look(() => menu = GUI.HostDrawnLines().ToArray()), Start.On("texture", "Scrap_Stew"), "frames 60", look,
			Start.On("object", "Tool Cupboard"), "frames 60", "screen", look);

		Assert.Equal(new object[] { ItemType.Scrap_Stew, 0, ItemType.None, 1, ItemType.Scrap_Stew, 0, ItemType.Scrap_Stew, 0 }, seen);
		Assert.NotNull(Start.Find(menu, "label", "Your inventory"));
		Assert.NotNull(Start.Find(screen, "texture", "CrossImage"));
		Assert.NotNull(Start.Find(screen, "texture", "Scythe"));
		Assert.Null(GameObject.Find("Player Storage").GetComponent<InventoryMenu>().enabled ? "open" : null);
	}

	// the bundle of corn flies into the corn storage, whose pieces show what it holds; a corn taken out goes into the
	// crate on the farm; the empty tomato storage has nothing to give
	[Fact]
	public void CollectIntoAnItemStorageTakeOutAndPutIntoTheCrate()
	{
		List<object> seen = new List<object>();
		Func<string> look = () => { seen.Add(Control.GetPlayer().GetObjectInHandType()); seen.Add(Control.GetPlayer().GetInventory().GetAmount(ItemType.Corn)); seen.Add(Shown("Corn Storage")); return "frames 1"; };
		string[] screen = new Start().Here(GameTests.ToFarm(story: false), "frames 30",
			Start.On("object", "Corn"), "frames 90", look, Start.On("object", "Corn Storage"), "frames 90", look,
			Start.On("object", "Crate(Clone)"), "frames 90", look, Start.On("object", "Tomato Storage"), "frames 60", "screen", look);

		Assert.Equal(new object[] { ItemType.None, 3, 3, ItemType.Corn, 2, 2, ItemType.None, 2, 2, ItemType.None, 2, 2 }, seen);
		Assert.Null(GameObject.Find("Corn"));
		Assert.Equal(ItemType.Corn, GameObject.Find("Crate(Clone)").GetComponent<Crate>().GetItems()[0]);
		Assert.True(GameObject.Find("Crate(Clone)").transform.Find("Contents/Corn 1").renderer.enabled);
		Assert.NotNull(Start.Find(screen, "texture", "CrossImage"));
		Assert.NotNull(Start.Find(screen, "texture", "Tomato"));
	}

	// the player takes the cart's shaft and pulls it along, then puts it down: it stays where it stood and blocks its cell
	[Fact]
	public void TheCartIsPulledAndPutDown()
	{
		List<object> seen = new List<object>();
		GameObject karren = null;
		Func<string> look = () => { seen.Add(Control.GetPlayer().GetObjectInHandType()); seen.Add(karren.transform.position); seen.Add(AStar.Instance.IsPositionBlocked(karren.transform.position)); return "frames 1"; };
		new Start().Here(GameTests.ToFarm(story: false), "frames 30", Start.Look(() => karren = GameObject.Find("Karren")),
			Start.On("object", "Karren"), "frames 60", look, GameTests.ClickCell(30, 46), "frames 90", look, GameTests.ClickCell(28, 44, "rclick"), "frames 90", look);

		// the cart follows a step behind the player, who ends on the cell clicked; put down, it blocks the cell it stands on
		Assert.Equal(new object[] { ItemType.Cart, new Vector3(34, 0, 46), false, ItemType.Cart }, seen.Take(4).ToArray());
		Assert.InRange(((Vector3)seen[4]).x, 30.5f, 31f);
		Assert.Equal(new object[] { ItemType.None, true }, new[] { seen[6], seen[8] });
		Assert.Equal(new Vector3(29, 0, 45), Helper.GetGridPosition((Vector3)seen[7]));
		Assert.Equal(new Vector3(28, 0, 44), Control.GetPlayer().transform.position);
	}
}
