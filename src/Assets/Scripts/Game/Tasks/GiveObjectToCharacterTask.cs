/*
 * Hands the owner's held object to another character in OnTaskStarted, aborting if the hand is
 * empty. It either moves the same object across, or destroys it and creates a new one of the same
 * type in the target's hand. The target's estimated states are refreshed right after the
 * hand-over. The task is always hidden and finishes a little after 0.2 seconds.
 */
using UnityEngine;

public class GiveObjectToCharacterTask : BaseTask
{
	private BaseCharacter Target;
    private bool DestroyAndRecreate;

	public GiveObjectToCharacterTask(BaseCharacter target, ItemType objectItemType, BaseCharacter owner, bool destroyAndRecreate = false)
        : base("Give Object to Character", "Empty", owner, null)
	{
		Target = target;
        DestroyAndRecreate = destroyAndRecreate;

        isHidden = true;
    }

	public override void OnTaskStarted()
	{
		if (Owner.ObjectInHand == null)
		{
			MarkAborted(false);
			return;
		}

        HandHeldObject objectInHand = Owner.ObjectInHand;

	    if (DestroyAndRecreate)
	    {
	        // The type is read before the object is destroyed, because the object is gone
	        // afterwards.
	        ItemType itemType = objectInHand.ItemType;
	        Owner.DestroyObjectInHand();
	        Target.CreateObjectInHand(itemType);
	    }
	    else
	    {
	        Owner.DropObject(true);
	        Target.PickUpObject(objectInHand, true);
        }

	    // The target's plan is refreshed because its hand changed outside its own tasks.
	    Target.UpdateEstimatedStates();
	}

	public override void Perform(float timePassed)
	{
	    if (timePassed > 0.2f)
	    {
	        MarkFinished();
	    }
	}

	public override void UpdateEstimatedStates(ref UnityEngine.Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
	{
		// After the hand-over, the owner's planned hand is empty.
		estimatedObjectInHand = ItemType.Unknown;
	}
}
