/*
 * Stages a short cutscene that chains three dialogs and then hands over to chapter 40. On a fresh
 * open it switches the game to cutscene mode, installs SkipChapterDelegate as the skip hook,
 * places four characters, fades in and starts the first dialog. Each time one of the chained
 * dialogs finishes for the first time, OnDialogFinished walks one character to its resting spot
 * and starts the next dialog. The last one restores normal mode and loads chapter 40.
 * OnSkipChapter jumps straight to the same end state, so skipping and watching leave the scene
 * laid out alike.
 */
using System;
using UnityEngine;

public class StoryChapter030Aftermath : BaseStoryChapter
{
    /// <summary>
    /// First link of the dialog chain; OnOpenChapter starts it with the Craftsman, and finishing it
    /// starts Aftermath1, which in turn leads to Aftermath2.
    /// </summary>
    public DialogObject Aftermath;

    public DialogObject Aftermath1;

    public DialogObject Aftermath2;

    public override int GetChapterNumber()
    {
        return 30;
    }

    public override string GetName()
    {
        return "CHAPTER_030_AFTERMATH";
    }

    protected override void OnRegister()
    {
        base.RegisterDialogsAndQuests<StoryChapter030Aftermath>();
    }

    /// <summary>
    /// Registered as GameState.SkipCutsceneFunction; it clears speech text over the three
    /// characters that talk in this scene before calling the base skip, and it always reports true.
    /// </summary>
    public bool SkipChapterDelegate()
    {
        Control.GetSpeechPopup().HideAllText(this.Craftsman.gameObject);
        Control.GetSpeechPopup().HideAllText(this.Merchant.gameObject);
        Control.GetSpeechPopup().HideAllText(StoryChapter030Aftermath.MinionBiker.gameObject);
        base.SkipChapter();
        return true;
    }

    protected override void OnOpenChapter(BaseChapter oldChapter)
    {
        // While a save is being deserialized none of the staging runs, so cutscene mode, the skip
        // hook and the first dialog are only set up on a live chapter change.
        if (!GameState.IsDeserializing)
        {
            GameState.Mode = GameMode.Cutscene;
            GameState.SkipCutsceneFunction = new SkipCutscene(this.SkipChapterDelegate);
            this.TransferOldChapter(oldChapter as BaseStoryChapter);
            Control.GetMainCamera().transform.position = new Vector3(37.60006f, 18.86003f, 26.92471f);
            // The four placements surround the point (50, 0, 39) and all face it: e.g. the player
            // at x 48 with yaw 90 looks along +x toward x 50, and the Merchant at x 52 with yaw
            // 270 looks back along -x.
            this.PlaceCharacter(this.Craftsman, new Vector3(50f, 0f, 41f), Quaternion.Euler(0f, 180f, 0f));
            this.PlaceCharacter(Control.GetPlayer(), new Vector3(48f, 0f, 39f), Quaternion.Euler(0f, 90f, 0f));
            this.PlaceCharacter(StoryChapter030Aftermath.MinionBiker, new Vector3(50f, 0f, 37f), Quaternion.Euler(0f, 0f, 0f));
            this.PlaceCharacter(this.Merchant, new Vector3(52f, 0f, 39f), Quaternion.Euler(0f, 270f, 0f));
            UnityEngine.Object.Destroy(GameObject.Find("Zombie"));
            // The Mentor is parked at the world origin with its tasks cleared, taking it out of
            // the staged group.
            this.Mentor.transform.position = Vector3.zero;
            this.Mentor.GetTaskQueue().AbortAllTasks(true);
            this.Mentor.PlayAnimation("idle", 0.1f);
            // Fade is forced to 1 before FadeIn so the 4-second fade always starts from that
            // value, whatever state the previous chapter left.
            Control.GetStoryteller().GetComponent<FadeToBlack>().Fade = 1f;
            Control.GetStoryteller().GetComponent<FadeToBlack>().FadeIn(4f, 1f);
            Dialog.Start(this.Aftermath, this.Craftsman);
        }
    }

