/*
 * Walks the owner to a crate and stores the collectable held by the player in it. Both the
 * planning check and Perform read the player's hand. Planning aborts with a cross speech popup
 * when the player holds no collectable. Perform destroys the held item only if the crate accepts
 * its item type through HarvestPlant; otherwise it shows the cross popup and aborts.
 */
using UnityEngine;

public class PutIntoCrateTask : BaseTask
{
    // ---- Members

    private Crate TargetCrate;


    // ---- Methods

    public PutIntoCrateTask(Crate crate, BaseCharacter owner, bool createMarker = false)
        : base("Store Object", "DropObject", owner)
    {
        this.TargetCrate = crate;

        if (createMarker)
            this.CreateMarker(this.TargetCrate.transform.position);
    }

    public override void OnTaskConsidered()
    {
        // An empty hand or a non-collectable item stops the task before any walking is queued.
        if (Control.GetPlayer().ObjectInHand == null || Control.GetPlayer().ObjectInHand.GetComponent<Collectable>() == null)
        {
            Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.Cross, this.Owner.gameObject);

            this.MarkAborted();
            return;
        }

        this.AddChild(new GotoTask(this.TargetCrate.transform.position, this.Owner));
        this.AddChild(new CheckPositionTask(this.TargetCrate.transform.position, this, this.Owner));
    }

    public override void Perform(float timePassed)
    {
        // If the player's hand no longer holds a collectable, nothing is stored and the task just
        // finishes.
        if (Control.GetPlayer().ObjectInHand != null && Control.GetPlayer().ObjectInHand.GetComponent<Collectable>() != null)
        {
            // Tries to put the plant inside the crate and destroys the object if it is successful
            if (this.TargetCrate.HarvestPlant(Control.GetPlayer().ObjectInHand.ItemType))
            {
                Control.GetPlayer().DestroyObjectInHand();
            }
            else
            {
                Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.Cross, this.Owner.gameObject);

                // Fails if the plant cannot be put into the crate as it contains an invalid plant type
                this.MarkAborted();
            }
        }

        this.MarkFinished();
    }

    public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
    {
        // Planning assumes the item goes into the crate, so the hand ends up empty.
        estimatedObjectInHand = ItemType.Empty;
        estimatedPosition = this.TargetCrate.transform.position;
    }

    public override ItemType GetIconItemType()
    {
        // The icon is always the crate-with-item type, whatever is being stored.
        return ItemType.CrateWithItem;
    }
}
