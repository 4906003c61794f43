/*
 * Walks the owner next to a cow and talks to it. The owner shows a smiley popup, and after
 * timePassed exceeds 1.5 a smile effect spawns in front of the cow and the cow is notified. If the
 * cow no longer exists when the task is considered, the task aborts before queuing any children.
 * GotoTarget is stored during consideration and read again in OnTaskStarted to confirm arrival.
 */
using System;
using UnityEngine;

public class TalkToCowTask : BaseTask
{
    private Cow TargetCow;
    private DialogObject TargetDialog;
    private Vector3 GotoTarget;

    public TalkToCowTask(Cow target, BaseCharacter owner, bool createMarker = false) : base("Talk To", "TalkTo", owner, null)
    {
        TargetCow = target;

        if (createMarker)
        {
            CreateMarker(target.transform.position + Vector3.up * 1.5f);
        }
    }

    public override void OnTaskConsidered()
    {
        if (TargetCow == null)
        {
            MarkAborted();
            return;
        }

        // The cow's position is snapped to the grid before the neighbouring cell is searched, so
        // the walk target lies on the grid.
        Vector3 targetPosition = Helper.GetGridPosition(TargetCow.transform.position);

        GotoTarget = Helper.GetNearestNeighbour(targetPosition, Owner.gameObject.transform.position, Owner.GetCharacterWeight());

        AddChild(new GotoTask(GotoTarget, Owner));
        AddChild(new CheckPositionTask(GotoTarget, this, Owner));
    }

    public override void OnTaskStarted()
    {
        Owner.LookAt(TargetCow);

        // This is exact vector equality, so an owner standing anywhere other than the chosen cell
        // aborts instead of talking.
        if (Owner.transform.position == GotoTarget)
        {
            Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.Smiley, Owner.gameObject, false, 2.5f);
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
            DebugUtil.Log(DebugType.NotImplemented);

            // The effect spawns one unit ahead of the cow and 1.5 units up, rotated 270 degrees
            // about the x axis.
            UnityEngine.Object.Instantiate(Control.GetEffectsManager().SmileFx,
                TargetCow.transform.position + TargetCow.transform.forward + Vector3.up*1.5f, Quaternion.Euler(270f, 0f, 0f));

            TargetCow.OnTalkedTo();
            MarkFinished();
        }
    }

    public Cow GetTargetCow()
    {
        return TargetCow;
    }

    public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
    {
        // If the cow is gone, the previous estimated position is kept.
        if (TargetCow != null)
            estimatedPosition = TargetCow.transform.position;
    }

    public override bool IsEqual(BaseTask other)
    {
        return false;
    }

}
