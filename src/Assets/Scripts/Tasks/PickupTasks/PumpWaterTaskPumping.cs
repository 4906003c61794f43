/*
 * Runs the pumping step as a child of PumpWaterTask. On start it plays the pump animation, hides
 * the parent's marker, starts the pump and asks the parent to find the watering can. Each Perform
 * faces the pump and reports progress as timePassed over 3 seconds, e.g. 1.5 gives 0.5. After 3
 * seconds it fills the parent's can to its maximum, if a can was found, and finishes; finishing
 * stops the pump and returns the owner to idle.
 */
using UnityEngine;

public class PumpWaterTaskPumping : BaseTask {
    private PumpWaterTask ParentTask;

    public PumpWaterTaskPumping(PumpWaterTask parentTask, BaseCharacter owner, bool createMarker = false) : base("Pump Water", "Empty", owner)
    {
        this.ParentTask = parentTask;
    }

    public override void Perform(float timePassed)
    {
        float pumpTime = 3.0f;
        this.Owner.LookAt(ParentTask.GetWaterPump());
        ParentTask.SetTaskProgress(timePassed / pumpTime);
        if (timePassed > pumpTime)
        {
            if (ParentTask.GetOwnersWateringCan() != null)
            {
                WateringCan wateringCan = ParentTask.GetOwnersWateringCan().GetComponent<WateringCan>();
                wateringCan.CurrentTank = wateringCan.MaximumTank;
            }
            this.MarkFinished();
        }
    }

    public override void OnTaskStarted()
    {
        this.Owner.PlayAnimation("pump", 0.1f);
        ParentTask.SetMarkerVisibility(false);
        this.ParentTask.GetWaterPump().GetComponent<WaterPump>().OnPumpingStart();
        this.ParentTask.OnPumpingStarted();
    }

    public override void OnTaskFinished()
    {
        this.Owner.PlayAnimation("idle");
        this.ParentTask.GetWaterPump().GetComponent<WaterPump>().OnPumpingStop();
    }

    /// <summary>
    /// Leaves the estimates unchanged, so planning keeps the values from the steps before this one.
    /// </summary>
    public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
    {
        
    }
}
