/*
 * Walks the owner to a cell beside an NPC and opens a dialog with it. The three constructors
 * differ only in where the dialog comes from: none at all, a given dialog object, or a
 * one-sentence dialog built from text. If the dialog has no menu, the task finishes as soon as it
 * starts. Otherwise Perform waits until the shared Dialog reports that it is finished. Tasks aimed
 * at the same NPC count as equal, whatever their dialog.
 */
using UnityEngine;

/// <summary>
/// This Task is run when a player wants to talk to a npc.
/// </summary>
public class TalkToTask : BaseTask
{
  private BaseCharacter TargetNpc;
  private DialogObject TargetDialog;
  private Vector3 GotoTarget;

  public TalkToTask(BaseCharacter targetNpc, BaseCharacter owner, bool createMarker = false)
    : base("Talk To", "TalkTo", owner)
  {
    this.TargetNpc = targetNpc;
    if (createMarker) CreateMarker(TargetNpc);
  }

  public TalkToTask(BaseCharacter targetNpc, BaseCharacter owner, DialogObject dialog, bool createMarker = false)
    : base("Talk To", "TalkTo", owner)
  {
    this.TargetNpc = targetNpc;
    this.TargetDialog = dialog;
    if (createMarker) CreateMarker(TargetNpc);
  }

  public TalkToTask(BaseCharacter targetNpc, BaseCharacter owner, string text, bool createMarker = false)
    : base("Talk To", "TalkTo", owner)
  {
    this.TargetNpc = targetNpc;
    TargetDialog = DialogObject.CreateSingleSentenceObject(targetNpc, text);
    if (createMarker) CreateMarker(TargetNpc);
  }

  public override void OnTaskConsidered()
  {
    if (TargetNpc == null)
    {
      MarkAborted(false);
      return;
    }

    Vector3 position = Helper.GetGridPosition(TargetNpc.transform.position);
    GotoTarget = Helper.GetNearestNeighbour(position, Owner.gameObject.transform.position, Owner.GetCharacterWeight(), true);
    AddChild(new GotoTask(GotoTarget, Owner));
    AddChild(new CheckPositionTask(GotoTarget, this, Owner));
  }

  public override void OnTaskStarted()
  {
    // When no dialog was supplied, the storyteller picks one for this NPC at start time. This
    // happens before the position check, so it also happens when the task then aborts.
    if (TargetDialog == null)
    {
      TargetDialog = Control.GetStoryteller().RequestDialog(TargetNpc);
    }
    Owner.LookAt(TargetNpc);

    if (Owner.transform.position == GotoTarget)
    {
      Owner.PlayAnimation("idle");
      TargetNpc.LookAt(Owner);
      Dialog.Start(TargetDialog, TargetNpc);
      // Once the dialog has started, any speech bubbles still shown over the NPC are hidden.
      Control.GetSpeechPopup().HideAllPopups(TargetNpc.gameObject);
      // Dialogs without a menu need no waiting in Perform, so the task completes right here.
      if (!TargetDialog.ShowDialogMenu) MarkFinished();
    }
    else
    {
      AbortCurrentTask();
    }
  }

  public override void Perform(float timePassed)
  {
    if (Dialog.IsFinished())
    {
      MarkFinished();
    }
  }

  public BaseCharacter GetTargetNpc()
  {
    return TargetNpc;
  }

  public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
  {
    if (TargetNpc != null)
    {
      // Unlike the plant variant, the estimate is snapped to the grid.
      estimatedPosition = Helper.GetGridPosition(TargetNpc.transform.position);
    }
  }

  public override bool IsEqual(BaseTask other)
  {
    return other.GetType() == typeof(TalkToTask) && (other as TalkToTask).GetTargetNpc() == GetTargetNpc();
  }
}
