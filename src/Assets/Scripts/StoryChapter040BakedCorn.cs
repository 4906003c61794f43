/*
 * Runs the open play chapter that follows the aftermath cutscene. It counts days to cap how many
 * zombies come per day, and it only allows two lab upgrades once a Researcher exists. It picks NPC
 * dialogs from upgrade, inventory and dialog state. When the biker's move-in dialog finishes, the
 * biker is linked to the first tent. DayNumber is saved. On load, the biker's Minion component is
 * re-enabled from the move-in dialog's finished state. Update does its per-frame work only while
 * this is the storyteller's current chapter.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoryChapter040BakedCorn : BaseStoryChapter
{
    public DialogObject CraftsmanChurch;

    public DialogObject BumShopIntro;

    public DialogObject BikerRepulse;

    public DialogObject BikerMoveIn;

    private static Dictionary<string, int> DialogStartedCounter;

    private static Dictionary<string, int> DialogFinishedCounter;

    /// <summary>
    /// Starts at 1, rises by one in OnNextDay and is saved as "DayNumber"; GetNumberOfZombies reads
    /// it to cap spawns.
    /// </summary>
    private int DayNumber = 1;

    public override int GetChapterNumber()
    {
        return 40;
    }

    public override string GetName()
    {
        return "CHAPTER_040_BAKED_CORN";
    }

    protected override void OnRegister()
    {
        base.RegisterDialogsAndQuests<StoryChapter040BakedCorn>();
    }

    protected override void OnOpenChapter(BaseChapter oldChapter)
    {
        if (!GameState.IsDeserializing)
        {
            this.TransferOldChapter(oldChapter as BaseStoryChapter);
            // Reaching this chapter records in Settings that the tutorial has been played once.
            Settings.SetBool("HasPlayedTutorialOnce", true);
        }
    }

    protected override void OnCloseChapter()
    {
    }

    protected override void OnSkipChapter()
    {
    }

    private void Update()
    {
        // Update runs on every enabled instance each frame, so this guard stops spawn, key and day
        // handling once another chapter has taken over.
        if (Control.GetStoryteller().CurrentChapter != this)
        {
            return;
        }
        this.UpdateSpawnTimes();
        this.UpdateDevKeys();
        this.UpdateDays();
    }

    public override bool IsUpgradeAllowed(string upgrade)
    {
        // The laboratory bench needs a Researcher; the treadmill also needs its Professor
        // component to report that it needs a zombie; every other upgrade is allowed.
        switch (upgrade)
        {
            case "UPGRADE_LABORATORY_BENCH":
                if (this.Researcher != null)
                {
                    return true;
                }
                return false;
            case "UPGRADE_TREADMILL":
                if (this.Researcher != null && this.Researcher.GetComponent<Professor>().DoesNeedZombie())
                {
                    return true;
                }
                return false;
            default:
                return true;
        }
    }

    public override DialogObject RequestDialog(BaseCharacter npc)
    {
        // The church dialog is offered while the kitchen is unbuilt and the player lacks a wheat
        // grain or a duck egg; e.g. 3 grain and 0 eggs gives CraftsmanChurch, while 1 of each
        // gives the Craftsman no dialog.
        if (npc == this.Craftsman && !Control.GetUpgradeDatabase().GetEntry("UPGRADE_KITCHEN").Upgrade.GetWasUpgraded() && (Control.GetPlayer().GetInventory().GetAmount(ItemType.WheatGrain) < 1 || Control.GetPlayer().GetInventory().GetAmount(ItemType.DuckEgg) < 1))
        {
            return this.CraftsmanChurch;
        }
        // The Merchant's shop intro is offered only until it has been started once.
        if (npc == this.Merchant && !base.IsDialogStarted(this.BumShopIntro))
        {
            return this.BumShopIntro;
        }
        if (npc == StoryChapter040BakedCorn.MinionBiker)
        {
            // A biker who already has a home tent gets no dialog; otherwise a built first tent
            // leads to the move-in dialog, and no tent leads to the rejection.
            if (StoryChapter040BakedCorn.MinionBiker.GetComponent<Minion>().GetHomeTent() != null)
            {
                return null;
            }
            if (Control.GetUpgradeDatabase().GetEntry("UPGRADE_TENT1").Upgrade.GetWasUpgraded())
            {
                return this.BikerMoveIn;
            }
            return this.BikerRepulse;
        }
        return null;
    }

    protected override void OnNextDay()
    {
        this.DayNumber++;
        this.Merchant.OnDayFinished();
    }

    protected override float GetNumberOfZombies()
    {
        // Worked example: if the progress table gives 5 zombies, day 1 keeps 5, day 2 is capped to
        // 1 and day 3 onward is capped to 3.
        float numberOfZombies = Control.GetDishManager().ProgressDatabase.GetNumberOfZombies(GameState.DishesAccepted);
        if (this.DayNumber == 2)
        {
            numberOfZombies = Mathf.Min(1f, numberOfZombies);
        }
        if (this.DayNumber >= 3)
        {
            numberOfZombies = Mathf.Min(3f, numberOfZombies);
        }
        return numberOfZombies;
    }

    protected override void OnDialogStarted(DialogObject dialog, bool isStartedForFirstTime)
    {
    }

    protected override void OnDialogFinished(DialogObject dialog, bool isFinishedForFirstTime)
    {
        // Moving in links both ways, the Minion to the tent and the tent to the biker, and turns
        // on the Minion behaviour; this runs only on the first finish.
        if (dialog == this.BikerMoveIn && isFinishedForFirstTime)
        {
            Tent tent = Control.GetUpgradeDatabase().GetEntry("UPGRADE_TENT1").Upgrade.GetComponent<Tent>();
            StoryChapter040BakedCorn.MinionBiker.GetComponent<Minion>().enabled = true;
            StoryChapter040BakedCorn.MinionBiker.GetComponent<Minion>().SetTent(tent);
            tent.SetInhabitant(StoryChapter040BakedCorn.MinionBiker);
        }
    }

    protected override void OnQuestCompleted(BaseQuest quest)
    {
    }

    public override void OnUpgradeBuilt(string upgrade)
    {
        base.OnUpgradeBuilt(upgrade);
        if (upgrade == "UPGRADE_KITCHEN")
        {
            // Building the kitchen starts a tutorial prompt that points at the scene object named
            // "Oven".
            Tutorial.ClickOnObjectEvent(GameObject.Find("Oven"), Language.Get("TUTORIAL_OVEN"), 1f, false);
        }
    }

    public override int GetSerializationVersion()
    {
        return 1;
    }

    public override void OnSerialize(SerializerBaseWriter writer)
    {
        base.OnSerialize(writer);
        // The key must match the one read in OnDeserialize.
        writer.Write("DayNumber", this.DayNumber);
    }

    protected override void OnDeserialize(SerializerBaseReader reader, int version)
    {
        base.OnDeserialize(reader, version);
        if (version >= 1)
        {
            // Saves older than version 1 skip the read, and DayNumber then keeps its starting
            // value of 1.
            this.DayNumber = reader.ReadInt("DayNumber");
        }
    }

    public override void OnDeserializationComplete()
    {
        base.OnDeserializationComplete();
        base.LoadWoodGameData();
        // The Minion's enabled flag is not among the fields this chapter writes, so it is restored
        // from whether the move-in dialog was finished.
        if (base.IsDialogFinished(this.BikerMoveIn))
        {
            StoryChapter040BakedCorn.MinionBiker.GetComponent<Minion>().enabled = true;
        }
    }
}
