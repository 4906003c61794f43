/*
 * Completes when the watering can assigned through SetWateringCan is filled to its maximum; until
 * a can is set, the check fails.
 */
using UnityEngine;

public class FillWateringCanQuest: BaseQuest
{
    WateringCan WateringCan;

    string Description;

    public FillWateringCanQuest(string description, bool cacheResult)
        :base(cacheResult)
    {
        Description = description;
    }

    public void SetWateringCan(WateringCan can)
    {
        WateringCan = can;
    }

    protected override bool GetIsConditionMet()
    {
        if (WateringCan == null)
        {
            return false;
        }

        // Requires the current tank to equal the maximum exactly.
        return (WateringCan.CurrentTank == WateringCan.MaximumTank);
    }

    public override string GetDescription()
    {
        return Language.Get(Description);
    }
}
