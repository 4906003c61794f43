/*
 * Sends the owner to the cell in front of a juicer and, once there, collects the finished glass
 * from it. OnTaskConsidered queues a walk and a position check as children. Perform hands the
 * pickup to the juicer in one call and finishes at once. UpdateEstimatedStates tells planning that
 * the owner will then stand there holding one glass of the juicer's created type.
 */
using UnityEngine;

public class PickUpFinishedGlasTask : BaseTask
{
    // ---- Members

    private Juicer TargetJuicer;


    // ---- Methods

    public PickUpFinishedGlasTask(Juicer targetJuicer, BaseCharacter owner, bool createMarker = false)
        : base("PickUpFinishedGlasTask", "PickUpObject", owner)
    {
        this.TargetJuicer = targetJuicer;

        if (createMarker)
            this.CreateMarker(Helper.GetGridPosition(this.TargetJuicer.transform.position) + new Vector3(0f, 1f, 0f));
    }

    public override void OnTaskConsidered()
    {
        // The interact cell is one unit along the juicer's forward axis, snapped to the grid, so
        // the owner approaches from the juicer's front.
        Vector3 interactPosition = Helper.GetGridPosition(this.TargetJuicer.transform.position + this.TargetJuicer.transform.forward);
        this.AddChild(new GotoTask(interactPosition, this.Owner));
        this.AddChild(new CheckPositionTask(interactPosition, this, this.Owner));
    }

    public override void OnTaskStarted()
    {
    }

    public override void Perform(float timePassed)
    {
        this.TargetJuicer.OnJuicePickedUp(this.Owner);
        this.MarkFinished();
    }

    public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
    {
        // Unlike the interact cell, this estimated position is not snapped to the grid.
        estimatedPosition = this.TargetJuicer.transform.position + this.TargetJuicer.transform.forward;

        estimatedObjectInHand = this.TargetJuicer.GlasTypeCreated;
        estimatedItemAmount = 1;
    }

    public override ItemType GetIconItemType()
    {
        return this.TargetJuicer.GlasTypeCreated;
    }

    public Juicer GetTargetJuicer()
    {
        return this.TargetJuicer;
    }

    public override void OnTaskAborted()
    {
        this.Owner.PlayAnimation("idle");
    }

    public override bool IsEqual(BaseTask other)
    {
        // Two tasks match only when both are exactly this type and share the same juicer.
        return other.GetType() == typeof(PickUpFinishedGlasTask) &&
            (other as PickUpFinishedGlasTask).GetTargetJuicer() == this.GetTargetJuicer();
    }
}