    /// <summary>
    /// Teleports a character and aborts its queued tasks, so no leftover movement from the previous
    /// chapter pulls it away from the staged spot.
    /// </summary>
    private void PlaceCharacter(BaseCharacter character, Vector3 position, Quaternion rotation)
    {
        character.transform.position = position;
        character.transform.rotation = rotation;
        character.GetTaskQueue().AbortAllTasks(true);
    }

    protected override void OnCloseChapter()
    {
        Control.GetMusicManager().MaximumVolume = 0.5f;
    }

    /// <summary>
    /// Loads chapter 40 first, then sets the exact positions and yaws that the three walk tasks in
    /// OnDialogFinished end at, stops any running scene dialog and leaves cutscene mode.
    /// </summary>
    protected override void OnSkipChapter()
    {
        Control.GetStoryteller().LoadChapter("CHAPTER_040_BAKED_CORN");
        this.Craftsman.transform.position = new Vector3(56f, 0f, 47f);
        this.Craftsman.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
        StoryChapter030Aftermath.MinionBiker.transform.position = new Vector3(66f, 0f, 22f);
        StoryChapter030Aftermath.MinionBiker.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        this.Merchant.transform.position = new Vector3(56f, 0f, 31f);
        this.Merchant.transform.rotation = Quaternion.Euler(0f, 225f, 0f);
        Dialog.GetControl().StopAllSceneDialogs();
        GameState.Mode = GameMode.Normal;
    }

    /// <summary>
    /// Both branches return null, so no NPC offers a talk dialog while this chapter is current.
    /// </summary>
    public override DialogObject RequestDialog(BaseCharacter npc)
    {
        if (npc == this.Craftsman)
        {
            return null;
        }
        return null;
    }

    protected override void OnDialogStarted(DialogObject dialog, bool isStartedForFirstTime)
    {
    }

    protected override void OnDialogFinished(DialogObject dialog, bool isFinishedForFirstTime)
    {
        // The isFinishedForFirstTime checks keep a replayed dialog from queuing walks or
        // restarting the chain.
        if (dialog == this.Aftermath && isFinishedForFirstTime)
        {
            // The walk and the turn are queued in that order on the biker, ending at (66, 0, 22)
            // facing yaw 180, the same pose OnSkipChapter sets.
            StoryChapter030Aftermath.MinionBiker.AddTask(new GotoTask(new Vector3(66f, 0f, 22f), StoryChapter030Aftermath.MinionBiker, false, false), false, false);
            StoryChapter030Aftermath.MinionBiker.AddTask(new RotateTowardsTask(Quaternion.Euler(0f, 180f, 0f), 220f, StoryChapter030Aftermath.MinionBiker), false, false);
            Dialog.Start(this.Aftermath1, this.Merchant);
        }
        if (dialog == this.Aftermath1 && isFinishedForFirstTime)
        {
            this.Merchant.AddTask(new GotoTask(new Vector3(56f, 0f, 31f), this.Merchant, false, false), false, false);
            this.Merchant.AddTask(new RotateTowardsTask(Quaternion.Euler(0f, 225f, 0f), 220f, this.Merchant), false, false);
            Dialog.Start(this.Aftermath2, this.Craftsman);
        }
        if (dialog == this.Aftermath2 && isFinishedForFirstTime)
        {
            this.Craftsman.AddTask(new GotoTask(new Vector3(56f, 0f, 47f), this.Craftsman, false, false), false, false);
            this.Craftsman.AddTask(new RotateTowardsTask(Quaternion.Euler(0f, 0f, 0f), 220f, this.Craftsman), false, false);
            // Normal mode is restored before chapter 40 loads, matching what the skip path does.
            GameState.Mode = GameMode.Normal;
            Control.GetStoryteller().LoadChapter("CHAPTER_040_BAKED_CORN");
        }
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
        // No chapter fields exist beyond the base ones, so the version 1 branch has nothing to
        // read.
        if (version >= 1)
        {
        }
    }

    public override void OnDeserializationComplete()
    {
        base.OnDeserializationComplete();
    }
}
