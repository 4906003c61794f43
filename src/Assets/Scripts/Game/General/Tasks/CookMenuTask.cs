/*
 * Walks the owner to the grid cell in front of an oven, confirms the arrival, then faces the oven
 * and opens its menu in a single Perform. Positions are snapped with Helper.GetGridPosition, and
 * the marker sits one unit above the snapped oven position. Nothing task-specific is saved.
 */
using UnityEngine;

public class CookMenuTask : BaseTask
{
	private Oven TargetOven;
	
    public CookMenuTask(Oven targetOven, BaseCharacter owner, bool createMarker = false) : base("Cook", "Cook", owner)
    {
        TargetOven = targetOven;
		
		if (createMarker)
		{
			CreateMarker(Helper.GetGridPosition(TargetOven.transform.position) + new Vector3(0, 1, 0));
		}

        Vector3 pos = Helper.GetGridPosition(TargetOven.transform.position + TargetOven.transform.forward);
        AddChild(new GotoTask(pos, Owner, false, false));
		AddChild(new CheckPositionTask(pos, this, Owner));
    }

    public override void Perform(float timePassed)
    {
		Owner.transform.LookAt(TargetOven.transform.position);
        TargetOven.OpenMenu();
        MarkFinished();
    }

    public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
    {
        estimatedPosition = Helper.GetGridPosition(TargetOven.transform.position + TargetOven.transform.forward);
    }
    
    public override bool IsEqual(BaseTask other)
    {
        // Any CookMenuTask counts as equal, whatever its oven.
        return other.GetType() == typeof(CookMenuTask);
    }

    //No "Task", "Children" and "CurrentTask" element (these will be handled separately)
    protected override void OnSerialize(SerializerBaseWriter writer)
    {
    }

    public static BaseTask CreateDeserialized(SerializerBaseReader reader, int version, BaseCharacter owner, bool createMarker)
    {
        // The oven is not stored; loading requires a scene object named Oven that has an Oven
        // component.
        return new CookMenuTask(GameObject.Find("Oven").GetComponent<Oven>(), owner, createMarker);
    }
}
