/*
 * Builds this run's event queue from a dialog asset once, in the constructor. Text events go
 * through AddTextEvent, and every other event is queued as a copy tagged with this feeder. The
 * choice between main and alternate events is made there and kept in UsesAlternateEvents, so
 * GetDisablePlayerMovement follows the list that actually plays. OnStarted and OnFinished pass the
 * dialog to the storyteller at the start and the end.
 */
using System.Collections.Generic;
using UnityEngine;

// Feeds the events of a DialogObject asset (or its alternate events when the dialog was started before).
public class DialogObjectFeeder : BaseFeeder
{
    private DialogObject Dialog;
    private bool UsesAlternateEvents;

    public DialogObjectFeeder(DialogObject dialog)
    {
        Dialog = dialog;
        Owner = dialog.Owner;

        List<DialogEvent> events = dialog.Events;
        // Alternate events are used only when the asset has at least one and the current chapter
        // reports the dialog as started; with an empty alternate list even a repeated dialog plays
        // its main events.
        if (dialog.AlternateEvents.Count > 0 && Control.GetStoryteller().CurrentChapter.IsDialogStarted(dialog))
        {
            events = dialog.AlternateEvents;
            UsesAlternateEvents = true;
        }

        foreach (DialogEvent ev in events)
        {
            if (ev.Type == DialogEventType.Text)
            {
                AddTextEvent(ev.LanguageId, ev.LanguageTextOverride, ev.Direction, ev.Duration, ev.DurationType);
            }
            else
            {
                EventQueue.Add(CopyEvent(ev));
            }
        }
    }

    // the asset's events are shared, so every run works on its own copies
    private DialogEvent CopyEvent(DialogEvent ev)
    {
        DialogEvent copy = new DialogEvent();
        copy.Type = ev.Type;
        copy.Duration = ev.Duration;
        copy.DurationType = ev.DurationType;
        copy.Direction = ev.Direction;
        copy.BackgroundColor = ev.BackgroundColor;
        copy.CharacterType = ev.CharacterType;
        copy.CustomCharacterLanguageId = ev.CustomCharacterLanguageId;
        copy.Character = ev.Character;
        copy.IsImportant = ev.IsImportant;
        copy.LanguageId = ev.LanguageId;
        // A trade or craft event without a character falls back to the owner's game object; other
        // event types keep a null character.
        if (copy.Character == null && Owner != null && (copy.Type == DialogEventType.Trade || copy.Type == DialogEventType.Craft))
        {
            copy.Character = Owner.gameObject;
        }
        copy.Feeder = this;
        return copy;
    }

    public DialogObject GetDialog()
    {
        return Dialog;
    }

    public bool GetDisablePlayerMovement()
    {
        if (UsesAlternateEvents)
        {
            // Reads the flag that matches the list the constructor picked.
            return Dialog.DisablePlayerMovementOnAlternate;
        }
        return Dialog.DisablePlayerMovement;
    }

    public override void OnStarted()
    {
        Control.GetStoryteller().OnDialogStarted(Dialog);
    }

    public override void OnFinished()
    {
        Control.GetStoryteller().OnDialogFinished(Dialog);
    }
}
