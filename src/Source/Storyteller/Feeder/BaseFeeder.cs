/*
 * Base of the dialog feeders. Each subclass fills EventQueue with DialogEvents, and callers drain
 * the queue in FIFO order through GetNextEvent until IsFinished reports it empty. The helpers
 * build the shared move-in and move-out pairs and the text events that subclasses place around
 * their own events.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class BaseFeeder
{
    protected List<DialogEvent> EventQueue = new List<DialogEvent>();
    protected BaseCharacter Owner;

    public abstract void OnStarted();

    public abstract void OnFinished();

    protected BaseFeeder()
    {
    }

    public virtual void Update()
    {
    }

    public virtual bool IsFinished()
    {
        return EventQueue.Count == 0;
    }

    public virtual DialogEvent GetNextEvent()
    {
        // Throws ArgumentOutOfRangeException when the queue is empty, so callers check IsFinished
        // first.
        DialogEvent dialogEvent = EventQueue[0];
        EventQueue.RemoveAt(0);
        return dialogEvent;
    }

    public virtual BaseCharacter GetOwner()
    {
        return Owner;
    }

    protected DialogEvent CreateMoveInEvent(DialogCharacterType characterType, DialogEventTextDirection direction, float duration)
    {
        return new DialogEvent
        {
            Type = DialogEventType.MoveIn,
            Duration = duration,
            Direction = direction,
            CharacterType = characterType,
            Feeder = this
        };
    }

    protected DialogEvent CreateMoveOutEvent(DialogEventTextDirection direction, DialogDurationType durationType)
    {
        return new DialogEvent
        {
            Type = DialogEventType.MoveOut,
            DurationType = durationType,
            Duration = 0.2f,
            Direction = direction,
            Feeder = this
        };
    }

    protected void AddMoveInEvents()
    {
        // The owner enters from the right at once, and the player from the left after 0.2 s.
        EventQueue.Add(CreateMoveInEvent(DialogCharacterType.Owner, DialogEventTextDirection.Right, 0));
        EventQueue.Add(CreateMoveInEvent(DialogCharacterType.Player, DialogEventTextDirection.Left, 0.2f));
    }

    protected void AddMoveOutEvents()
    {
        // Both leave in 0.2 s, and only the second event waits for time or a button.
        EventQueue.Add(CreateMoveOutEvent(DialogEventTextDirection.Right, DialogDurationType.DoNotWait));
        EventQueue.Add(CreateMoveOutEvent(DialogEventTextDirection.Left, DialogDurationType.WaitForSecondsOrButton));
    }

    // the text events of the owner's dialog, said before the feeder's own events
    protected void AddDialogTextEvents(DialogObject dialog)
    {
        // The storyteller is told when the dialog starts and finishes around the copy. Only Text
        // events are copied, with an empty override so their text is looked up by id.
        Control.GetStoryteller().OnDialogStarted(dialog);
        foreach (DialogEvent ev in dialog.Events)
        {
            if (ev.Type == DialogEventType.Text)
            {
                AddTextEvent(ev.LanguageId, string.Empty,
                    ev.Direction, ev.Duration, ev.DurationType);
            }
        }
        Control.GetStoryteller().OnDialogFinished(dialog);
    }

    protected void AddTextEvent(string languageId, string languageTextOverride, DialogEventTextDirection direction, float duration = 3, DialogDurationType durationType = DialogDurationType.WaitForSecondsOrButton)
    {
        var dialogEvent = new DialogEvent();
        dialogEvent.BackgroundColor = Color.white;
        dialogEvent.Direction = direction;
        dialogEvent.Type = DialogEventType.Text;
        dialogEvent.Duration = duration;
        dialogEvent.DurationType = durationType;
        // An override takes the place of the translated text, and LanguageId is stored either way.
        // Unlike the move events, this event sets no Feeder.
        if (string.IsNullOrEmpty(languageTextOverride))
        {
            dialogEvent.LanguageText = Language.Get(languageId);
        }
        else
        {
            dialogEvent.LanguageTextOverride = languageTextOverride;
        }
        dialogEvent.LanguageId = languageId;
        EventQueue.Add(dialogEvent);
    }

}
