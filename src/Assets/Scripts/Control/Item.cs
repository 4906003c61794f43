using UnityEngine;

// What kind of thing an ItemType is (see the number blocks in ItemType).
public static class Item
{
	// Stackable goods that go into inventories, storages and trades: resources, produce and seeds, food, drinks and glasses.
	public static bool IsCollectable(ItemType type)
	{
		int value = (int)type;
		// The named lower bounds are inclusive and 400 and 2500 are exclusive. Corn through Salad
		// includes both ends.
		return (value >= (int)ItemType.Wood && value < 400)
			|| (value >= (int)ItemType.Corn && value <= (int)ItemType.Salad)
			|| (value >= (int)ItemType.Apple && value < 2500);
	}

	// Tools the player keeps (PlayerBehavior.AddTool) and equips.
	public static bool IsTool(ItemType type)
	{
		int value = (int)type;
		// Crate itself is not a tool, so a new tool must be numbered from Shovel up to below
		// Crate.
		return value >= (int)ItemType.Shovel && value < (int)ItemType.Crate;
	}
}
