/*
 * Completes when every child of the object found by name at construction has a Stone with zero or
 * fewer hitpoints; that object must exist when the quest is created.
 */
using UnityEngine;

public class ClearCurchQuest : BaseQuest
{
    GameObject ChurchStonesParent;

	public ClearCurchQuest()
        : base(true)
    {
        ChurchStonesParent = GameObject.Find("Stones Restaurant");
    }

    protected override bool GetIsConditionMet()
    {
        foreach (Transform stoneChild in ChurchStonesParent.transform)
        {
            Stone stone = stoneChild.GetComponent<Stone>();

            if (stone.Hitpoints > 0)
            {
                return false;
            }
        }
        return true;
    }

    public override string GetDescription()
    {
        return "Clear the church from all stones";
    }
}
