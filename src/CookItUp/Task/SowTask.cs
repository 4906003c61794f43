/*
 * A character walks next to a soil object and plants the seed it holds there. When the task is
 * considered, it queues a walk to the neighbouring cell nearest the owner and then a position
 * check. When it starts, the owner faces the soil, the marker hides, and the sow animation plays.
 * Perform waits until timePassed exceeds 1.66 before it creates the plant and consumes the seed.
 */
using UnityEngine;

public class SowTask : BaseTask
{
    private GameObject TargetSoil;

    public SowTask(GameObject targetSoil, BaseCharacter owner, bool createMarker = false) : base("Sow", "Sow", owner, null)
    {
        TargetSoil = targetSoil;
        if (createMarker)
        {
            // The marker sits on the soil's position snapped to the grid.
            CreateMarker(Helper.GetGridPosition(TargetSoil.transform.position));
        }
    }

    public GameObject GetTargetSoil()
    {
        return TargetSoil;
    }

    public override void OnTaskConsidered()
    {
        // The walk target is a cell next to the soil, picked relative to where the owner stands
        // now and weighted by the owner's character weight.
        Vector3 gotoTarget = Helper.GetNearestNeighbour(TargetSoil.transform.position, Owner.transform.position, Owner.GetCharacterWeight(), false);
        AddChild(new GotoTask(gotoTarget, Owner));
        AddChild(new CheckPositionTask(gotoTarget, this, Owner));
    }

    public override void OnTaskStarted()
    {
        Owner.LookAt(TargetSoil);

        SetMarkerVisibility(false);

        Owner.StopCarryAnimation(0.2f);

        Owner.PlayAnimation("sow", 0.1f);
    }

    public override void OnTaskFinished()
    {
        Owner.PlayAnimation("idle", 0.1f);
        Owner.StartCarryAnimation(0.1f);
    }

	public override void Perform(float timePassed)
	{
		// This check runs on every Perform call. If the seed leaves the hand or the soil gains a
		// plant, the task ends without sowing.
		if (Owner.ObjectInHand == null || (Owner.ObjectInHand.GetComponent<BaseSeed>() == null) || TargetSoil.GetComponent<Soil>().GetPlant() != null)
		{
            MarkFinished();
	        return;
	    }

		if (timePassed > 1.66f)
		{
			// Only a NormalPlantSeed creates a plant. Any other BaseSeed reaches MarkFinished
			// without planting and without OnSown.
			if (Owner.ObjectInHand.GetComponent<NormalPlantSeed>() != null)
			{
				Control.GetPlantManager().CreatePlant(Owner.ObjectInHand.GetComponent<NormalPlantSeed>().PlantType, TargetSoil.GetComponent<Soil>(), 0, 0);

				Owner.ObjectInHand.GetComponent<BaseSeed>().OnSown();
			}

			MarkFinished();
		}
	}

    public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
    {
        estimatedPosition = TargetSoil.transform.position;
        // Planning assumes one held item is used up, and leaves the estimated object in hand
        // unchanged.
        estimatedItemAmount -= 1;
    }

    public override bool IsEqual(BaseTask other)
    {
        // Two sow tasks count as equal only when they target the same soil object.
        return other.GetType() == typeof(SowTask) && (other as SowTask).GetTargetSoil() == GetTargetSoil();
    }
}
