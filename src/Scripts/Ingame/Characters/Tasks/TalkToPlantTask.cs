/*
 * Sends the owner to a free cell beside a soil tile that has a plant, shows a smiley speech bubble
 * and, after a short pause, speeds up that plant's growth. Considering the task queues a walk and
 * a position check as child tasks. Starting it goes ahead only if the owner stands exactly on the
 * chosen cell; otherwise the current task is aborted. Perform then spawns a smile effect and
 * advances whichever growth stage is still running.
 */
using UnityEngine;

/// <summary>
/// This Task is run when a player wants to talk to a plant.
/// </summary>
public class TalkToPlantTask : BaseTask
{
    private Soil TargetSoil;
    private DialogObject TargetDialog;
    private Vector3 GotoTarget;
    
    public TalkToPlantTask(Soil targetSoil, BaseCharacter owner, bool createMarker = false)
        : base("Talk To", "TalkTo", owner)
    {
        this.TargetSoil = targetSoil;
        if (createMarker) CreateMarker(TargetSoil.transform.position);
    }

    public override void OnTaskConsidered()
    {
        // A missing soil, or a soil with no plant, leaves nothing to talk to, so the task aborts
        // before any movement is queued.
        if (TargetSoil == null || TargetSoil.GetPlant() == null)
        {
          MarkAborted(false);
          return;
        }

        Vector3 position = Helper.GetGridPosition(TargetSoil.transform.position);
        // The chosen neighbour cell is stored so that OnTaskStarted can compare the owner's final
        // position against it.
        GotoTarget = Helper.GetNearestNeighbour(position, Owner.gameObject.transform.position, Owner.GetCharacterWeight(), true);
        AddChild(new GotoTask(GotoTarget, Owner));
        AddChild(new CheckPositionTask(GotoTarget, this, Owner));
    }

    public override void OnTaskStarted()
    {
        Owner.LookAt(TargetSoil);

        // Positions are compared with exact equality, so the walk must end precisely on
        // GotoTarget.
        if (Owner.transform.position == GotoTarget)
        {
            Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.Smiley, Owner.gameObject);
            SetMarkerVisibility(false);
        }
        else
        {
            AbortCurrentTask();
        }
    }

    public override void Perform(float timePassed)
    {
        if (timePassed > 1.5f)
        {
            DebugUtil.Log(DebugType.Generic);
            GameObject.Instantiate(Control.GetEffectsManager().SmileFx, TargetSoil.transform.position, Quaternion.Euler(270, 0, 0));
            // The plant is checked again because it may have been removed during the pause.
            if (TargetSoil.GetPlant() != null)
            {
                NormalPlant plant = TargetSoil.GetPlant().GetComponent<NormalPlant>();
                NormalPlantData data = plant.GetComponent<NormalPlantData>();
                // Plants still in their first growth advance their initial stage; all others
                // advance their post-harvest regrowth. For example, a modifier of 1 and an
                // InitialGrowTime of 100 add 0.2, taking 0.5 to 0.7, and Clamp01 caps the result
                // at 1.
                if (plant.GetInitialGrowProgress() < 1.0f)
                {
                    plant.SetInitialGrowProgress(Mathf.Clamp01(plant.GetInitialGrowProgress() + 20.0f * GameState.GrowSpeedModifier / data.InitialGrowTime));
                }
                else
                {
                    plant.SetGrowProgress(Mathf.Clamp01(plant.GetGrowProgress() + 20.0f * GameState.GrowSpeedModifier / data.GrowTimeAfterHarvest));
                }
            }
            MarkFinished();
        }
    }

    public Soil GetTargetSoil()
    {
        return TargetSoil;
    }

    public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
    {
        if (TargetSoil != null)
        {
            estimatedPosition = TargetSoil.transform.position;
        }
    }

    /// <summary>
    /// Always false, so no other queued task is ever treated as a duplicate of this one.
    /// </summary>
    public override bool IsEqual(BaseTask other)
    {
        return false;
    }
}
