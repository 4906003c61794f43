/*
 * A character task that puts down whatever the owner holds, either where the owner stands or on
 * the nearest grid patch without soil. For a targeted drop, OnTaskConsidered queues a walk and a
 * position check to that patch. If the held item asks to be dropped from a neighbouring cell, the
 * walk goes to that neighbour instead. UpdateEstimatedStates records the item expected in hand for
 * the icon and marks the hand as empty afterwards.
 */
using UnityEngine;

public class DropObjectTask : BaseTask
{
    private UnityEngine.Vector3 TargetPosition;
    private ItemType DropObjectItemType;
    private bool DropOnTheSpot;

	
    // drop object on the spot
    public DropObjectTask(BaseCharacter owner, bool createMarker = false)
        : base("Drop Object", "DropObject", owner, null)
    {
        // TargetPosition keeps its default zero vector here, so IsEqual treats any two on-the-spot
        // drops as the same task.
        DropOnTheSpot = true;
    }
    
    // drop object on the nearest free soil patch
    public DropObjectTask(UnityEngine.Vector3 position, BaseCharacter owner, bool createMarker = false)
        : base("Drop Object", "DropObject", owner, null)
	{
		TargetPosition = FarmTerrain.FindNearestPatchWithoutSoil(position);
        if (createMarker)
        {
            CreateMarker(position);
        }
    }

    public UnityEngine.Vector3 GetTargetPosition()
	{
		return TargetPosition;
	}

	public override void OnTaskConsidered()
	{
	    UnityEngine.Vector3 dropObjectPosition = TargetPosition;
	    // With nothing in hand the task aborts before any walk is queued.
	    if (Owner.ObjectInHand == null)
	    {
	        MarkAborted(false);
	        return;
	    }

	    if (!DropOnTheSpot)
	    {
	        if (Owner.ObjectInHand.DropFromNearestNeighbour)
	        {
	            dropObjectPosition = Helper.GetNearestNeighbour(dropObjectPosition, Owner.transform.position, Owner.GetCharacterWeight(), true);
	        }

	        UnityEngine.Vector3 gotoPosition = Helper.GetGridPosition(dropObjectPosition);

	        AddChild(new GotoTask(gotoPosition, Owner));
	        AddChild(new CheckPositionTask(gotoPosition, this, Owner));
	    }
    }

    public override void Perform(float timePassed)
	{
	    if (DropOnTheSpot)
	    {
	        Owner.DropObject(true);
	    }
	    else
	    {
	        // The walk may stop at a neighbouring cell, but the object is still placed on the
	        // target patch itself.
	        Owner.DropObject(Helper.GetGridPosition(TargetPosition), true);
	    }
        
	    MarkFinished();
	}
    
	public override void UpdateEstimatedStates(ref UnityEngine.Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
	{
	    // The item type is only known from the planner's estimate, so the icon stays at its
	    // default until this runs.
	    DropObjectItemType = estimatedObjectInHand;
	    if (!DropOnTheSpot)
	    {
	        estimatedPosition = GetTargetPosition();
	    }
        estimatedObjectInHand = ItemType.Unknown;
    }
    
    public override ItemType GetIconItemType()
    {
        return DropObjectItemType;
    }

    public override bool IsEqual(BaseTask other)
    {
        return other.GetType() == typeof(DropObjectTask) && (other as DropObjectTask).GetTargetPosition() == GetTargetPosition();
    }
}
