/*
 * Walks the owner to the cell in front of a juicer and starts it. The player needs electricity and
 * the juicer's resource, either in the inventory or in hand. The target cell is fixed in the
 * constructor and shared by the goto child, the check child and the planning estimate. Perform
 * faces the juicer, then checks in order: electricity, then the resource. A missing item shows a
 * cross popup for it. Otherwise a held resource goes into the inventory before StartJuicing is
 * called. The task finishes on that same call in every case.
 */
using UnityEngine;

public class StartJuicingTask : BaseTask {

    private Juicer TargetJuicer;
    private Vector3 TargetPosition;

    public StartJuicingTask(Juicer targetJuicer, BaseCharacter owner, bool createMarker = false) : base("Start Juicing", "Empty", owner, null)
    {
        TargetJuicer = targetJuicer;
        // As with the oven, this is one unit forward from the juicer, snapped to the grid, at
        // height zero.
        TargetPosition = Helper.GetGridPosition(TargetJuicer.transform.position + TargetJuicer.transform.forward);
        TargetPosition.y = 0;

        if ( createMarker)
        {
            // The marker floats one unit above the juicer.
            CreateMarker(targetJuicer.transform.position + Vector3.up * 1f);
        }
    }

    public override void OnTaskConsidered()
    {
        AddChild(new GotoTask(TargetPosition, Owner));
        AddChild(new CheckPositionTask(TargetPosition, this, Owner));
    }

    public override void Perform(float timePassed)
    {
        Owner.LookAt(TargetJuicer);

        if (Control.GetPlayer().GetInventory().GetAmount(ItemType.Electricity) == 0)
        {
            Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.Cross, ItemType.Electricity, Owner.gameObject);
        }
        else if (Control.GetPlayer().GetInventory().GetAmount(TargetJuicer.ResourceTypeNeeded) == 0 && Owner.GetObjectInHandType() != TargetJuicer.ResourceTypeNeeded)
        {
            Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.Cross, TargetJuicer.ResourceTypeNeeded, Owner.gameObject);
        }
		else
        {
            // The held resource is destroyed and its amount added to the player's inventory, so a
            // carried item counts as stock before StartJuicing runs.
            if (Owner.GetObjectInHandType () == TargetJuicer.ResourceTypeNeeded)
            {
                // A held object without a Collectable counts as one item. A Collectable with
                // Amount 3 adds 3.
                int amount = 1;
                
                if (Owner.ObjectInHand != null &&
                    Owner.ObjectInHand.GetComponent<Collectable>() != null)
                {
                    amount = Owner.ObjectInHand.GetComponent<Collectable> ().Amount;
                }

                Owner.DestroyObjectInHand ();
                Control.GetPlayer().GetInventory().PutItem (TargetJuicer.ResourceTypeNeeded, amount, amount > 1);
                
            }
            
            TargetJuicer.StartJuicing();
        }

        MarkFinished();
    }

    public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
    {
        estimatedPosition = TargetPosition;
    }

    public override bool IsEqual(BaseTask other)
    {
        // Any two start-juicing tasks count as equal, whatever juicer they target.
        return other.GetType() == typeof(StartJuicingTask);
    }

    public override ItemType GetIconItemType()
    {
        // The icon shows the glass type the juicer produces, not the resource it needs.
        return TargetJuicer.GlasTypeCreated;        
    }

}
