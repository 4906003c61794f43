using System;
using UnityEngine;

public class WoodsChapter : BaseChapter
{
    public GameObject WoodsLootDropperPrefab;

    private int WoodCounter;

    private int StoneCounter;

    private int WeedCounter;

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
        GameObject gameObject = GameObject.Find("Zombie Spawner");
        foreach (object obj in gameObject.transform)
        {
            Transform transform = (Transform)obj;
            GameObject gameObject2 = Control.GetStoryteller().CreateNewZombie();
            gameObject2.transform.position = transform.position;
            UnityEngine.Object.Destroy(gameObject2.GetComponent<Zombie>());
            gameObject2.AddComponent<ZombieWoods>();
        }
    }

    private void SetPlayerToUsedEntrance()
    {
        if (Settings.HasKey("WoodsEntrance"))
        {
            int entranceNr = Settings.GetInt("WoodsEntrance", 0);
            SceneEntrance[] array = (SceneEntrance[])UnityEngine.Object.FindObjectsOfType(typeof(SceneEntrance));
            foreach (SceneEntrance sceneEntrance in array)
            {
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
        if (Settings.GetInt(key, 0) == 1)
        {
            Control.GetPlayer().AddTool(type);
        }
    }

    public void AddItem(ItemType type, int amount)
    {
        ItemType itemType = type;
        if (itemType != ItemType.Wood)
        {
            if (itemType != ItemType.FertileWood)
            {
                if (itemType != ItemType.Stone)
                {
                    if (itemType == ItemType.Weed)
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
        float num = (float)(Screen.width - 150) / 2f + 25f;
        GuiHelper.DrawItemSlot(num + 50f, 10f, ItemType.Stone, this.StoneCounter, false, true, string.Empty, false, -1, 1f, null, null, 0f, 0f, 0f, 0f);
        GuiHelper.DrawItemSlot(num, 10f, ItemType.Wood, this.WoodCounter, false, true, string.Empty, false, -1, 1f, null, null, 0f, 0f, 0f, 0f);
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
        Vector3 vector = new Vector3(52f, 0f, 19f);
        if (position == vector)
        {
            if (Control.GetPlayer().GetObjectInHandType() == ItemType.GoldenShovel)
            {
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
        if (fighter1 == Control.GetPlayer())
        {
            int num = Mathf.FloorToInt((float)this.WoodCounter / 2f);
            int num2 = Mathf.FloorToInt((float)this.StoneCounter / 2f);
            int num3 = Mathf.FloorToInt((float)this.WeedCounter / 2f);
            this.WoodCounter -= num;
            this.StoneCounter -= num2;
            this.WeedCounter -= num3;
            DebugUtil.Log(DebugType.Story);
            GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(this.WoodsLootDropperPrefab);
            gameObject.transform.position = Control.GetPlayer().transform.position;
            WoodsLootDropper component = gameObject.GetComponent<WoodsLootDropper>();
            for (int i = 0; i < num; i++)
            {
                component.Drop(Control.GetItemManager().CreateItem(ItemType.FertileWood));
            }
            for (int j = 0; j < num2; j++)
            {
                component.Drop(Control.GetItemManager().CreateItem(ItemType.Stone));
            }
        }
        return true;
    }

    public override int GetSerializationVersion()
    {
        return 1;
    }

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
