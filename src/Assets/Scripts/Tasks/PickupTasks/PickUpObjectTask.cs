/*
 * Walks the owner to a hand-held object and picks it up, either into the hand or, when a crate is
 * being carried, straight into that crate. When the task gets a live target it reserves that
 * object with MarkForPickup, and OnTaskAborted releases the reservation with AbortPickup. Saving
 * writes the target reference. Loading rebuilds the task from the stored id and resolves it to an
 * object only in OnDeserializeComplete, which then restores the reservation and the marker.
 * Perform checks that the target can still be taken, tries the crate, and for new golden tools
 * runs a short presentation before the real pickup.
 */
using UnityEngine;

public class PickUpObjectTask : BaseTask
{
    // ---- Members

    private HandHeldObject Target;
    /// <summary>
    /// Id read from a save; -1 means the task was built from a live object and nothing needs
    /// resolving after loading.
    /// </summary>
    private int DeserializeTargetId = -1;
    /// <summary>
    /// Keeps the marker request until the target is resolved, because the marker is placed at the
    /// object's position.
    /// </summary>
    private bool DeserializeCreateMarker;


    // ---- Methods

    public PickUpObjectTask(int targetId, BaseCharacter owner, bool createMarker = false)
        : base("PickUpObject", "PickUpObject", owner)
    {
        // Target stays null here, so OnTaskConsidered would abort if it ran before
        // OnDeserializeComplete resolved the id.
        this.DeserializeTargetId = targetId;
        this.DeserializeCreateMarker = createMarker;
    }
    

    public PickUpObjectTask(HandHeldObject target, BaseCharacter owner, bool createMarker = false)
        : base("PickUpObject", "PickUpObject", owner)
    {
        this.Target = target;
        // Reserves the object for this owner; OnTaskAborted releases it again with AbortPickup.
        this.Target.MarkForPickup(Owner);

        if (createMarker)
            this.CreateMarker(Helper.GetGridPosition(this.Target.transform.position));
    }


    public override void OnTaskConsidered()
    {
        // A null target means the id was never resolved or the object no longer exists, so there
        // is nothing to walk to.
        if (this.Target == null)
        {
            this.MarkAborted();
            return;
        }
        
        Vector3 interactPosition = Helper.GetGridPosition(this.Target.transform.position);
        // If the object's own cell is blocked, the owner walks to a neighbouring cell chosen from
        // the owner's position and weight instead.
        if (AStar.Instance.IsPositionBlocked(interactPosition))
        {
            interactPosition = Helper.GetNearestNeighbour(interactPosition, Owner.transform.position, this.Owner.GetCharacterWeight());
        }
        this.AddChild(new GotoTask(interactPosition, this.Owner));
        this.AddChild(new CheckPositionTask(interactPosition, this, this.Owner));
    }

    public override void Perform(float timePassed)
    {
        // Check if we can still pickup the object
        if (!this.Target.CanBePickedUpBy(Owner))
        {
            this.MarkAborted();
            Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.Cross, this.Target.ItemType, this.Owner.gameObject);
            return;
        }

        // Put the object straight into the crate the owner is carrying
        if (this.Owner.ObjectInHand != null && this.Owner.ObjectInHand.GetComponent<Crate>() != null &&
            this.Owner.ObjectInHand.GetComponent<Crate>().HarvestPlant(this.Target.ItemType))
        {
            Control.GetAudio().GetOneShotManager().PlayPickup(this.Owner.transform.position);
            // The item has gone into the crate, so its scene object is removed rather than held.
            GameObject.Destroy(this.Target.gameObject);
            this.MarkFinished();
            return;
        }

        // Pickup the object
        SetMarkerVisibility(false);

