/*
 * Quest condition met when the player has the given tool, or both tools when a second one is set;
 * the description is the localized text alone, with no progress count.
 */
using UnityEngine;

public class HaveToolsQuest: BaseQuest
{
	string Description;

    ItemType ItemType;

    ItemType ItemType2;

    public HaveToolsQuest(string description, ItemType itemType, bool cacheResult = true)
        :base(cacheResult)
    {
        Description  = description;
        ItemType     = itemType;
        // None makes the condition check only the first tool.
        ItemType2    = ItemType.None;
    }

	public HaveToolsQuest(string description, ItemType itemType, ItemType itemType2, bool cacheResult)
        :base(cacheResult)
    {
		Description  = description;
		ItemType     = itemType;
		ItemType2    = itemType2;
	}

    protected override bool GetIsConditionMet()
    {
        if (ItemType2 != ItemType.None)
        {
            return (Control.GetPlayer().HasTool(ItemType) &&
                Control.GetPlayer().HasTool(ItemType2));
        }
        return (Control.GetPlayer().HasTool(ItemType));
    }

    public override string GetDescription()
    {
        return Language.Get(Description);
    }
}
