/*
 * Walks the owner to the spot in front of an oven and confirms the arrival. It then puts one unit
 * of the held item into the oven, but only if that item is the oven's next ingredient. The Goto
 * and CheckPosition children run before Perform, and a failed check aborts this task so Perform
 * never runs.
 */
using UnityEngine;

public class CookItemTask : BaseTask
{
    private Oven TargetOven;
	private Vector3 TargetPosition;

    public CookItemTask(Oven targetOven, BaseCharacter owner, bool createMarker = false) : base("Cook Item", "Cook", owner)
    {
        TargetOven = targetOven;

        if(createMarker)
        {
            CreateMarker(TargetOven.transform.position);
        }

		// The spot is one unit along the oven's forward vector, and both children use this same
		// position.
		Vector3 pos = TargetOven.transform.position + TargetOven.transform.forward;
        AddChild(new GotoTask(pos, Owner, false, false));
		AddChild(new CheckPositionTask(pos, this, Owner));
    }

    public override void Perform(float timePassed)
    {
        //Only pick up cooking types
        Owner.LookAt(TargetOven);

        // A missing, non-collectable or wrong item shows a cross popup with the texture of the
        // needed ingredient, then aborts.
        if (Owner.ObjectInHand == null || Owner.ObjectInHand.GetComponent<Collectable>() == null || Owner.ObjectInHand.GetComponent<HandHeldObject>().ItemType != TargetOven.GetNextIngredient())
        {
            Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.Cross,
                                          Control.GetItemManager().GetTexture(TargetOven.GetNextIngredient()),
                                          this.Owner.gameObject);

            MarkAborted();
            return;
        }

        Collectable c = Owner.ObjectInHand.GetComponent<Collectable>();

		// A stack of 3 becomes 2; a single item is destroyed outright.
		if(c.Amount > 1)
		{
			//remove one and not the entire collectable
			c.Amount--;
		}
		else
		{
			Owner.DestroyObjectInHand();
		}
		
		TargetOven.GotoNextCookingStep();
		MarkFinished();
    }

    public Oven GetTargetOven()
    {
        return TargetOven;
    }

    public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
    {
        estimatedPosition = TargetOven.transform.position + TargetOven.transform.forward;
        
        // Mirrors Perform for queue estimates: a held collectable amount of 3 is estimated as 2
        // after this task.
        if(estimatedObjectInHand != ItemType.None && Item.IsCollectable(estimatedObjectInHand))
        {
            estimatedItemAmount--;
        }
    }
    
    public override bool IsEqual(BaseTask other)
    {
        return other.GetType() == typeof(CookItemTask) && (other as CookItemTask).GetTargetOven() == GetTargetOven();
    }
}