        // If it is a new (golden) tool, play a cute little animation
        if (IsNewGoldenTool())
        {
            // The hand is emptied first so the new tool can be shown on its own.
            if (this.Owner.ObjectInHand != null)
                this.Owner.DropObject(true);

            // Turns the owner to a fixed yaw of 225 degrees for the presentation.
            this.Owner.transform.rotation = Quaternion.Euler(0, 45 + 180, 0);
            this.Owner.PlayAnimation("newItem");
            // While timePassed is under 2 the tool hovers 2.7 units up in front of the owner and
            // spins at 140 degrees per second, e.g. 1.0 gives a 140 degree yaw; returning without
            // finishing keeps the task running.
            if (timePassed < 2.0f)
            {
                Target.transform.position = Owner.transform.position + Owner.transform.forward + Vector3.up * 2.7f;
                Target.transform.rotation = Quaternion.Euler(0, timePassed * 140, 0);
                return;
            }

            this.Owner.PlayAnimation("idle");
        }
        this.Owner.PickUpObject(this.Target, true);
        this.MarkFinished();
    }

    private bool IsNewGoldenTool()
    {
        // The presentation is only for the player, only for the four golden tools, and only if the
        // player does not already own that tool.
        return this.Owner == Control.GetPlayer() &&
                (this.Target.ItemType == ItemType.ToolShovelGold ||
                this.Target.ItemType == ItemType.ToolWateringCanGold ||
                this.Target.ItemType == ItemType.ToolScytheGold ||
                this.Target.ItemType == ItemType.ToolAxeGold) &&
                !Control.GetPlayer().HasTool(this.Target.ItemType);
    }

    public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
    {
        if (this.Target == null) // Means that the it was picked up by another character -> abort
            return;

        estimatedPosition = this.Target.transform.position;
        // A carried crate stays the estimated hand item, because the target would go into the
        // crate instead of the hand.
        if (estimatedObjectInHand != ItemType.CrateWithItem)
            estimatedObjectInHand = this.Target.ItemType;

        estimatedItemAmount = 1;
        // Collectables report their stack amount instead of 1.
        if (this.Target.GetComponent<Collectable>() != null)
            estimatedItemAmount = this.Target.GetComponent<Collectable>().Amount;

        // For bronze and silver watering cans the estimate is the current water level rather than
        // a count.
        if (estimatedObjectInHand == ItemType.ToolWateringCanBronze || estimatedObjectInHand == ItemType.ToolWateringCanSilver)
            estimatedItemAmount = this.Target.GetComponent<WateringCan>().CurrentTank;
    }

    public override ItemType GetIconItemType()
    {
        if (this.Target == null)
            return ItemType.Empty;

        return this.Target.ItemType;
    }

    public HandHeldObject GetTarget()
    {
        return this.Target;
    }

    public override void OnTaskAborted()
    {
        if (this.Target != null)
            this.Target.AbortPickup(Owner);
    }

    public override bool IsEqual(BaseTask other)
    {
        // Two tasks match only when both are exactly this type and share the same target object.
        return other.GetType() == typeof(PickUpObjectTask) &&
            (other as PickUpObjectTask).GetTarget() == this.GetTarget();
    }

    protected override void OnSerialize(SerializerBaseWriter writer)
    {
        writer.Write("Target", this.Target);
    }

    protected override void OnDeserializeComplete()
    {
        // Only tasks rebuilt from a save have an id to resolve.
        if (this.DeserializeTargetId != -1)
        {
            SerializableBase target = StandardControl.GetSerializeManager().GetRegisteredObject(this.DeserializeTargetId);
            // A missing object aborts the task instead of leaving it with a null target.
            if (target == null)
            {
                Debug.LogError("Could not find object with id " + this.DeserializeTargetId);
                this.MarkAborted();
                return;
            }

            this.Target = target.GetComponent<HandHeldObject>();
            this.Target.MarkForPickup(this.Owner);

            if (this.DeserializeCreateMarker)
                this.CreateMarker(Helper.GetGridPosition(this.Target.transform.position));
        }
    }

    public static BaseTask CreateDeserialized(SerializerBaseReader reader, int version, BaseCharacter owner, bool createMarker)
    {
        // Reads the id written under the same Target key in OnSerialize; the constructor defers
        // the lookup to OnDeserializeComplete.
        int objectId = reader.ReadSerializable("Target");
        return new PickUpObjectTask(objectId, owner, createMarker);
    }
}
