/*
 * Runs the woods side scene. On open it moves the player to the entrance recorded in Settings and
 * grants the tools flagged there. It spawns a woods zombie at each spawn point and hands out the
 * four basic tools if the player still has none. AddItem counts wood, stone and weed, and OnGUI
 * shows the wood and stone counts. Losing a fight halves all three counts and drops the lost wood
 * and stone back into the world. One dig spot yields a golden hammer once. None of this state is
 * saved.
 */
using System;
using UnityEngine;

public class WoodsChapter : BaseChapter
{
    public GameObject WoodsLootDropperPrefab;

    /// <summary>
    /// Increases by one per AddItem call for Wood or FertileWood and is halved when the player
    /// loses a fight.
    /// </summary>
    private int WoodCounter;

    private int StoneCounter;

    private int WeedCounter;

    /// <summary>
    /// Limits the golden hammer drop to once per chapter instance; it is not saved, so it resets
    /// when the scene is loaded again.
    /// </summary>
    private bool HasCreatedHammer;

    public override string GetName()
    {
        return "Woods";
    }

    protected override void OnRegister()
    {
    }

    protected override void OnOpenChapter(BaseChapter oldChapter)
    {
        this.SetPlayerToUsedEntrance();
        this.AssignTools();
        this.SpawnZombies();
        // This check runs after AssignTools, so the basic set is handed out only when no Settings
        // flag or earlier tool gave the player anything.
        if (Control.GetPlayer().GetTools().Count == 0)
        {
            Control.GetPlayer().AddTool(ItemType.Shovel);
            Control.GetPlayer().AddTool(ItemType.Axe);
            Control.GetPlayer().AddTool(ItemType.Hammer);
            Control.GetPlayer().AddTool(ItemType.Scythe);
        }
    }

    private void SpawnZombies()
    {
        GameObject zombieSpawner = GameObject.Find("Zombie Spawner");
        // One zombie is created per direct child of the spawner object, at that child's position.
        foreach (Transform spawnPoint in zombieSpawner.transform)
        {
            GameObject zombie = Control.GetStoryteller().CreateNewZombie();
            zombie.transform.position = spawnPoint.position;
            // Unity defers Destroy to the end of the frame, so the Zombie and the added
            // ZombieWoods component both exist briefly in the same frame.
            UnityEngine.Object.Destroy(zombie.GetComponent<Zombie>());
            zombie.AddComponent<ZombieWoods>();
        }
    }

    private void SetPlayerToUsedEntrance()
    {
        if (Settings.HasKey("WoodsEntrance"))
        {
            int entranceNr = Settings.GetInt("WoodsEntrance", 0);
            SceneEntrance[] entrances = (SceneEntrance[])UnityEngine.Object.FindObjectsOfType(typeof(SceneEntrance));
            foreach (SceneEntrance sceneEntrance in entrances)
            {
                // A matching entrance moves the player and camera to its outside position and the
                // firefly to the entrance itself, and it deletes the key, so a later open with no
                // new key leaves the player where the scene put them.
                if (sceneEntrance.EntranceNr == entranceNr)
                {
                    Control.GetPlayer().transform.position = sceneEntrance.GetOutsidePosition();
                    Control.GetCameraControls().MoveCameraTowardsPosition(sceneEntrance.GetOutsidePosition(), float.PositiveInfinity);
                    Settings.DeleteKey("WoodsEntrance");
                    GameObject.Find("Firefly").transform.position = sceneEntrance.transform.position;
                }
            }
        }
    }

    private void AssignTools()
    {
        this.AssignTool("WoodsToolShovel", ItemType.Shovel);
        this.AssignTool("WoodsToolAxe", ItemType.Axe);
        this.AssignTool("WoodsToolHammer", ItemType.Hammer);
        this.AssignTool("WoodsToolScythe", ItemType.Scythe);
        this.AssignTool("WoodsToolGoldenShovel", ItemType.GoldenShovel);
        this.AssignTool("WoodsToolGoldenAxe", ItemType.GoldenAxe);
        this.AssignTool("WoodsToolGoldenHammer", ItemType.GoldenHammer);
        this.AssignTool("WoodsToolGoldenScythe", ItemType.GoldenScythe);
        // A stored value of 1 puts a PotionPick in the player's hand when entering the woods.
        if (Settings.GetInt("WoodsPotionInHand", 0) == 1)
        {
            Control.GetPlayer().CreateObjectInHand(ItemType.PotionPick);
        }
    }

    public int GetWoodCounter()
    {
        return this.WoodCounter;
    }

    public int GetStoneCounter()
    {
        return this.StoneCounter;
    }

    public int GetWeedCounter()
    {
        return this.WeedCounter;
    }

    private void AssignTool(string key, ItemType type)
    {
        // Only a stored 1 grants the tool, and a missing key reads as 0.
        if (Settings.GetInt(key, 0) == 1)
        {
            Control.GetPlayer().AddTool(type);
        }
    }

