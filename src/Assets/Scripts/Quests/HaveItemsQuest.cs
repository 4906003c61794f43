/*
 * Quest condition that counts an item type in the player's inventory and, if that falls short and
 * a tag is set, adds the number of tagged scene objects. An optional second item is checked the
 * same way, and both must reach their amounts. The description shows progress only for single-item
 * quests that need more than one.
 */
using UnityEngine;

public class HaveItemsQuest: BaseQuest
{
	string Description;

    ItemType ItemType;

    ItemType ItemType2;

    int Amount;

    int Amount2;

    int Counter;

    int Counter2;

    string CheckTag;

    string CheckTag2;

    public HaveItemsQuest(string description, ItemType itemType, int amount, string checkTag = "", bool cacheResult = true)
        :base(cacheResult)
    {
		Description = description;
		ItemType    = itemType;
		// ItemType.None marks the second item as unused, so only the first is checked.
		ItemType2   = ItemType.None;
		Amount      = amount;
		Amount2     = 0;
		CheckTag    = checkTag;
		CheckTag2   = string.Empty;
	}

    public HaveItemsQuest(string description, ItemType itemType, int amount, string checkTag, ItemType itemType2, int amount2, string checkTag2, bool cacheResult)
        :base(cacheResult)
	{
		Description = description;
		ItemType    = itemType;
		ItemType2   = itemType2;
		Amount      = amount;
		Amount2     = amount2;
		CheckTag    = checkTag;
		CheckTag2   = checkTag2;
	}

    protected override bool GetIsConditionMet()
    {
		bool result1 = false;
		bool result2 = false;
		
		// See how many already are in the inventory
		Counter = Control.GetPlayer().GetInventory().GetAmount(ItemType);
		result1 = (Counter >= Amount);
		
		// If not all are in the inventory, check how many are on the ground
		if (!result1 && CheckTag != string.Empty)
		{
			// Each tagged object counts as one item, so 2 in the inventory plus 3 tagged objects
			// meets an Amount of 5.
			Counter += GameObject.FindGameObjectsWithTag(CheckTag).Length;
		}
		
		// Now check again
		result1 = (Counter >= Amount);
		
		// See if second item is also requested
		if (ItemType2 != ItemType.None)
		{
			Counter2 = Control.GetPlayer().GetInventory().GetAmount(ItemType2);
			result2 = (Counter2 >= Amount2);
			
			if (!result2 && CheckTag2 != string.Empty)
			{
				Counter2 += GameObject.FindGameObjectsWithTag(CheckTag2).Length;
			}
			
			result2 = (Counter2 >= Amount2);
			
			return (result1 && result2);
		}

        return (result1);
    }

    public override string GetDescription()
    {
		// Counter holds the value left by the most recent condition check.
		if (ItemType2 == ItemType.None && Amount > 1)
		{
			return Language.Get(Description) + " (" + Counter + "/" + Amount + ")";
		}
		
        return Language.Get(Description);
    }
}
