/*
 * Completes when the player's grid position equals the target; the target is not snapped to the
 * grid here, so it must already be a grid position.
 */
using UnityEngine;

public class GotoQuest: BaseQuest
{
    string      Description;

    Vector3     TargetPosition;

    public GotoQuest(string description, Vector3 targetPosition, bool cacheResult)
        :base(cacheResult)
    {
        Description     = description;
        TargetPosition  = targetPosition;
    }

    protected override bool GetIsConditionMet()
    {
        return (Control.GetPlayer().GetGridPosition() == TargetPosition);
    }

    public override string GetDescription()
    {
        return Language.Get(Description);
    }
}