    /// <summary>
    /// The amount argument is not used, so each call adds exactly one; Wood and FertileWood both
    /// count as wood, and types other than wood, stone or weed are ignored.
    /// </summary>
    public void AddItem(ItemType type, int amount)
    {
        if (type != ItemType.Wood)
        {
            if (type != ItemType.FertileWood)
            {
                if (type != ItemType.Stone)
                {
                    if (type == ItemType.Weed)
                    {
                        this.WeedCounter++;
                    }
                }
                else
                {
                    this.StoneCounter++;
                }
            }
            else
            {
                this.WoodCounter++;
            }
        }
        else
        {
            this.WoodCounter++;
        }
    }

    private void OnGUI()
    {
        // The slots are centred around a 150-pixel strip: on a 1150-wide screen left is 500 + 25 =
        // 525, so wood is drawn at x 525 and stone at x 575, both at y 10; weed has no slot.
        float left = (float)(Screen.width - 150) / 2f + 25f;
        GuiHelper.DrawItemSlot(left + 50f, 10f, ItemType.Stone, this.StoneCounter, false, true, string.Empty, false, -1, 1f, null, null, 0f, 0f, 0f, 0f);
        GuiHelper.DrawItemSlot(left, 10f, ItemType.Wood, this.WoodCounter, false, true, string.Empty, false, -1, 1f, null, null, 0f, 0f, 0f, 0f);
    }

    protected override void OnCloseChapter()
    {
    }

    protected override void OnSkipChapter()
    {
    }

    public override void OnUpgradeBuilt(string upgrade)
    {
    }

    public override void OnDig(Vector3 position)
    {
        // Unity's Vector3 equality compares with a small tolerance, so the dig must land
        // essentially on (52, 0, 19).
        if (position == new Vector3(52f, 0f, 19f))
        {
            if (Control.GetPlayer().GetObjectInHandType() == ItemType.GoldenShovel)
            {
                // The golden shovel drops the hammer only if the player lacks one and none has
                // dropped in this visit, while the plain shovel shows a hint for 7 seconds
                // instead.
                if (!Control.GetPlayer().HasTool(ItemType.GoldenHammer) && !this.HasCreatedHammer)
                {
                    this.HasCreatedHammer = true;
                    LootDropper.Drop(ItemType.GoldenHammer, position);
                }
            }
            else if (Control.GetPlayer().GetObjectInHandType() == ItemType.Shovel)
            {
                Control.GetSpeechPopup().ShowText(Language.Get("TEXT_WOODS_NO_GOLDEN_SHOVEL"), Control.GetPlayer().gameObject, 7f);
            }
        }
    }

    private void Update()
    {
        // In developer mode, pressing K re-rolls the player's appearance.
        if (GameState.DeveloperMode && Input.GetKeyDown(KeyCode.K))
        {
            Control.GetCharacterManager().RandomizeAppearance(Control.GetPlayer(), CharacterManager.CharacterType.Player, false);
        }
    }

    public override DialogObject RequestDialog(BaseCharacter npc)
    {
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

    public override void OnSceneTriggerEnter(string trigger, Collider other)
    {
    }

    public override void OnSceneTriggerExit(string trigger, Collider other)
    {
    }

    public override bool OnFightFinished(BaseCharacter fighter1, BaseCharacter fighter2)
    {
        // Only fights where the player is fighter1 cost resources; the method returns true in
        // every case.
        if (fighter1 == Control.GetPlayer())
        {
            // Each counter loses half its value, rounded down: 7 wood loses 3 and keeps 4, and 1
            // stone loses 0.
            int lostWood = Mathf.FloorToInt((float)this.WoodCounter / 2f);
            int lostStone = Mathf.FloorToInt((float)this.StoneCounter / 2f);
            int lostWeed = Mathf.FloorToInt((float)this.WeedCounter / 2f);
            this.WoodCounter -= lostWood;
            this.StoneCounter -= lostStone;
            this.WeedCounter -= lostWeed;
            DebugUtil.Log(DebugType.Story);
            // The dropper is placed at the player, and each lost wood comes back as a FertileWood
            // item and each lost stone as a Stone item; the lost weed is not dropped.
            GameObject lootDropperObject = (GameObject)UnityEngine.Object.Instantiate(this.WoodsLootDropperPrefab);
            lootDropperObject.transform.position = Control.GetPlayer().transform.position;
            WoodsLootDropper lootDropper = lootDropperObject.GetComponent<WoodsLootDropper>();
            for (int i = 0; i < lostWood; i++)
            {
                lootDropper.Drop(Control.GetItemManager().CreateItem(ItemType.FertileWood));
            }
            for (int j = 0; j < lostStone; j++)
            {
                lootDropper.Drop(Control.GetItemManager().CreateItem(ItemType.Stone));
            }
        }
        return true;
    }

    public override int GetSerializationVersion()
    {
        return 1;
    }

    /// <summary>
    /// Nothing is written, so the counters and the hammer flag start fresh whenever the chapter is
    /// loaded from a save.
    /// </summary>
    public override void OnSerialize(SerializerBaseWriter writer)
    {
    }

    protected override void OnDeserialize(SerializerBaseReader reader, int version)
    {
    }

    public override void OnDeserializationComplete()
    {
    }
}
