/*
 * Spreads fertilizer from the owner's hand onto a soil tile. OnTaskConsidered adds child tasks
 * that walk to a neighbour of the soil and check the position; OnTaskStarted faces the soil and
 * starts the animation. Perform aborts if the hand is empty or holds something other than
 * Fertilizer. After 1.6 seconds it adds fertility when the soil is below 1, spends one unit, and
 * destroys the stack when it reaches zero.
 */
using UnityEngine;

public class FertilizeTask : BaseTask
{
	private Soil TargetSoil;

    public FertilizeTask(Soil targetSoil, BaseCharacter owner, bool createMarker = false)
        : base("Fertilize", "Fertilize", owner, null)
	{
		TargetSoil = targetSoil;
	    if (createMarker)
	    {
	        CreateMarker(Helper.GetGridPosition(TargetSoil.transform.position));
	    }
	}
    
	public Soil GetTargetSoil()
	{
		return TargetSoil;
	}

	public override ItemType GetIconItemType()
	{
		// The icon shows the item type of the plant growing on the soil; the plant must carry
		// NormalPlantData.
		if (TargetSoil.GetPlant() != null)
		{
			return Control.GetPlantManager().GetItemTypeFromPlantType( TargetSoil.GetPlant().GetComponent<NormalPlantData>().Type );
		}

		return ItemType.Unknown;
	}

    public override void OnTaskConsidered()
    {
        UnityEngine.Vector3 gotoPosition = Helper.GetNearestNeighbour(TargetSoil.transform.position, Owner.transform.position, Owner.GetCharacterWeight(), false);

        AddChild(new GotoTask(gotoPosition, Owner));
        AddChild(new CheckPositionTask(gotoPosition, this, Owner));
    }

	public override void OnTaskStarted()
	{
		Owner.LookAt( TargetSoil );
        SetMarkerVisibility(false);

        Owner.StopCarryAnimation(0.2f);
        Owner.PlayAnimation("fertilize", 0.1f);
    }

    public override void OnTaskFinished()
    {
        Owner.PlayAnimation("idle", 0.1f);
        Owner.StartCarryAnimation(0.1f);
    }

	public override void Perform(float timePassed)
	{
		// The hand is checked every frame, so losing the fertilizer during the animation aborts
		// the task.
		if (Owner.ObjectInHand == null)
		{
			MarkAborted(false);
			return;
		}

		if (Owner.ObjectInHand.GetComponent<HandHeldObject>().ItemType != ItemType.Fertilizer)
		{
			MarkAborted(false);
			return;
		}

		if (timePassed > 1.6f)
		{
		    // Soil already at or above 1 fertility finishes the task without spending any
		    // fertilizer.
		    if (TargetSoil.GetFertility() < 1.0f)
		    {
		        TargetSoil.AddFertility( 1.0f );
		        // A stack of 3 drops to 2; a stack of 1 drops to 0, and the object is then
		        // destroyed.
		        --Owner.ObjectInHand.GetComponent<Collectable>().Amount;

		        if (Owner.ObjectInHand.GetComponent<Collectable>().Amount == 0)
		        {
		            Owner.DestroyObjectInHand();
		        }
		    }
            
		    MarkFinished();
		}
	}

	public override void UpdateEstimatedStates(ref UnityEngine.Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
	{
		estimatedPosition = TargetSoil.transform.position;
		// The plan always counts one unit as spent, even though at run time full soil costs
		// nothing.
		--estimatedItemAmount;
	}

    public override bool IsEqual(BaseTask other)
    {
        return other.GetType() == typeof(FertilizeTask) && (other as FertilizeTask).GetTargetSoil() == GetTargetSoil();
    }
}
