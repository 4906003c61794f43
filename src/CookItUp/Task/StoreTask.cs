/*
 * Moves what a character holds into the player's inventory at a storage object. When the task is
 * considered, it aborts with a cross popup unless the owner holds a collectable item or a crate.
 * Otherwise it queues movement to the storage's approach cell. Perform then either stores the held
 * item with its stack amount and destroys it, or empties from a crate the items that match the
 * storage's filter. In both branches the storage is notified only when something was stored.
 * During planning, the task records the type expected in hand so it can serve as the task icon.
 */
using UnityEngine;

public class StoreTask : BaseTask {

    private BaseStorage TargetStorage;
    private Vector3 TargetPosition;

	/// <summary>
	/// Set only by UpdateEstimatedStates: the type estimated to be in hand just before this task
	/// runs.
	/// </summary>
	private ItemType TargetType;

    public StoreTask(BaseStorage targetStorage, BaseCharacter owner, bool createMarker = false) : base("Store Object", "StoreObject", owner, null)
    {
        TargetStorage = targetStorage;

        // The approach cell is the grid snap of the storage position plus the storage's own
        // offset, flattened to ground height.
        TargetPosition = Helper.GetGridPosition(TargetStorage.transform.position + TargetStorage.GotoPositionOffset());
        TargetPosition.y = 0;

        if ( createMarker)
        {
            CreateMarker(targetStorage.transform.position);
        }
    }

    /// <summary>
    /// Unlike the other constructor, this one always creates a marker, shifted from the storage by
    /// markerOffset.
    /// </summary>
    public StoreTask(BaseStorage targetStorage, BaseCharacter owner, Vector3 markerOffset) : base("Store Object", "StoreObject", owner, null)
    {
        TargetStorage = targetStorage;

        TargetPosition = Helper.GetGridPosition(TargetStorage.transform.position + TargetStorage.GotoPositionOffset());
        TargetPosition.y = 0;

        CreateMarker(targetStorage.transform.position + markerOffset);
    }

    public override void OnTaskConsidered()
    {
        // Rejects empty hands, and anything in hand that is neither a collectable item type nor a
        // crate.
        if (Owner.ObjectInHand == null || (!Item.IsCollectable(Owner.ObjectInHand.ItemType) && Owner.ObjectInHand.GetComponent<Crate>() == null))
        {
            Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.Cross, Owner.gameObject);
            MarkAborted();
        }
        else
        {
            AddChild(new GotoTask(TargetPosition, Owner));
            AddChild(new CheckPositionTask(TargetPosition, this, Owner));
        }
    }

    public override void Perform(float timePassed)
    {
        Owner.LookAt(TargetStorage);

        if (Owner.ObjectInHand != null)
        {
            if (Item.IsCollectable(Owner.ObjectInHand.ItemType))
            {
                // A held item without a Collectable component counts as one unit.
                int amount = 1;
                if (Owner.ObjectInHand.GetComponent<Collectable> () != null)
                {
                    amount = Owner.ObjectInHand.GetComponent<Collectable> ().Amount;
                }
                    
                Control.GetPlayer().GetInventory().PutItem(Owner.ObjectInHand.GetComponent<HandHeldObject>().ItemType, amount);
                Owner.DestroyObjectInHand();
                TargetStorage.OnPutItem();
                Control.GetStoryteller().OnEvent("itemStored", null);
            }
            else if (Owner.ObjectInHand.GetComponent<Crate>() != null)
            {
                // Invalid as a filter lets every type through; an ItemStorage narrows the filter
                // to its own item type.
                ItemType filter = ItemType.Invalid;
                if (TargetStorage.GetComponent<ItemStorage>() != null)
                {
                    filter = TargetStorage.GetComponent<ItemStorage>().ItemType;
                }

                Crate crate = Owner.ObjectInHand.GetComponent<Crate>();
                int storedCount = 0;
                // Example: a crate holding tomato, tomato and onion at a tomato-filtered storage
                // stores both tomatoes, leaves the onion and ends with storedCount 2.
                foreach (ItemType type in crate.GetItems().ToArray())
                {
                    if (type != ItemType.Invalid)
                    {
                        if (filter == ItemType.Invalid || filter == type)
                        {
                            storedCount += 1;
                            crate.RemoveFromCrate(type);
                            Control.GetPlayer().GetInventory().PutItem(type);
                        }
                    }
                }

                // A filtered storage that accepted nothing shows a cross with the filter's type,
                // so the player sees what it wants.
                if (filter != ItemType.Invalid && storedCount == 0)
                {
                    Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.Cross, filter, Owner.gameObject);
                }

                if (storedCount > 0)
                {
                    TargetStorage.OnPutItem();
                }
            }
        }

        // The task finishes even when the hand was empty by the time it ran.
        MarkFinished();
    }

    public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
    {
		TargetType = estimatedObjectInHand;
        estimatedPosition = TargetPosition;

        // Planning assumes a collectable leaves the hand, except CoalOnCart, which the estimate
        // keeps in hand; a crate also stays in the estimate.
        if (estimatedObjectInHand != ItemType.Invalid && Item.IsCollectable(estimatedObjectInHand) && estimatedObjectInHand != ItemType.CoalOnCart) 
		{
			estimatedObjectInHand = ItemType.Invalid;
		}
    }

    public override bool IsEqual(BaseTask other)
    {
        // Any two StoreTasks count as equal, whatever their storage.
        return other.GetType() == typeof(StoreTask);
    }

	public override ItemType GetIconItemType()
	{
		return TargetType;		
	}

}
