/*
 * Walks the owner next to a craftsman and opens a conversation. When the storyteller has a dialog
 * for the craftsman that is not flagged to show the dialog menu, that dialog starts directly.
 * Otherwise a CraftsmanFeeder wrapping the returned dialog starts, even when that dialog is null.
 * Perform only finishes once GameState.Mode is NoDialog, so the task stays active for as long as
 * the conversation.
 */
using UnityEngine;

public class TalkToCraftsmanTask : BaseTask
{
    private Craftsman Craftsman;
    private DialogObject TargetDialog;
    private Vector3 GotoTarget;

    public TalkToCraftsmanTask(Craftsman craftsman, BaseCharacter owner, bool createMarker = false) : base("Talk To", "TalkToMerchant", owner, null)
    {
        Craftsman = craftsman;

        if (createMarker)
        {
            CreateMarker(Craftsman);
        }
    }

    public override void OnTaskConsidered()
    {
        Vector3 targetPosition = Craftsman.GetGridPosition();

        // The walk target is stored so OnTaskStarted can confirm the owner really arrived.
        GotoTarget = Helper.GetNearestNeighbour(targetPosition, Owner.gameObject.transform.position, Owner.GetCharacterWeight());

        AddChild(new GotoTask(GotoTarget, Owner));
        AddChild(new CheckPositionTask(GotoTarget, this, Owner));
    }

    public override void OnTaskStarted()
    {
        // The dialog is requested before the position check, so it is requested even when the task
        // then aborts.
        DialogObject dialog = Control.GetStoryteller().RequestDialog(Craftsman);

        Owner.LookAt(Craftsman);

        // Only an exact match with the stored walk target counts as arrived. Any other position
        // aborts the task.
        if (Owner.transform.position == GotoTarget)
        {
            Owner.PlayAnimation("idle", 0.1f);
            Craftsman.LookAt(Owner);
            if (dialog != null && dialog.ShowDialogMenu == false)
            {
                Dialog.Start(dialog, Craftsman);
            }
            else
            {
                Dialog.Start(new CraftsmanFeeder(Craftsman, dialog));
            }
        }
        else
        {
            AbortCurrentTask();
        }
    }

    public override void Perform(float timePassed)
    {
        if (GameState.Mode == GameMode.NoDialog)
        {
            MarkFinished();
        }
    }

    public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
    {
        estimatedPosition = Craftsman.GetGridPosition();
    }

    public Craftsman GetCraftsman()
    {
        return Craftsman;
    }

    public override bool IsEqual(BaseTask other)
    {
        // Two such tasks count as equal only when they address the same craftsman.
        return other.GetType() == typeof(TalkToCraftsmanTask) && (other as TalkToCraftsmanTask).GetCraftsman() == GetCraftsman();
    }
}
