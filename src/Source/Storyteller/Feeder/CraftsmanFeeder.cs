/*
 * Feeds a craftsman's dialog. The queue holds the move-in pair, the optional dialog text, one
 * Craft event bound to the craftsman's object, then the move-out pair, and on finish the storage
 * visuals and the player's estimated states are refreshed.
 */
using UnityEngine;

public class CraftsmanFeeder : BaseFeeder
{

    private Craftsman Craftsman;
    private DialogObject Dialog;

    public CraftsmanFeeder(Craftsman owner, DialogObject dialog = null)
    {
        // Owner and Craftsman hold the same object, and the queue is built here in its final
        // order.
        Owner = Craftsman = owner;
        AddMoveInEvents();
        if (dialog != null)
        {
            Dialog = dialog;
            AddDialogTextEvents(Dialog);
        }
        AddCraftEvent();
        AddMoveOutEvents();
    }

    private void AddCraftEvent()
    {
        DialogEvent dialogEvent = new DialogEvent();
        dialogEvent.BackgroundColor = Color.white;
        dialogEvent.Direction = DialogEventTextDirection.None;
        dialogEvent.Type = DialogEventType.Craft;
        dialogEvent.Character = Owner.gameObject;
        dialogEvent.Feeder = this;
        EventQueue.Add(dialogEvent);
    }

    public Craftsman GetCraftsman()
    {
        return Craftsman;
    }

    public override void OnStarted()
    {
        
    }

    public override void OnFinished()
    {
        BaseStorage.UpdateAllStorageVisuals();
        Control.GetPlayer().UpdateEstimatedStates();
    }
}
