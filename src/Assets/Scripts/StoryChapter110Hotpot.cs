/*
 * Story chapter 110 registers its own dialogs and quests but offers no dialog to NPCs and reacts
 * to no dialog or quest events. On opening, it carries state over from the previous story chapter.
 * Skipping it jumps straight to the finale chapter. It serializes nothing beyond the base chapter
 * data.
 */
using UnityEngine;

public class StoryChapter110Hotpot : BaseStoryChapter
{
    public override int GetChapterNumber()
    {
        return 110;
    }

    public override string GetName()
    {
        return "CHAPTER_110_HOTPOT";
    }

    protected override void OnRegister()
    {
        base.RegisterDialogsAndQuests<StoryChapter110Hotpot>();
    }

    protected override void OnOpenChapter(BaseChapter oldChapter)
    {
        // While a save is loading, the chapter's state comes from the save instead, so the
        // transfer from the old chapter is skipped.
        if (!GameState.IsDeserializing)
        {
            // The as-cast yields null when the old chapter is not a BaseStoryChapter.
            this.TransferOldChapter(oldChapter as BaseStoryChapter);
        }
    }

    protected override void OnCloseChapter()
    {
    }

    protected override void OnSkipChapter()
    {
        // Shows the notice for 3 seconds at 80% of the screen height, then loads the finale.
        Control.GetSpeechPopup().ShowTextbox("Skip to Finale", 3f, (float)Screen.height * 0.8f, Color.white, Color.black, true);
        Control.GetStoryteller().LoadChapter("CHAPTER_120_FINALE");
    }

    public override DialogObject RequestDialog(BaseCharacter npc)
    {
        // Returning null means no NPC gets a dialog from this chapter.
        return null;
    }

    protected override void OnDialogStarted(DialogObject dialog, bool isStartedForFirstTime)
    {
    }

    protected override void OnDialogFinished(DialogObject dialog, bool isFinishedForFirstTime)
    {
    }

    protected override void OnQuestCompleted(BaseQuest quest)
    {
    }

    public override int GetSerializationVersion()
    {
        return 1;
    }

    public override void OnSerialize(SerializerBaseWriter writer)
    {
        base.OnSerialize(writer);
    }

    protected override void OnDeserialize(SerializerBaseReader reader, int version)
    {
        base.OnDeserialize(reader, version);
        // Version 1 adds no fields of its own, so nothing beyond the base data is read.
        if (version >= 1)
        {
        }
    }

    public override void OnDeserializationComplete()
    {
        base.OnDeserializationComplete();
    }
}
