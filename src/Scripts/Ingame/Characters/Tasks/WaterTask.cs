/*
 * Walks the owner next to a soil tile and pours from the held watering can for 1.2 of task time,
 * adding humidity each frame and reporting progress. On start, an empty hand aborts the task, and
 * a held object that is not a can finishes it without effect. An empty tank shows a cross bubble
 * and finishes. A completed pour uses one tank unit and restores the carry and idle animations. An
 * abort only stops the can's watering, and the tank keeps its water.
 */
using UnityEngine;

public class WaterTask : BaseTask
{
    private Soil TargetSoil;
    private WateringCan Can;
    private bool WaterSoundPlayed;

    public WaterTask(Soil targetSoil, BaseCharacter owner, bool createMarker = false)
        : base("Water", "Water", owner)
    {
        this.TargetSoil = targetSoil;
        if (createMarker) CreateMarker(Helper.GetGridPosition(TargetSoil.transform.position));
    }

    public Soil GetTargetSoil()
    {
        return TargetSoil;
    }

    public override void OnTaskConsidered()
    {
        // The neighbour cell is searched from the soil's raw position, not from a grid-snapped
        // one.
        Vector3 position = Helper.GetNearestNeighbour(TargetSoil.transform.position, Owner.transform.position, Owner.GetCharacterWeight());
        AddChild(new GotoTask(position, Owner));
        AddChild(new CheckPositionTask(position, this, Owner));
    }

    public override void OnTaskStarted()
    {
        if (Owner.ObjectInHand == null)
        {
            MarkAborted(false);
            return;
        }

        Owner.LookAt(TargetSoil);
        Can = Owner.ObjectInHand.GetComponent<WateringCan>();
        if (Can == null)
        {
            MarkFinished();
            return;
        }

        if (Can.CurrentTank == 0)
        {
            // The cross bubble is anchored on the player's object, not on Owner.
            Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.Cross, Control.GetSpeechPopup().WaterImage, Control.GetPlayer().gameObject);
            MarkFinished();
            return;
        }

        Can.OnWateringStart();
        Owner.StopCarryAnimation(0.2f);
        Owner.PlayAnimation("wateringPlant");
        SetMarkerVisibility(false);
    }

    public override void OnTaskAborted()
    {
        // Only a held watering can, upgraded or plain, has watering to stop.
        if (Owner.GetObjectInHandType() != ItemType.WateringCanUpgraded && Owner.GetObjectInHandType() != ItemType.WateringCan) return;

        // Stop watering-can
        Can = Owner.ObjectInHand.GetComponent<WateringCan>();
        if (Can != null)
        {
            Can.OnWateringStop();
        }
    }

    public override void Perform(float timePassed)
    {
        float time = 1.2f;

        // The pump sound plays once, shortly after the pour begins.
        if (timePassed > 0.2f && !WaterSoundPlayed)
        {
            WaterSoundPlayed = true;
            Control.GetAudio().GetOneShotManager().PlayWaterPump(Owner.transform.position);
        }

        if (timePassed < time)
        {
            // Humidity grows by the can's efficiency times the frame time, so a higher Efficiency
            // waters faster. Progress is the elapsed fraction; for example, 0.6 of 1.2 reports
            // 0.5.
            TargetSoil.AddHumidity(Can.Efficiency * GameState.deltaTime);
            SetTaskProgress(timePassed / time);
        }
        else
        {
            Can.OnWateringStop();
            Can.CurrentTank--;
            MarkFinished();
            Owner.StartCarryAnimation(0.2f);
            Owner.PlayAnimation("idle");
        }
    }

    public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
    {
        estimatedPosition = TargetSoil.transform.position;
        // Each queued watering is planned to use one unit of the held amount.
        estimatedItemAmount--;
    }

    public override bool IsEqual(BaseTask other)
    {
        // Two watering tasks count as equal when they target the same soil tile.
        return other.GetType() == typeof(WaterTask) && (other as WaterTask).GetTargetSoil() == GetTargetSoil();
    }
}
