/*
 * Walks the owner next to a merchant and opens a conversation, either a direct story dialog or a
 * MerchantFeeder menu. The constructor already asks the storyteller for a dialog, to choose the
 * task's icon. OnTaskStarted asks again when the owner arrives, so the chosen dialog reflects the
 * state at that moment. Perform keeps the task running until GameState.Mode becomes NoDialog.
 */
using UnityEngine;

public class TalkToMerchantTask : BaseTask
{
    private Merchant Merchant;
    private DialogObject TargetDialog;
    private Vector3 GotoTarget;

    public TalkToMerchantTask(Merchant merchant, BaseCharacter owner, bool createMarker = false) : base("Talk To Merchant", "TalkToMerchant", owner, null)
    {
        Merchant = merchant;

        if (createMarker)
        {
            CreateMarker(Merchant);
        }

        // The icon is switched to TalkTo only when a direct dialog without the menu is pending at
        // construction. Otherwise it keeps the one set through the base constructor.
        DialogObject dialog = Control.GetStoryteller().RequestDialog(Merchant);
        if (dialog != null && dialog.ShowDialogMenu == false)
        {
            LoadIcon("TalkTo");
        }


    }

    public override void OnTaskConsidered()
    {
        Vector3 targetPosition = Merchant.GetGridPosition();

        // The walk target is kept for the exact arrival check in OnTaskStarted.
        GotoTarget = Helper.GetNearestNeighbour(targetPosition, Owner.gameObject.transform.position, Owner.GetCharacterWeight());

        AddChild(new GotoTask(GotoTarget, Owner));
        AddChild(new CheckPositionTask(GotoTarget, this, Owner));
    }

    public override void OnTaskStarted()
    {
        DialogObject dialog = Control.GetStoryteller().RequestDialog(Merchant);

        Owner.LookAt(Merchant);

        if (Owner.transform.position == GotoTarget)
        {
            Owner.PlayAnimation("idle", 0.1f);
            Merchant.LookAt(Owner);
            // A dialog that is null or flagged to show the menu goes to the MerchantFeeder
            // instead.
            if (dialog != null && dialog.ShowDialogMenu == false)
            {
                Dialog.Start(dialog, Merchant);
            }
            else
            {
                Dialog.Start(new MerchantFeeder(Merchant, dialog));
            }
        }
        else
        {
            // Reached when the owner is not exactly on the stored cell, for example after the walk
            // was cut short.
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
        estimatedPosition = Merchant.GetGridPosition();
    }

    public Merchant GetMerchant()
    {
        return Merchant;
    }

    public override bool IsEqual(BaseTask other)
    {
        // Two such tasks count as equal only when they address the same merchant.
        return other.GetType() == typeof(TalkToMerchantTask) && (other as TalkToMerchantTask).GetMerchant() == GetMerchant();
    }
}
