/*
 * Tracks whether the player's inventory holds at least two of each of five fruit types, and adds a
 * progress count to the localized description.
 */
using UnityEngine;

public class HaveTwoOfEveryFruitQuest : BaseQuest
{
	
	private string Description;
	
	public HaveTwoOfEveryFruitQuest()
		: base(true)
	{
		Description = "QUEST_PREFACE_HAVE_TWO_FRUIT";
	}
	
	protected override bool GetIsConditionMet()
	{
		// Every one of the five checks must pass. This is true exactly when the clamped sum in
		// GetAmount reaches 10.
		return Control.GetPlayer().GetInventory().GetAmount(ItemType.FruitAppleGreen) >= 2 &&
			Control.GetPlayer().GetInventory().GetAmount(ItemType.FruitAppleRed) >= 2 &&
			Control.GetPlayer().GetInventory().GetAmount(ItemType.FruitBanana) >= 2 &&
			Control.GetPlayer().GetInventory().GetAmount(ItemType.FruitPlumRed) >= 2 &&
			Control.GetPlayer().GetInventory().GetAmount(ItemType.FruitSwampCoconut) >= 2;
	}
	
	private int GetAmount()
	{
		// Each fruit adds at most 2, so 5 green apples and 1 banana give 2 + 1 = 3 rather than 6,
		// and the total tops out at 10.
		return Mathf.Clamp(Control.GetPlayer().GetInventory().GetAmount(ItemType.FruitAppleGreen), 0, 2) +
			Mathf.Clamp(Control.GetPlayer().GetInventory().GetAmount(ItemType.FruitAppleRed), 0, 2) +
			Mathf.Clamp(Control.GetPlayer().GetInventory().GetAmount(ItemType.FruitBanana), 0, 2) +
			Mathf.Clamp(Control.GetPlayer().GetInventory().GetAmount(ItemType.FruitPlumRed), 0, 2) +
			Mathf.Clamp(Control.GetPlayer().GetInventory().GetAmount(ItemType.FruitSwampCoconut), 0, 2);
	}
	
	public override string GetDescription()
	{
		// The 10 here is five fruit types times two each, so it must change along with the fruit
		// lists above.
		return Language.Get(Description) + " (" + GetAmount() + "/10)";
	}
	
}
