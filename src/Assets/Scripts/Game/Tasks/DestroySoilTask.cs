/*
 * Digs away a soil tile with a shovel. The constructor queues child tasks that walk onto the soil
 * and check the position. OnTaskStarted finishes quietly if the hand holds no Shovel or the
 * terrain no longer has soil there; otherwise it caches the shovel and starts the dig animation.
 * Perform reports progress until the shovel's TimeNeededToDig has passed, then removes the soil.
 */
using UnityEngine;

public class DestroySoilTask : BaseTask
{
    private Soil Soil;
    private Shovel Shovel;

	public DestroySoilTask(Soil soil, BaseCharacter owner, bool createMarker = false)
        : base("Destroy Soil", "Dig", owner, null)
	{
	    Soil = soil;
	    if (createMarker)
	    {
	        CreateMarker(Soil.transform.position);
	    }
	    AddChild(new GotoTask(Soil.transform.position, Owner));
	    AddChild(new CheckPositionTask(Soil.transform.position, this, Owner));
	}

	public UnityEngine.Vector3 GetTargetPosition()
	{
		return Soil.transform.position;
	}

	public override void OnTaskStarted()
	{
	    // Both failure cases finish rather than abort, so the task just ends without digging.
	    if (Owner.ObjectInHand == null || Owner.ObjectInHand.GetComponent<Shovel>() == null)
	    {
	        MarkFinished();
	        return;
	    }

	    if (!Control.GetTerrain().HasSoil(Soil.transform.position))
	    {
	        MarkFinished();
	        return;
	    }

	    Shovel = Owner.ObjectInHand.GetComponent<Shovel>(); // should not be null because of the previous checks

        Owner.PlayAnimation("dig", 0.1f);
	    Owner.StopCarryAnimation(0.2f);

        SetMarkerVisibility(false);
    }

	public override void Perform(float timePassed)
	{
		// Progress is elapsed time over dig time, so 0.5 s of a 2 s dig gives 0.25. With no cached
		// shovel the check fails, and the soil is removed on the first call.
		if (Shovel != null && timePassed < Shovel.TimeNeededToDig)
		{
			SetTaskProgress(timePassed / Shovel.TimeNeededToDig);
			return;
		}

		Soil.Remove();
		MarkFinished();

		Owner.StartCarryAnimation(0.2f);
	}

    public override void OnTaskFinished()
    {
        Owner.PlayAnimation("idle", 0.1f);
    }

	public override void UpdateEstimatedStates(ref UnityEngine.Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
	{
		estimatedPosition = GetTargetPosition();
	}

    public override void OnTaskAborted()
    {
        // Shovel is only set once the start checks pass, which is why it is null-checked here.
        if(Shovel != null)
        {
            Shovel.StopAllCoroutines();
        }
    }

    public override bool IsEqual(BaseTask other)
    {
        // Two soil tasks are equal when both target the same soil position.
        return other.GetType() == typeof(DestroySoilTask) && (other as DestroySoilTask).GetTargetPosition() == GetTargetPosition();
    }
}
