/*
 * Drives a character through taking a dish out of an oven. When the task is considered, it queues
 * children that walk the character to the cell in front of the oven and confirm the position.
 * Perform then reads the oven state on each call. A finished dish becomes a new item in the
 * owner's hands and the oven is told it was emptied. A burned dish is washed away over four
 * seconds instead, and any other state aborts the task.
 */
using UnityEngine;

public class PickUpFinishedDishTask : BaseTask
{
    // ---- Members

    private Oven TargetOven;


    // ---- Methods

    public PickUpFinishedDishTask(Oven target, BaseCharacter owner, bool createMarker = false)
        : base("PickUpFinishedDish", "PickUpObject", owner)
    {
        this.TargetOven = target;

        if (createMarker)
            this.CreateMarker(Helper.GetGridPosition(this.TargetOven.transform.position) + new Vector3(0f, 1f, 0f));
    }

    public override void OnTaskConsidered()
    {
        // Both children share one target: the cell one unit along the oven's forward axis, snapped
        // to the grid.
        Vector3 interactPosition = Helper.GetGridPosition(this.TargetOven.transform.position + this.TargetOven.transform.forward);
        this.AddChild(new GotoTask(interactPosition, this.Owner));
        this.AddChild(new CheckPositionTask(interactPosition, this, this.Owner));
    }

    public override void OnTaskStarted()
    {
        // A finished dish needs no start-up animation because the first Perform call hands it over
        // at once.
        if (this.TargetOven.GetState() == Oven.CookingState.Burned)
        {
            this.Owner.PlayAnimation("washDishes");
            this.Owner.StopCarryAnimation();
            this.Owner.LookAt(this.TargetOven);
        }
    }

    public override void Perform(float timePassed)
    {
        // The state is read again on every call, so an oven that changed state after the task was
        // queued ends up in the abort branch.
        if (this.TargetOven.GetState() == Oven.CookingState.Done)
        {
            // Remove the oven mitten from the players inventory since he has the cooked dish now
            Control.GetPlayer().GetInventory().TakeItem(ItemType.ToolOvenMitten, 1);
            BaseStorage.UpdateAllStorageVisuals();

            // Create the dish and pick it up
            GameObject createdDish = Control.GetItemManager().CreateItem(this.TargetOven.GetDish().Data.ItemType);
            createdDish.GetComponent<Plate>().OnWasCooked();
            this.Owner.PickUpObject(createdDish.GetComponent<HandHeldObject>());
            this.TargetOven.OnDishPickedUp();
            this.MarkFinished();
        }
        else if (this.TargetOven.GetState() == Oven.CookingState.Burned)
        {
            const float washingTimeBurnedDish = 4f;
            // Progress is elapsed time over four seconds, so 2 seconds in reports 0.5.
            if (timePassed > washingTimeBurnedDish)
            {
                this.TargetOven.OnDishPickedUp();
                this.Owner.PlayAnimation("idle");
                this.MarkFinished();
            }
            this.SetTaskProgress(timePassed / washingTimeBurnedDish);
        }
        else
        {
            this.MarkAborted();
        }
    }

    public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
    {
        estimatedPosition = this.TargetOven.transform.position + this.TargetOven.transform.forward;
        // The dish is expected in hand only when the oven is in neither the NotCooking nor the
        // Burned state, because a burned dish is cleared without being carried.
        if (this.TargetOven.GetState() != Oven.CookingState.NotCooking && this.TargetOven.GetState() != Oven.CookingState.Burned)
        {
            estimatedObjectInHand = this.TargetOven.GetDish().Data.ItemType;
            estimatedItemAmount = 1;
        }
    }

    public override ItemType GetIconItemType()
    {
        // The oven may hold no dish, in which case the task shows the Empty icon.
        if (this.TargetOven.GetDish() != null)
            return this.TargetOven.GetDish().Data.ItemType; 

        return ItemType.Empty;
    }

    public Oven GetTargetOven()
    {
        return this.TargetOven;
    }

    public override void OnTaskAborted()
    {
        this.Owner.PlayAnimation("idle");
    }

    public override bool IsEqual(BaseTask other)
    {
        // Tasks match only when the exact type agrees and both refer to the same oven instance.
        return other.GetType() == typeof(PickUpFinishedDishTask) &&
            (other as PickUpFinishedDishTask).GetTargetOven() == this.GetTargetOven();
    }
}
