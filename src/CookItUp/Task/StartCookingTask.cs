/*
 * Walks the owner to the cell in front of an oven and starts cooking a dish there if the player
 * has coal. The grid target is computed once in the constructor. The goto child, the check child
 * and the planning estimate all reuse it. Perform runs its body once: it faces the oven, then
 * either shows a cross popup for coal or starts the dish, and finishes in both cases.
 */
using UnityEngine;

public class StartCookingTask : BaseTask {

    private Oven TargetOven;
    private Vector3 TargetPosition;

    private ItemType DishType;

    public StartCookingTask(Oven targetOven, ItemType dishType, BaseCharacter owner, bool createMarker = false) : base("Start Cooking", "Empty", owner, null)
    {
        TargetOven = targetOven;
        DishType = dishType;
        // The target is one unit along the oven's forward axis, snapped to the grid, with its
        // height set to zero. For example, an oven at (3,0,5) facing +z gives (3,0,6) before
        // snapping.
        TargetPosition = Helper.GetGridPosition(TargetOven.transform.position + TargetOven.transform.forward);
        TargetPosition.y = 0;

        if ( createMarker)
        {
            CreateMarker(targetOven.transform.position);
        }
    }

    public override void OnTaskConsidered()
    {
        AddChild(new GotoTask(TargetPosition, Owner));
        AddChild(new CheckPositionTask(TargetPosition, this, Owner));
    }

    public override void Perform(float timePassed)
    {
        Owner.LookAt(TargetOven);

        // Coal is only checked here. Nothing in this method takes it from the inventory.
        if (Control.GetPlayer().GetInventory().GetAmount(ItemType.Coal) == 0)
        {
            Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.Cross, ItemType.Coal, Owner.gameObject);
        }
        else
        {
            TargetOven.StartCooking(Control.GetDishManager().GetDish(DishType));
        }

        MarkFinished();
    }

    public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
    {
        estimatedPosition = TargetPosition;
    }

    public override bool IsEqual(BaseTask other)
    {
        // Any two start-cooking tasks count as equal, whatever their oven or dish.
        return other.GetType() == typeof(StartCookingTask);
    }
}
