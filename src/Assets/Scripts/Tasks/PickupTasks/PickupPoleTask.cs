/*
 * Lets the owner take down a fence by walking next to one of its poles. Once there, the fence is
 * destroyed and a newly created fence-gate pick item is put into the owner's hand. All of this
 * happens in OnTaskStarted, which also finishes the task, so there is no Perform step.
 */
using UnityEngine;

public class PickupPoleTask : BaseTask
{
    private FencePole Pole;    
    
    public PickupPoleTask(FencePole pole, BaseCharacter owner,  bool createMarker = false)
        : base("Pickup Pole", "PickUpObject", owner)
    {
        this.Pole = pole;

        if (createMarker)
            this.CreateMarker(this.Pole.transform.position);
    }

    public override void OnTaskConsidered()
    {
        // The pole's own cell is not used; a neighbouring cell is picked from the owner's position
        // and weight.
        Vector3 interactPosition = Helper.GetNearestNeighbour(this.Pole.transform.position, Owner.transform.position, this.Owner.GetCharacterWeight());

        this.AddChild(new GotoTask(interactPosition, this.Owner));
        this.AddChild(new CheckPositionTask(interactPosition, this, this.Owner));
    }

    public override void OnTaskStarted()
    {
        this.Owner.LookAt(this.Pole.gameObject);
        // The pole's parent Fence is destroyed as a whole, not only this pole.
        this.Pole.transform.parent.GetComponent<Fence>().Destroy();
        this.Owner.PickUpObject(Control.GetItemManager().CreateItem(ItemType.PickFenceGate).GetComponent<HandHeldObject>());
        this.MarkFinished();
    }

    public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
    {
        estimatedPosition = Helper.GetGridPosition(this.Pole.transform.position);
        estimatedObjectInHand = ItemType.PickFenceGate;
        estimatedItemAmount = 1;
    }

    public override ItemType GetIconItemType()
    {
        return ItemType.PickFenceGate;
    }

    public FencePole GetPole()
    {
        return this.Pole;
    }

    public override bool IsEqual(BaseTask other)
    {
        // Two tasks match only when both are exactly this type and target the same pole.
        return other.GetType() == typeof(PickupPoleTask) &&
            (other as PickupPoleTask).GetPole() == this.GetPole();
    }
}
