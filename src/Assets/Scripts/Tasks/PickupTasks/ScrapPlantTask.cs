/*
 * Has a character clear the plant from a soil tile using a scythe or shovel. The constructor
 * queues the walk to the soil's cell and the position check. Starting the task switches the
 * character to a digging pose and hides the marker. Perform ends the task without effect when the
 * tool or the plant is missing. Otherwise it waits one second, then detaches the plant from the
 * soil and destroys it.
 */
using UnityEngine;

public class ScrapPlantTask : BaseTask
{
    private Soil TargetSoil;

    public ScrapPlantTask(Soil targetSoil, BaseCharacter owner, bool createMarker = false)
        : base("Scrap Plant", "ScrapPlant", owner)
    {
        TargetSoil = targetSoil;

        if (createMarker)
            CreateMarker(Helper.GetGridPosition(TargetSoil.transform.position));

        // The character stands on the soil's own cell rather than a neighbouring one.
        Vector3 interactPosition = Helper.GetGridPosition(TargetSoil.transform.position);
        AddChild(new GotoTask(interactPosition, Owner));
        AddChild(new CheckPositionTask(interactPosition, this, Owner));
    }
    public Soil GetTargetSoil()
    {
        return this.TargetSoil;
    }

    public override ItemType GetIconItemType()
    {
        if (this.TargetSoil.GetPlant() != null)
            return Control.GetPlantManager().GetItemTypeFromPlantType(this.TargetSoil.GetPlant().GetComponent<NormalPlantData>().Type);

        return ItemType.Empty;
    }

    public override void Perform(float timePassed)
    {
        BasePlant plant = TargetSoil.GetPlant();
        // Each of these cases counts as finished, not aborted, so the plant stays while the
        // animations are reset as they are on success.
        if (Owner.ObjectInHand == null ||
            (Owner.ObjectInHand.GetComponent<Scythe>() == null && Owner.ObjectInHand.GetComponent<Shovel>() == null) ||
            plant == null)
        {
            MarkFinished();
            this.Owner.PlayAnimation("idle");
            this.Owner.StartCarryAnimation();
            return;
        }


        // Until one second has passed, each call returns and the dig animation keeps playing.
        if (timePassed < 1.0f)
            return;

        // The soil is cleared before the object is destroyed, so it no longer refers to the plant.
        TargetSoil.SetPlant(null);

        GameObject.Destroy(plant.gameObject);

        MarkFinished();

        this.Owner.PlayAnimation("idle");
        this.Owner.StartCarryAnimation();
    }

    public override void OnTaskStarted()
    {
        this.Owner.PlayAnimation("dig");
        this.Owner.StopCarryAnimation();
        SetMarkerVisibility(false);
    }

    public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
    {
        // Only the position is estimated, and the hand contents are left unchanged.
        estimatedPosition = TargetSoil.transform.position;
    }

    public override bool IsEqual(BaseTask other)
    {
        // Equality is by exact type plus the same soil instance.
        return other.GetType() == typeof(ScrapPlantTask) &&
            (other as ScrapPlantTask).GetTargetSoil() == this.GetTargetSoil();
    }
}
