/*
 * Plans a full water-pump visit. If the owner holds a watering can, it is set down one cell to the
 * pump's left. The owner then moves two cells to the pump's right, drops any other held item,
 * pumps through a PumpWaterTaskPumping child and finally picks the can back up. The can reference
 * is shared with the pumping child, which refills it; if no can was captured during planning,
 * OnPumpingStarted looks for a tagged watering can lying on the drop cell. Perform on this task
 * only finishes it and raises the pumpWaterComplete storyteller event.
 */
using UnityEngine;

public class PumpWaterTask : BaseTask
{
    GameObject WaterPump = null;

    // Watering can the start script found for us
    private HandHeldObject OwnersWateringCan = null;

    public PumpWaterTask(GameObject waterPump, BaseCharacter owner, bool createMarker = false) : base("Pump Water", "PumpWater", owner)
    {
        this.WaterPump = waterPump;
        if (createMarker)
            this.CreateMarker(waterPump.transform.position);
    }

    public HandHeldObject GetOwnersWateringCan()
    {
        return OwnersWateringCan;
    }

    public Vector3 GetTargetPosition()
    {
        return this.WaterPump.transform.position;
    }

    public GameObject GetWaterPump()
    {
        return this.WaterPump;
    }

    public override void Perform(float timePassed)
    {
        this.MarkFinished();
        Control.GetStoryteller().OnEvent("pumpWaterComplete");
    }

    public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
    {
        estimatedPosition = GetTargetPosition();

        // Dirty hack: set the stored wateringcan into the player hands during estimation
        if (OwnersWateringCan == null)
            estimatedObjectInHand = ItemType.ToolWateringCanBronze;
        else
            estimatedObjectInHand = OwnersWateringCan.ItemType;
    }

    public void OnPumpingStarted()
    {
        // A can captured in OnTaskConsidered is kept, so the search runs only when none is known
        // yet.
        if (OwnersWateringCan != null)
            return; // Already search a can

        // Find the watering can 
        GameObject[] wateringCans = GameObject.FindGameObjectsWithTag("WateringCan");

        Vector3 wateringCanPosition = this.GetWateringCanPosition();
        foreach (GameObject wateringCan in wateringCans)
        {
            // Uses exact vector equality with the grid-snapped drop cell, so only a can lying
            // exactly on that cell matches.
            if (wateringCan.transform.position == wateringCanPosition && wateringCan.GetComponent<WateringCan>() != null)
            {
                OwnersWateringCan = wateringCan.GetComponent<HandHeldObject>();
                break;
            }
        }
    }

    private Vector3 GetWateringCanPosition()
    {
        // One unit along negative x before grid snapping, e.g. a pump at (5,0,5) gives (4,0,5).
        return Helper.GetGridPosition(this.WaterPump.transform.position + new Vector3(-1, 0, 0));
    }

    public override void OnTaskConsidered()
    {
        Vector3 wateringCanPosition = this.GetWateringCanPosition();
        // The pumping spot is two units along positive x from the pump, e.g. (7,0,5) for a pump at
        // (5,0,5), then snapped to the grid.
        Vector3 wateringPumpPosition = Helper.GetGridPosition(this.WaterPump.transform.position + new Vector3(2, 0, 0));
        
        if (this.Owner.ObjectInHand != null && this.Owner.ObjectInHand.GetComponent<WateringCan>() != null)
        {
            this.AddChild(new GotoTask(wateringCanPosition, Owner));
            this.AddChild(new CheckPositionTask(wateringCanPosition, this, Owner));
            // Stored before the drop so the pumping child can refill this can and the final child
            // can pick it up again.
            this.OwnersWateringCan = this.Owner.ObjectInHand.GetComponent<HandHeldObject>();
            this.AddChild(new DropObjectTask(wateringCanPosition, Owner));
        }

        this.AddChild(new GotoTask(wateringPumpPosition, Owner));
        this.AddChild(new CheckPositionTask(wateringPumpPosition, this, Owner));

        // Any held item that is not a can is dropped at the pump cell so the hands are free; a can
        // was already set down earlier.
        if (this.Owner.ObjectInHand != null && this.Owner.ObjectInHand.GetComponent<WateringCan>() == null)
        {
            this.AddChild(new DropObjectTask(wateringPumpPosition, Owner));
        }

        this.AddChild(new PumpWaterTaskPumping(this, Owner));
        

        // The pickup child is queued only when a can was captured during planning.
        if (OwnersWateringCan != null)
        {
            this.AddChild(new PickUpObjectTask(OwnersWateringCan, Owner));
        }

    }

    public override bool IsEqual(BaseTask other)
    {
        return other.GetType() == typeof(PumpWaterTask) &&
            (other as PumpWaterTask).GetWaterPump() == this.GetWaterPump();
    }
}
