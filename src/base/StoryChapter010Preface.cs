/*
 * Runs the preface story chapter. On a fresh open it builds a small fenced farm with pre-planted
 * soil, a grass patch, a crate, a feeding trough, a neighbour, a cow and a customer, zeroes the
 * plant loss and growth modifiers, and plays an opening camera cutscene. Progress is read from
 * which dialogs have started or finished and which quests are complete. RequestDialog picks each
 * NPC's next dialog from that state, while the dialog, quest and event handlers hand out items,
 * swap quests, show tutorial hints and start the cow and finishing cutscenes. Update runs only
 * while this chapter is current and derives wind, exclamation marks, the cow overlay and the timed
 * growth stop from the same state each frame. OnCloseChapter tears the farm down and restores the
 * global modifiers.
 */
using System;
using System.Collections;
using UnityEngine;

public class StoryChapter010Preface : BaseStoryChapter
{
    /// <summary>
    /// Set by CreateNeighbour on a fresh open or relinked by DeserializeNpc after loading;
    /// DestroyNpcs and UpdateExclamation check it for null before use.
    /// </summary>
    private BaseCharacter Neighbour;

    private BaseCharacter Customer;

    private Cow Cow;

    /// <summary>
    /// Save ids read in OnDeserialize and held only until OnDeserializationComplete turns them back
    /// into the Neighbour, Cow and Customer references.
    /// </summary>
    private int NeighbourDeserializationId;

    private int CowDeserializationId;

    private int CustomerDeserializationId;

    /// <summary>
    /// Dialogs are matched by reference in RequestDialog and the OnDialogStarted and
    /// OnDialogFinished handlers, so each of these fields has to hold a distinct object for the
    /// branches to tell them apart.
    /// </summary>
    public DialogObject MentorWelcomeNeighbour;

    public DialogObject MentorWaterPlants;

    public DialogObject MentorWaterPlants2;

    public DialogObject MentorSleepHarvest;

    public DialogObject MentorSleepScythe;

    public DialogObject MentorSleepAlmostCow;

    public DialogObject NeighbourIntro;

    public DialogObject NeighbourCarryFruit;

    public DialogObject NeighbourNeedGras;

    public DialogObject NeighbourHasGras;

    public DialogObject CustomerIntro;

    public DialogObject CustomerHasMilk;

    /// <summary>
    /// Quest objects are built once in OnRegister and compared by reference in OnQuestCompleted,
    /// RequestDialog and the dialog handlers.
    /// </summary>
    private PlantsIrrigatedQuest IrrigatePlantsQuest;

    private HaveItemsQuest HaveTwoCornQuest;

    private HaveItemsQuest HaveTwoPotatoQuest;

    private HaveItemsQuest HaveTwoTomatoQuest;

    private HaveItemsQuest HaveTwoLettuceQuest;

    private HaveItemsQuest HaveTwoWheatQuest;

    private HaveTwoOfEveryFruitQuest HaveTwoOfEveryFruitQuest;

    private HaveItemsQuest HaveSixGrasQuest;

    private HaveToolsQuest HaveScytheQuest;

    /// <summary>
    /// Starting at -7 lets the mentor's first exclamation show at once, because -7 + 7 = 0 is below
    /// any positive game time; the neighbour's timer starts at 0, so its first exclamation needs
    /// game time above 7.
    /// </summary>
    private float LastMentorExclamationTime = -7f;

    private float LastNeighbourExclamationTime;

    /// <summary>
    /// Countdown in seconds until plant growth is stopped again; -1 means no countdown is running.
    /// OnQuestCompleted sets it to 3 and UpdateDisablePlantGrowTime counts it down.
    /// </summary>
    private float DisablePlantGrowTime = -1f;

    /// <summary>
    /// Coroutine handles are kept so the skip functions can destroy a running cutscene.
    /// CameraMovementRoutine sets CameraMovement back to null when it ends, so a non-null value
    /// means the zoom is still in progress.
    /// </summary>
    private CoroutineBase OpeningCutscene;

    private CoroutineBase CameraMovement;

    private CoroutineBase GetCow;

    private CoroutineBase FinishChapter;

    /// <summary>
    /// Each flag is set once in OnEvent and gates the next hint in the chain; all six are written
    /// to and read from the save.
    /// </summary>
    private bool ShowedWaterPlantTutorial;

    private bool ShowedHarvestPlantTutorial;

    private bool ShowedStoreItemsTutorial;

    private bool ShowedTakeCrateTutorial;

    private bool ShowedTakeScytheTutorial;

    private bool ShowedCutGrasTutorial;

    private Wind wind;

    /// <summary>
    /// Public defaults stay in effect until UpdateWindStrength reaches its first stage; after that
    /// it overwrites them every frame.
    /// </summary>
    public float WindStrength = 1f;

    public float WindOsc = 25f;

    /// <summary>
    /// Looks up the scene object named "Wind" on first use and caches its Wind component for later
    /// calls.
    /// </summary>
    private Wind Wind
    {
        get
        {
            if (this.wind == null)
            {
                this.wind = GameObject.Find("Wind").GetComponent<Wind>();
            }
            return this.wind;
        }
    }

    public override int GetChapterNumber()
    {
        return 10;
    }

    public override string GetName()
    {
        return "CHAPTER_010_PREFACE";
    }

    /// <summary>
    /// The five per-item harvest quests are never added here; OnDeserializationComplete only uses
    /// them to swap a loaded per-item state for the combined fruit quest. The grass quest needs 6
    /// items and each fruit quest 2.
    /// </summary>
    protected override void OnRegister()
    {
        this.IrrigatePlantsQuest = new PlantsIrrigatedQuest("QUEST_IRRIGATE_ALL_PLANTS", GameState.WitheredThreshold);
        this.HaveTwoCornQuest = new HaveItemsQuest("QUEST_PREFACE_HARVEST_CORN", ItemType.Corn, 2);
        this.HaveTwoPotatoQuest = new HaveItemsQuest("QUEST_PREFACE_HARVEST_POTATO", ItemType.Potato, 2);
        this.HaveTwoTomatoQuest = new HaveItemsQuest("QUEST_PREFACE_HARVEST_TOMATO", ItemType.Tomato, 2);
        this.HaveTwoLettuceQuest = new HaveItemsQuest("QUEST_PREFACE_HARVEST_LETTUCE", ItemType.Lettuce, 2);
        this.HaveTwoWheatQuest = new HaveItemsQuest("QUEST_PREFACE_HARVEST_WHEAT", ItemType.Wheat, 2);
        this.HaveTwoOfEveryFruitQuest = new HaveTwoOfEveryFruitQuest();
        this.HaveSixGrasQuest = new HaveItemsQuest("QUEST_PREFACE_HARVEST_GRAS", ItemType.Gras, 6);
        this.HaveScytheQuest = new HaveToolsQuest("QUEST_PREFACE_HAVE_SCYTHE", ItemType.Scythe);
        RegisterDialogsAndQuests<StoryChapter010Preface>();
    }

    /// <summary>
    /// The camera lock, the blocked path cells and the feeding trough are set on every open,
    /// including while loading a save; everything inside the IsDeserializing check is only done on
    /// a fresh start, since a loaded game brings NPCs, soil and state back from the save.
    /// </summary>
    protected override void OnOpenChapter(BaseChapter oldChapter)
    {
        Control.GetCameraControls().enabled = false;
        // Cell (37,48) is the neighbour's spot in front of the gap left at (36,48) in the fence;
        // it stays blocked for pathfinding except between the start of the NeighbourHasGras dialog
        // and the end of GetCowRoutine.
        AStar.Instance.AddToBlockingList(37, 48);
        GameObject.Find("Feeding Trough Preface").transform.Find("Feeding Trough").renderer.enabled = true;
        GameObject.Find("Feeding Trough Preface").transform.Find("Storage").GetComponent<ItemStorage>().enabled = true;
        // These two cells sit under the feeding trough and are freed again in
        // DestroyFeedingThrough.
        AStar.Instance.AddToBlockingList(30, 43);
        AStar.Instance.AddToBlockingList(29, 43);
        if (!GameState.IsDeserializing)
        {
            TransferOldChapter(oldChapter as BaseStoryChapter);
            Control.GetDaycycle().SetPauseProgress(0.25f);
            SetObstacleVisibility("ObstacleWood", false);
            SetObstacleVisibility("ObstacleStone", false);
            // Runs as a Unity coroutine because the obstacles it removes may not be registered
            // with the serialize manager yet when the chapter opens.
            StartCoroutine(DestroyWeedObstaclesOnFarm());
            CreateFence();
            CreateFarmItems();
            CreateNeighbour();
            CreateCow();
            CreateCustomer();
            // With loss and growth modifiers at zero the pre-planted crops keep their starting
            // humidity, fertility and growth until OnQuestCompleted briefly raises growth;
            // OnCloseChapter restores the normal values.
            GameState.HumdidityLossModifier = 0f;
            GameState.FertilityLossModifier = 0f;
            GameState.GrowSpeedModifier = 0f;
            GameState.DrawPlantsFertility = false;
            GameState.DrawPlantsHumidity = false;
            OpeningCutscene = CM.Start(OpeningCutsceneRoutine());
        }
    }

    /// <summary>
    /// Undoes what OnOpenChapter and the story built: fence, soil and plants, sprinklers, NPCs,
    /// trough, removed obstacles, blocked cell, global modifiers, camera lock, wind and the
    /// chapter's items in inventory and scene.
    /// </summary>
    protected override void OnCloseChapter()
    {
        DestroyFence();
        DestroySoil();
        DestroySprinkler();
        DestroyNpcs();
        DestroyFeedingThrough();
        RestoreWeedObstaclesOnFarm();
        AStar.Instance.RemoveFromBlockingList(37, 48);
        GameState.HumdidityLossModifier = 0.001f;
        GameState.FertilityLossModifier = 0.00015f;
        GameState.GrowSpeedModifier = 1f;
        GameState.DrawPlantsFertility = true;
        GameState.DrawPlantsHumidity = true;
        Control.GetCameraControls().enabled = true;
        SetObstacleVisibility("ObstacleWood", true);
        SetObstacleVisibility("ObstacleStone", true);
        Wind.SetWindStrength(1f);
        Wind.SetOscillationFrequency(25f);
        // 999 is used as a drain amount so the player's whole stack of each harvested item is
        // taken, whatever quantity was collected.
        Control.GetPlayer().GetInventory().TakeItem(ItemType.Corn, 999);
        Control.GetPlayer().GetInventory().TakeItem(ItemType.Lettuce, 999);
        Control.GetPlayer().GetInventory().TakeItem(ItemType.Potato, 999);
        Control.GetPlayer().GetInventory().TakeItem(ItemType.Tomato, 999);
        Control.GetPlayer().GetInventory().TakeItem(ItemType.Wheat, 999);
        Control.GetPlayer().GetInventory().TakeItem(ItemType.Gras, 999);
        // Storage visuals are refreshed after the removals so displayed stacks match the emptied
        // inventory.
        BaseStorage.UpdateAllStorageVisuals();
        Control.GetPlayer().GetInventory().TakeItem(ItemType.WateringCan);
        Control.GetPlayer().GetInventory().TakeItem(ItemType.Crate);
        // Only the first scene object tagged WateringCan or Crate is found and destroyed, covering
        // a tool that was dropped instead of held.
        GameObject wateringCan = GameObject.FindGameObjectWithTag("WateringCan");
        if (wateringCan != null)
        {
            UnityEngine.Object.Destroy(wateringCan);
        }
        GameObject crate = GameObject.FindGameObjectWithTag("Crate");
        if (crate != null)
        {
            UnityEngine.Object.Destroy(crate);
        }
    }

    /// <summary>
    /// Destroys the opening cutscene and, if the zoom is still running, snaps the camera to the
    /// same end pose CameraMovementRoutine would reach before loading the intro setup chapter.
    /// </summary>
    protected override void OnSkipChapter()
    {
        if (OpeningCutscene != null)
        {
            OpeningCutscene.Destroy();
        }
        if (CameraMovement != null)
        {
            Vector3 position = new Vector3(15.88509f, 18.86003f, 33.35522f);
            float fieldOfView = 31f;
            Control.GetMainCamera().fov = fieldOfView;
            Control.GetMainCamera().transform.position = position;
            CameraMovement.Destroy();
        }
        Control.GetSpeechPopup().ShowTextbox("Skip to Intro", 3f, (float)Screen.height * 0.8f, Color.white, Color.black);
        Control.GetStoryteller().LoadChapter("CHAPTER_015_INTRO_SETUP");
    }

    /// <summary>
    /// Refuses only the feature whose enum value is zero and allows every other one.
    /// </summary>
    public override bool IsFeatureAllowed(BaseChapter.AllowableFeatures feature)
    {
        if (feature != 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Restores the same nine registered obstacles that DestroyWeedObstaclesOnFarm removes; the two
    /// id lists have to stay in step.
    /// </summary>
    private void RestoreWeedObstaclesOnFarm()
    {
        StandardControl.GetSerializeManager().GetRegisteredObject(-73).GetComponent<EnvironmentObstacle>().Restore(1);
        StandardControl.GetSerializeManager().GetRegisteredObject(-56).GetComponent<EnvironmentObstacle>().Restore(1);
        StandardControl.GetSerializeManager().GetRegisteredObject(-80).GetComponent<EnvironmentObstacle>().Restore(1);
        StandardControl.GetSerializeManager().GetRegisteredObject(-77).GetComponent<EnvironmentObstacle>().Restore(1);
        StandardControl.GetSerializeManager().GetRegisteredObject(-52).GetComponent<EnvironmentObstacle>().Restore(1);
        StandardControl.GetSerializeManager().GetRegisteredObject(-54).GetComponent<EnvironmentObstacle>().Restore(1);
        StandardControl.GetSerializeManager().GetRegisteredObject(-81).GetComponent<EnvironmentObstacle>().Restore(1);
        StandardControl.GetSerializeManager().GetRegisteredObject(-53).GetComponent<EnvironmentObstacle>().Restore(1);
        StandardControl.GetSerializeManager().GetRegisteredObject(-98).GetComponent<EnvironmentObstacle>().Restore(1);
    }

    private void DestroyNpcs()
    {
        if (Customer != null)
        {
            UnityEngine.Object.Destroy(Customer.gameObject);
        }
        if (Neighbour != null)
        {
            UnityEngine.Object.Destroy(Neighbour.gameObject);
        }
        if (Cow != null)
        {
            UnityEngine.Object.Destroy(Cow.gameObject);
        }
    }

    /// <summary>
    /// Hides the trough, disables its storage and frees the two path cells that OnOpenChapter
    /// blocked.
    /// </summary>
    private void DestroyFeedingThrough()
    {
        GameObject.Find("Feeding Trough Preface").transform.Find("Feeding Trough").renderer.enabled = false;
        GameObject.Find("Feeding Trough Preface").transform.Find("Storage").GetComponent<ItemStorage>().enabled = false;
        AStar.Instance.RemoveFromBlockingList(30, 43);
        AStar.Instance.RemoveFromBlockingList(29, 43);
    }

    private void DestroySprinkler()
    {
        foreach (GameObject sprinkler in GameObject.FindGameObjectsWithTag("Sprinkler"))
        {
            UnityEngine.Object.Destroy(sprinkler);
        }
    }

    /// <summary>
    /// Calls the Fence component's own Destroy rather than Object.Destroy on each tagged fence
    /// piece.
    /// </summary>
    private void DestroyFence()
    {
        foreach (GameObject fence in GameObject.FindGameObjectsWithTag("Fence"))
        {
            fence.GetComponent<Fence>().Destroy();
        }
    }

    /// <summary>
    /// A soil's plant is destroyed before the soil itself is removed, so no plant object is left
    /// behind on an empty tile.
    /// </summary>
    private void DestroySoil()
    {
        foreach (GameObject soilObject in GameObject.FindGameObjectsWithTag("Soil"))
        {
            Soil soil = soilObject.GetComponent<Soil>();
            if (soil.GetPlant() != null)
            {
                UnityEngine.Object.Destroy(soil.GetPlant().gameObject);
            }
            soil.Remove();
        }
    }

    /// <summary>
    /// The component keeps existing after another chapter takes over, so this early return stops
    /// the per-frame logic from running outside this chapter.
    /// </summary>
    private void Update()
    {
        if (Control.GetStoryteller().CurrentChapter != this)
        {
            return;
        }
        base.Update();
        UpdateExclamation();
        UpdateDisablePlantGrowTime();
        UpdateWindStrength();
        UpdateCowState();
        // Developer shortcut that runs the teardown directly without loading another chapter.
        if (GameState.DeveloperMode && Input.GetKeyDown(KeyCode.H))
        {
            OnCloseChapter();
        }
    }

    /// <summary>
    /// Once NeighbourHasGras has finished the overlay is forced on every frame, which also
    /// re-enables it right after OnDeserializationComplete switches it off.
    /// </summary>
    private void UpdateCowState()
    {
        if (Cow != null && IsDialogFinished(NeighbourHasGras))
        {
            Cow.ShowOverlay = true;
        }
    }

    /// <summary>
    /// Checks the latest story stage first, so the strongest matching wind wins: milk handed over
    /// gives 3/50, customer talk started 2/40, six grass 1.4/30, all fruit harvested 1.2/27. With
    /// no stage reached the public defaults are applied.
    /// </summary>
    private void UpdateWindStrength()
    {
        if (IsDialogFinished(CustomerHasMilk))
        {
            WindStrength = 3f;
            WindOsc = 50f;
        }
        else if (IsDialogStarted(CustomerIntro))
        {
            WindStrength = 2f;
            WindOsc = 40f;
        }
        else if (IsQuestCompleted(HaveSixGrasQuest))
        {
            WindStrength = 1.4f;
            WindOsc = 30f;
        }
        else if (HasHarvestedAllPlants())
        {
            WindStrength = 1.2f;
            WindOsc = 27f;
        }
        Wind.SetWindStrength(WindStrength);
        Wind.SetOscillationFrequency(WindOsc);
    }

    /// <summary>
    /// Each NPC shows an exclamation at most once per 7 seconds of game time while its condition
    /// holds; the timestamp is only updated when a popup is actually shown.
    /// </summary>
    private void UpdateExclamation()
    {
        if (LastMentorExclamationTime + 7f < GameState.Time && ShouldMentorCallOutExclamation() && Mentor != null)
        {
            Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.Exclamation, Mentor.gameObject);
            LastMentorExclamationTime = GameState.Time;
        }
        if (LastNeighbourExclamationTime + 7f < GameState.Time && ShouldNeighbourCallOutExclamation() && Neighbour != null)
        {
            Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.Exclamation, Neighbour.gameObject);
            LastNeighbourExclamationTime = GameState.Time;
        }
    }

    /// <summary>
    /// After the irrigation quest completes, growth runs at 20 for 3 seconds: 3 minus each frame's
    /// deltaTime reaches below zero after about 3 seconds, then growth is set to 0 and the sentinel
    /// -1 stops further counting.
    /// </summary>
    private void UpdateDisablePlantGrowTime()
    {
        if (DisablePlantGrowTime != -1f)
        {
            DisablePlantGrowTime -= GameState.deltaTime;
            if (DisablePlantGrowTime < 0f)
            {
                Debug.Log("disabling");
                GameState.GrowSpeedModifier = 0f;
                DisablePlantGrowTime = -1f;
            }
        }
    }

    /// <summary>
    /// Blocks player control, yields the camera zoom started through CM, then shows three mentor
    /// lines with key-press waits of 5.5, 6.5 and 6.5 seconds before pointing at the neighbour.
    /// </summary>
    private IEnumerable OpeningCutsceneRoutine()
    {
        GameState.Mode = GameMode.DoingSomething;
        yield return CameraMovement = CM.Start(CameraMovementRoutine());
        Control.GetSpeechPopup().ShowText(Language.Get("TEXT_PREFACE_MENTOR_INTRO_1"), Mentor.gameObject);
        yield return CM.Start(BaseStoryChapter.WaitForKeypress(5.5f, Mentor.gameObject));
        Control.GetSpeechPopup().ShowText(Language.Get("TEXT_PREFACE_MENTOR_INTRO_2"), Mentor.gameObject);
        yield return CM.Start(BaseStoryChapter.WaitForKeypress(6.5f, Mentor.gameObject));
        Control.GetSpeechPopup().ShowText(Language.Get("TEXT_PREFACE_MENTOR_INTRO_3"), Mentor.gameObject);
        yield return CM.Start(BaseStoryChapter.WaitForKeypress(6.5f, Mentor.gameObject));
        // In Minimal tutorial mode the routine leaves the mode at DoingSomething, so the
        // exclamation checks, which require Normal, stay quiet.
        if (GameState.TutorialMode != TutorialMode.Minimal)
        {
            GameState.Mode = GameMode.Normal;
        }
        Tutorial.ClickOnObjectEvent(Neighbour.gameObject, Language.Get("TUTORIAL_CLICK_PERSON"), 2f);
    }

    /// <summary>
    /// Starts at a narrow 10 degree view behind the end point, waits one second, then eases for 4
    /// seconds to the 31 degree end pose.
    /// </summary>
    private IEnumerator CameraMovementRoutine()
    {
        Vector3 cameraEnd = new Vector3(15.88509f, 18.86003f, 33.35522f);
        Vector3 cameraStart = new Vector3(17.08f, 18.86003f, 42.32001f);
        float endFov = 31f;
        float startFov = 10f;
        // The end pose is written and then immediately overwritten by the start pose, so only the
        // start pose is in effect when the wait begins.
        Control.GetMainCamera().fov = endFov;
        Control.GetMainCamera().transform.position = cameraEnd;
        Control.GetMainCamera().fov = startFov;
        Control.GetMainCamera().transform.position = cameraStart;
        yield return new CM.WaitForSeconds(1f);
        float zoomDuration = 4f;
        float timePassed = 0f;
        while (timePassed < zoomDuration)
        {
            timePassed += GameState.deltaTime;
            float progress = timePassed / zoomDuration;
            // Cosine easing: progress 0.25 maps to 0.5 - cos(0.25π)·0.5 ≈ 0.146 and progress 0.5
            // maps to 0.5, giving a field of view of 10 + 21·0.5 = 20.5 at the halfway point.
            progress = 0.5f - Mathf.Cos(progress * Mathf.PI) * 0.5f;
            Control.GetMainCamera().fov = Mathf.Lerp(startFov, endFov, progress);
            Control.GetMainCamera().transform.position = Vector3.Lerp(cameraStart, cameraEnd, progress);
            yield return null;
        }
        // The last frame can push progress past 1, so the end pose is set exactly once the loop
        // exits.
        Control.GetMainCamera().fov = endFov;
        Control.GetMainCamera().transform.position = cameraEnd;
        CameraMovement = null;
    }

    /// <summary>
    /// Spawns a female NPC at (37,48), on the blocked cell next to the fence gap, with random
    /// looks, facing the -x direction toward the farm.
    /// </summary>
    private void CreateNeighbour()
    {
        GameObject newCharacter = Control.GetCharacterManager().CreateCharacter(CharacterManager.CharacterType.Npc, BaseCharacter.GenderType.Female);
        Neighbour = newCharacter.GetComponent<BaseNpc>();
        Neighbour.transform.position = new Vector3(37f, 0f, 48f);
        Control.GetCharacterManager().RandomizeAppearance(Neighbour, CharacterManager.CharacterType.Npc);
        Neighbour.LookAt(Neighbour.transform.position + Vector3.left);
    }

    private void CreateCustomer()
    {
        GameObject newCharacter = Control.GetCharacterManager().CreateCharacter(CharacterManager.CharacterType.Npc, BaseCharacter.GenderType.Male);
        Customer = newCharacter.GetComponent<BaseNpc>();
        Customer.transform.position = new Vector3(39f, 0f, 34f);
        Control.GetCharacterManager().RandomizeAppearance(Customer, CharacterManager.CharacterType.Npc);
    }

    /// <summary>
    /// The cow stands still beside the neighbour at (39,47) with its overlay hidden until
    /// UpdateCowState turns it on.
    /// </summary>
    private void CreateCow()
    {
        GameObject newCow = Control.GetCharacterManager().CreateCow(new Vector3(39f, 0f, 47f));
        Cow = newCow.GetComponent<Cow>();
        Cow.MoveAround = false;
        Cow.ShowOverlay = false;
        Cow.LookAt(Cow.transform.position + Vector3.left);
    }

    /// <summary>
    /// Polls each frame until the first obstacle id is registered, then destroys all nine listed
    /// obstacles, assuming the rest are registered by then.
    /// </summary>
    private IEnumerator DestroyWeedObstaclesOnFarm()
    {
        while (StandardControl.GetSerializeManager().GetRegisteredObject(-73) == null)
        {
            yield return null;
        }
        StandardControl.GetSerializeManager().GetRegisteredObject(-73).GetComponent<EnvironmentObstacle>().Destroy();
        StandardControl.GetSerializeManager().GetRegisteredObject(-56).GetComponent<EnvironmentObstacle>().Destroy();
        StandardControl.GetSerializeManager().GetRegisteredObject(-80).GetComponent<EnvironmentObstacle>().Destroy();
        StandardControl.GetSerializeManager().GetRegisteredObject(-77).GetComponent<EnvironmentObstacle>().Destroy();
        StandardControl.GetSerializeManager().GetRegisteredObject(-52).GetComponent<EnvironmentObstacle>().Destroy();
        StandardControl.GetSerializeManager().GetRegisteredObject(-54).GetComponent<EnvironmentObstacle>().Destroy();
        StandardControl.GetSerializeManager().GetRegisteredObject(-81).GetComponent<EnvironmentObstacle>().Destroy();
        StandardControl.GetSerializeManager().GetRegisteredObject(-53).GetComponent<EnvironmentObstacle>().Destroy();
        StandardControl.GetSerializeManager().GetRegisteredObject(-98).GetComponent<EnvironmentObstacle>().Destroy();
    }

    /// <summary>
    /// Builds the grass patch centred at (33,45), three fruit patches of two crops each, with a
    /// sprinkler only in the wheat patch, and a crate at (30,48).
    /// </summary>
    private void CreateFarmItems()
    {
        CreateGrasPatch(33, 45);
        CreateFruitPatch(34, 50, PlantType.Corn, PlantType.Potato, createSprinkler: false);
        CreateFruitPatch(26, 50, PlantType.Tomato, PlantType.Salad, createSprinkler: false);
        CreateFruitPatch(26, 46, PlantType.Wheat, PlantType.Wheat, createSprinkler: true);
        Control.GetItemManager().CreateItem(ItemType.Crate, 30f, 48f);
    }

    /// <summary>
    /// Plants eight tiles around the centre (x,y) and leaves the centre for the optional sprinkler:
    /// plant1 on the left column and above the centre, plant2 on the right column and below. For
    /// (34,50) corn goes to (33,49..51) and (34,51), potato to (35,49..51) and (34,49).
    /// </summary>
    private void CreateFruitPatch(int x, int y, PlantType plant1, PlantType plant2, bool createSprinkler)
    {
        if (createSprinkler)
        {
            Control.GetItemManager().CreateItem(ItemType.Sprinkler, new Vector3(x, 0f, y));
        }
        Control.GetTerrain().CreateSoil(new Vector3(x - 1, 0f, y), plant1, 1f, 0.9f);
        Control.GetTerrain().CreateSoil(new Vector3(x - 1, 0f, y + 1), plant1, 1f, 0.9f);
        Control.GetTerrain().CreateSoil(new Vector3(x - 1, 0f, y - 1), plant1, 1f, 0.9f);
        Control.GetTerrain().CreateSoil(new Vector3(x, 0f, y + 1), plant1, 1f, 0.9f);
        Control.GetTerrain().CreateSoil(new Vector3(x + 1, 0f, y), plant2, 1f, 0.9f);
        Control.GetTerrain().CreateSoil(new Vector3(x + 1, 0f, y + 1), plant2, 1f, 0.9f);
        Control.GetTerrain().CreateSoil(new Vector3(x + 1, 0f, y - 1), plant2, 1f, 0.9f);
        Control.GetTerrain().CreateSoil(new Vector3(x, 0f, y - 1), plant2, 1f, 0.9f);
    }

    /// <summary>
    /// Places the listed item at the centre and 20 grass tiles around it: x±1 and x±2 on rows y-1
    /// to y+1, the centre column at y±1 and y±2, and x±1 at y±2. That is well above the 6 grass the
    /// quest asks for.
    /// </summary>
    private void CreateGrasPatch(int x, int y)
    {
        Control.GetItemManager().CreateItem(ItemType.Giraffe, new Vector3(x, 0f, y));
        Control.GetTerrain().CreateSoil(new Vector3(x - 1, 0f, y), PlantType.Gras, 1f, 1f);
        Control.GetTerrain().CreateSoil(new Vector3(x - 2, 0f, y), PlantType.Gras, 1f, 1f);
        Control.GetTerrain().CreateSoil(new Vector3(x - 1, 0f, y - 1), PlantType.Gras, 1f, 1f);
        Control.GetTerrain().CreateSoil(new Vector3(x - 2, 0f, y - 1), PlantType.Gras, 1f, 1f);
        Control.GetTerrain().CreateSoil(new Vector3(x - 1, 0f, y + 1), PlantType.Gras, 1f, 1f);
        Control.GetTerrain().CreateSoil(new Vector3(x - 2, 0f, y + 1), PlantType.Gras, 1f, 1f);
        Control.GetTerrain().CreateSoil(new Vector3(x + 1, 0f, y), PlantType.Gras, 1f, 1f);
        Control.GetTerrain().CreateSoil(new Vector3(x + 2, 0f, y), PlantType.Gras, 1f, 1f);
        Control.GetTerrain().CreateSoil(new Vector3(x + 1, 0f, y - 1), PlantType.Gras, 1f, 1f);
        Control.GetTerrain().CreateSoil(new Vector3(x + 2, 0f, y - 1), PlantType.Gras, 1f, 1f);
        Control.GetTerrain().CreateSoil(new Vector3(x + 1, 0f, y + 1), PlantType.Gras, 1f, 1f);
        Control.GetTerrain().CreateSoil(new Vector3(x + 2, 0f, y + 1), PlantType.Gras, 1f, 1f);
        Control.GetTerrain().CreateSoil(new Vector3(x, 0f, y + 1), PlantType.Gras, 1f, 1f);
        Control.GetTerrain().CreateSoil(new Vector3(x, 0f, y + 2), PlantType.Gras, 1f, 1f);
        Control.GetTerrain().CreateSoil(new Vector3(x - 1, 0f, y + 2), PlantType.Gras, 1f, 1f);
        Control.GetTerrain().CreateSoil(new Vector3(x + 1, 0f, y + 2), PlantType.Gras, 1f, 1f);
        Control.GetTerrain().CreateSoil(new Vector3(x, 0f, y - 1), PlantType.Gras, 1f, 1f);
        Control.GetTerrain().CreateSoil(new Vector3(x, 0f, y - 2), PlantType.Gras, 1f, 1f);
        Control.GetTerrain().CreateSoil(new Vector3(x - 1, 0f, y - 2), PlantType.Gras, 1f, 1f);
        Control.GetTerrain().CreateSoil(new Vector3(x + 1, 0f, y - 2), PlantType.Gras, 1f, 1f);
    }

    /// <summary>
    /// Builds 32 fence pieces: x=36 for y 42 to 53 with a gap at y=48, y=42 for x 30 to 35, x=23
    /// for y 45 to 57, and (24,57) and (25,57). The gap is the path the cow takes to the trough.
    /// </summary>
    private void CreateFence()
    {
        for (int i = 42; i < 54; i++)
        {
            if (i != 48)
            {
                CreateFence(36, i);
            }
        }
        for (int j = 30; j < 36; j++)
        {
            CreateFence(j, 42);
        }
        for (int k = 45; k < 58; k++)
        {
            CreateFence(23, k);
        }
        CreateFence(24, 57);
        CreateFence(25, 57);
    }

    private void CreateFence(int x, int y)
    {
        DebugUtil.Log(DebugType.ObjectLife);
        // Fence pieces are rotated -90 degrees around x and must get OnCreate called right after
        // instantiation.
        GameObject fence = (GameObject)UnityEngine.Object.Instantiate(Control.GetPrefabManager().Fence, new Vector3(x, 0f, y), Quaternion.Euler(-90f, 0f, 0f));
        fence.GetComponent<Fence>().OnCreate();
    }

    /// <summary>
    /// Sets soil humidity to 0.2 under every plant except wheat and grass, so the wheat in the
    /// sprinkler patch and the grass patch never need watering for the irrigation quest.
    /// </summary>
    private void WitherPlantsWithoutSprinkler()
    {
        foreach (GameObject plant in GameObject.FindGameObjectsWithTag("Plant"))
        {
            if (plant.GetComponent<NormalPlantData>().Type != PlantType.Wheat && plant.GetComponent<NormalPlantData>().Type != PlantType.Gras)
            {
                plant.GetComponent<NormalPlant>().GetSoil().SetHumidity(0.2f);
            }
        }
    }

    /// <summary>
    /// The mentor calls for attention only in Normal mode, after the neighbour intro has finished
    /// and before the water-plants talk has started.
    /// </summary>
    private bool ShouldMentorCallOutExclamation()
    {
        if (GameState.Mode != GameMode.Normal)
        {
            return false;
        }
        return IsDialogFinished(NeighbourIntro) && !IsDialogStarted(MentorWaterPlants);
    }

    /// <summary>
    /// The neighbour calls once all fruit is harvested until NeighbourNeedGras starts, and again
    /// once six grass are held until NeighbourHasGras starts.
    /// </summary>
    private bool ShouldNeighbourCallOutExclamation()
    {
        if (GameState.Mode != GameMode.Normal)
        {
            return false;
        }
        return (HasHarvestedAllPlants() && !IsDialogStarted(NeighbourNeedGras)) || (IsQuestCompleted(HaveSixGrasQuest) && !IsDialogStarted(NeighbourHasGras));
    }

    /// <summary>
    /// Branches are ordered from the latest story stage to the earliest, so the first true check
    /// wins. A player who has the scythe gets MentorSleepAlmostCow even though the earlier quests
    /// are also complete.
    /// </summary>
    public override DialogObject RequestDialog(BaseCharacter npc)
    {
        if (npc == Mentor)
        {
            if (IsQuestCompleted(HaveScytheQuest))
            {
                return MentorSleepAlmostCow;
            }
            if (HasHarvestedAllPlants())
            {
                return MentorSleepScythe;
            }
            if (IsQuestCompleted(IrrigatePlantsQuest))
            {
                return MentorSleepHarvest;
            }
            if (IsDialogFinished(MentorWaterPlants))
            {
                return MentorWaterPlants2;
            }
            if (IsDialogStarted(NeighbourIntro))
            {
                return MentorWaterPlants;
            }
            return MentorWelcomeNeighbour;
        }
        if (npc == Neighbour)
        {
            if (IsQuestCompleted(HaveSixGrasQuest))
            {
                return NeighbourHasGras;
            }
            if (HasHarvestedAllPlants())
            {
                return NeighbourNeedGras;
            }
            // Carrying any of the five harvested item types before all fruit is collected selects
            // the carry dialog; other held items fall through to the intro.
            if (Control.GetPlayer().ObjectInHand != null && IsFruit(Control.GetPlayer().ObjectInHand.ItemType))
            {
                return NeighbourCarryFruit;
            }
            return NeighbourIntro;
        }
        if (npc == Customer)
        {
            // Milk in hand or in inventory only gives CustomerHasMilk after CustomerIntro has
            // started; otherwise the intro is returned again.
            if ((Control.GetPlayer().ObjectInHand != null && Control.GetPlayer().ObjectInHand.ItemType == ItemType.Milk) || Control.GetPlayer().GetInventory().GetAmount(ItemType.Milk) > 0)
            {
                if (IsDialogStarted(CustomerIntro))
                {
                    return CustomerHasMilk;
                }
            }
            return CustomerIntro;
        }
        return null;
    }

    private bool HasHarvestedAllPlants()
    {
        return IsQuestCompleted(HaveTwoOfEveryFruitQuest);
    }

    private bool IsFruit(ItemType type)
    {
        return type == ItemType.Corn || type == ItemType.Potato || type == ItemType.Tomato || type == ItemType.Lettuce || type == ItemType.Wheat;
    }

    /// <summary>
    /// Each branch runs only the first time its dialog starts, so replaying a dialog never repeats
    /// item hand-outs or quest swaps.
    /// </summary>
    protected override void OnDialogStarted(DialogObject dialog, bool isStartedForFirstTime)
    {
        if (dialog == MentorWaterPlants2 && isStartedForFirstTime)
        {
            // The mentor's two tasks first create the watering can in hand and then hand it to the
            // player; the queued order matters.
            Mentor.AddTask(new CreateObjectInHandTask(ItemType.WateringCan, Mentor));
            Mentor.AddTask(new GiveObjectToCharacterTask(Control.GetPlayer(), ItemType.WateringCan, Mentor));
            WitherPlantsWithoutSprinkler();
            GameState.DrawPlantsHumidity = true;
            AddQuest(IrrigatePlantsQuest);
        }
        if (dialog == NeighbourNeedGras && isStartedForFirstTime)
        {
            // Takes exactly the two of each crop the combined quest required and gives the scythe,
            // then replaces the fruit quest with the scythe and grass quests.
            Control.GetPlayer().GetInventory().TakeItem(ItemType.Corn, 2);
            Control.GetPlayer().GetInventory().TakeItem(ItemType.Potato, 2);
            Control.GetPlayer().GetInventory().TakeItem(ItemType.Tomato, 2);
            Control.GetPlayer().GetInventory().TakeItem(ItemType.Lettuce, 2);
            Control.GetPlayer().GetInventory().TakeItem(ItemType.Wheat, 2);
            Control.GetPlayer().GetInventory().PutItem(ItemType.Scythe);
            BaseStorage.UpdateAllStorageVisuals();
            RemoveQuest(HaveTwoOfEveryFruitQuest);
            AddQuest(HaveScytheQuest);
            AddQuest(HaveSixGrasQuest);
        }
        if (dialog == NeighbourHasGras && isStartedForFirstTime)
        {
            RemoveQuest(HaveScytheQuest);
            RemoveQuest(HaveSixGrasQuest);
            // Lifts the block on the neighbour's cell so the cow can walk out through the fence
            // gap in GetCowRoutine.
            AStar.Instance.RemoveFromBlockingList(37, 48);
        }

        if (dialog == CustomerHasMilk && isStartedForFirstTime)
        {
            // Only milk held in the player's hand is destroyed; milk in the inventory is left as
            // it is.
            if (Control.GetPlayer().ObjectInHand != null && Control.GetPlayer().ObjectInHand.ItemType == ItemType.Milk)
            {
                Control.GetPlayer().DestroyObjectInHand();
            }
        }
    }

    /// <summary>
    /// Dialog chaining: finishing MentorWaterPlants starts MentorWaterPlants2 at once, whose first
    /// start hands over the watering can.
    /// </summary>
    protected override void OnDialogFinished(DialogObject dialog, bool isFinishedForFirstTime)
    {
        if (dialog == MentorWaterPlants)
        {
            Dialog.Start(MentorWaterPlants2, Mentor);
        }
        if (dialog == MentorWaterPlants2)
        {
            // Points at the scene object named "Wasserpumpe"; this pointer is shown again whenever
            // MentorWaterPlants2 finishes, not just the first time.
            Tutorial.ClickOnObjectEvent(GameObject.Find("Wasserpumpe"), Language.Get("TUTORIAL_CLICK_WATER_PUMP"));
        }
        if (dialog == NeighbourNeedGras && isFinishedForFirstTime)
        {
            Tutorial.ClickOnObjectEvent(GameObject.FindGameObjectWithTag("PlayerStorage"), Language.Get("TUTORIAL_GET_SCYTHE_FROM_CRATE"));
        }
        if (dialog == NeighbourHasGras && isFinishedForFirstTime)
        {
            GetCow = CM.Start(GetCowRoutine());
        }
        if (dialog == CustomerHasMilk && isFinishedForFirstTime)
        {
            FinishChapter = CM.Start(FinishChapterRoutine());
        }
    }

    /// <summary>
    /// Each tutorial hint fires once and only after the previous one: pump, then harvest, then
    /// store, then crate. The last three stop once NeighbourNeedGras has started.
    /// </summary>
    public override void OnEvent(string eventName, GameObject target)
    {
        if (eventName == "pumpWaterComplete" && !ShowedWaterPlantTutorial && !IsQuestCompleted(IrrigatePlantsQuest))
        {
            ShowedWaterPlantTutorial = true;
            Tutorial.ClickOnObjectEvent(Helper.FindNearestGameObjectWithTag(Control.GetPlayer().transform.position, "Plant"), Language.Get("TUTORIAL_CLICK_PLANT_TO_WATER"), true);
        }
        if (eventName == "plantFullyGrown" && !ShowedHarvestPlantTutorial && ShowedWaterPlantTutorial && !IsDialogStarted(NeighbourNeedGras))
        {
            // The player's queued tasks are aborted first so the harvest pointer is not run over
            // by an ongoing action.
            Control.GetPlayer().GetTaskQueue().AbortAllTasks();
            ShowedHarvestPlantTutorial = true;
            Tutorial.ClickOnObjectEvent(target, Language.Get("TUTORIAL_CLICK_PLANT_TO_HARVEST"), true);
        }
        if (eventName == "pickedUp" && !ShowedStoreItemsTutorial && ShowedHarvestPlantTutorial && !IsDialogStarted(NeighbourNeedGras))
        {
            ShowedStoreItemsTutorial = true;
            Tutorial.ClickOnObjectEvent(GameObject.FindGameObjectWithTag("PlayerStorage"), Language.Get("TUTORIAL_CLICK_BOX_TO_STORE"), true);
        }
        if (eventName == "itemStored" && !ShowedTakeCrateTutorial && ShowedStoreItemsTutorial && !IsDialogStarted(NeighbourNeedGras))
        {
            ShowedTakeCrateTutorial = true;
            GameObject crate = GameObject.FindGameObjectWithTag("Crate");
            if (crate != null)
            {
                Tutorial.ClickOnObjectEvent(crate, Language.Get("TUTORIAL_USE_CRATE_TO_COLLECT"), true);
            }
        }
    }

    /// <summary>
    /// Does its work only while this chapter is current, so a leftover skip handler after a chapter
    /// change does nothing; it cuts the ending short and loads the intro setup chapter.
    /// </summary>
    public bool SkipFinishChapterRoutine()
    {
        if (Control.GetStoryteller().CurrentChapter.GetName() == "CHAPTER_010_PREFACE")
        {
            Control.GetPlayer().DropObject();
            Mentor.GetTaskQueue().AbortAllTasks();
            Control.GetSpeechPopup().HideAllText(Mentor.gameObject);
            Control.GetPlayer().GetTaskQueue().AbortAllTasks();
            if (FinishChapter != null)
            {
                FinishChapter.Destroy();
            }
            // Setting maximum music volume to 0 mutes music before the next chapter is loaded, in
            // both the skip and the normal ending.
            Control.GetMusicManager().MaximumVolume = 0f;
            Control.GetStoryteller().LoadChapter("CHAPTER_015_INTRO_SETUP");
        }
        return false;
    }

    /// <summary>
    /// Ending timeline: customer leaves, mentor moves and turns, three lines follow with key-press
    /// waits, then a 3 second fade starts, mentor and player walk to (30,55), and about 3 seconds
    /// after the fade begins the intro setup chapter loads.
    /// </summary>
    private IEnumerable FinishChapterRoutine()
    {
        GameState.Mode = GameMode.DoingSomething;
        GameState.SkipCutsceneFunction = SkipFinishChapterRoutine;
        Customer.AddTask(new GotoTask(new Vector3(56f, 0f, 36f), Customer));
        Mentor.AddTask(new GotoTask(new Vector3(32f, 0f, 48f), Mentor));
        Mentor.AddTask(new RotateTowardsTask(Quaternion.Euler(0f, 90f, 0f), 220f, Mentor));
        yield return new CM.WaitForSeconds(2f);
        Control.GetSpeechPopup().ShowText(Language.Get("TEXT_PREFACE_MENTOR_FINISH_1"), Mentor.gameObject);
        yield return CM.Start(BaseStoryChapter.WaitForKeypress(5.5f, Mentor.gameObject));
        Control.GetSpeechPopup().ShowText(Language.Get("TEXT_PREFACE_MENTOR_FINISH_2"), Mentor.gameObject);
        yield return CM.Start(BaseStoryChapter.WaitForKeypress(5.5f, Mentor.gameObject));
        Control.GetSpeechPopup().ShowText(Language.Get("TEXT_PREFACE_MENTOR_FINISH_3"), Mentor.gameObject, 4f);
        yield return new CM.WaitForSeconds(1f);
        Control.GetStoryteller().GetComponent<FadeToBlack>().FadeOut(3f, 0f);
        yield return new CM.WaitForSeconds(1f);
        Mentor.AddTask(new GotoTask(new Vector3(30f, 0f, 55f), Mentor));
        Control.GetPlayer().DropObject();
        Control.GetPlayer().AddTask(new GotoTask(new Vector3(30f, 0f, 55f), Control.GetPlayer()));
        Control.GetMusicManager().MaximumVolume = 0f;
        yield return new CM.WaitForSeconds(2f);
        Control.GetStoryteller().LoadChapter("CHAPTER_015_INTRO_SETUP");
    }

    /// <summary>
    /// Places everyone where GetCowRoutine would leave them: cow heading to the trough with full
    /// milk, customer on the neighbour's spot, the neighbour destroyed and the cell blocked again.
    /// </summary>
    public bool SkipGetCowRoutine()
    {
        if (Control.GetStoryteller().CurrentChapter.GetName() == "CHAPTER_010_PREFACE")
        {
            AStar.Instance.AddToBlockingList(37, 48);
            GameState.Mode = GameMode.Normal;
            Cow.GetTaskQueue().AbortAllTasks();
            Cow.transform.position = new Vector3(30f, 0f, 48f);
            Cow.AddTask(new GotoTask(new Vector3(30f, 0f, 44f), Cow));
            Cow.AddTask(new PlayAnimationTask("eat", 0.2f, Cow));
            Cow.SetMilkLevel(1f);
            Cow.SetMilkLevelDecayTime(1E+11f);
            Customer.transform.position = new Vector3(37f, 0f, 48f);
            Customer.transform.rotation = Quaternion.Euler(0f, 270f, 0f);
            Control.GetSpeechPopup().HideAllText(Neighbour.gameObject);
            UnityEngine.Object.Destroy(Neighbour.gameObject);
            if (GetCow != null)
            {
                GetCow.Destroy();
            }
        }
        return true;
    }

    /// <summary>
    /// Cow hand-over cutscene: the neighbour steps aside, the cow walks through the fence gap to
    /// (30,44) near the trough, the player moves in, the neighbour says goodbye and leaves, and the
    /// customer takes the neighbour's spot.
    /// </summary>
    private IEnumerable GetCowRoutine()
    {
        GameState.Mode = GameMode.DoingSomething;
        GameState.SkipCutsceneFunction = SkipGetCowRoutine;
        Control.GetPlayer().GetTaskQueue().enabled = true;
        AStar.Instance.RemoveFromBlockingList(37, 48);
        // Waits one frame after lifting the block before any movement tasks are queued.
        yield return null;
        Neighbour.AddTask(new GotoTask(new Vector3(37f, 0f, 49f), Neighbour));
        Neighbour.AddTask(new RotateTowardsTask(Quaternion.Euler(0f, 180f, 0f), 220f, Neighbour));
        Cow.AddTask(new GotoTask(new Vector3(30f, 0f, 48f), Cow));
        Cow.AddTask(new GotoTask(new Vector3(30f, 0f, 44f), Cow));
        Cow.AddTask(new PlayAnimationTask("eat", 0.2f, Cow));
        yield return new CM.WaitForSeconds(2f);
        // If the cow's queue is already empty after 2 seconds it never got moving, so it is placed
        // in the fence gap at (36,48) and its three tasks are queued again.
        if (Cow.GetTaskQueue().IsEmpty())
        {
            Debug.LogWarning("Correcting cow bug");
            Cow.transform.position = new Vector3(36f, 0f, 48f);
            Cow.AddTask(new GotoTask(new Vector3(30f, 0f, 48f), Cow));
            Cow.AddTask(new GotoTask(new Vector3(30f, 0f, 44f), Cow));
            Cow.AddTask(new PlayAnimationTask("eat", 0.2f, Cow));
        }
        Control.GetPlayer().AddTask(new GotoTask(new Vector3(35f, 0f, 47f), Control.GetPlayer()), true, false);
        Control.GetPlayer().AddTask(new RotateTowardsTask(Quaternion.Euler(0f, 0f, 0f), 220f, Control.GetPlayer()), true, false);
        yield return new CM.WaitForSeconds(2f);
        Control.GetSpeechPopup().ShowText(Language.Get("TEXT_PREFACE_NEIGHBOUR_BYE_1"), Neighbour.gameObject, 5f);
        yield return new CM.WaitForSeconds(5.5f);
        Control.GetSpeechPopup().ShowText(Language.Get("TEXT_PREFACE_NEIGHBOUR_BYE_2"), Neighbour.gameObject, 4f);
        yield return new CM.WaitForSeconds(2.5f);
        Customer.AddTask(new GotoTask(new Vector3(37f, 0f, 48f), Customer));
        Customer.AddTask(new RotateTowardsTask(Quaternion.Euler(0f, 270f, 0f), 220f, Customer));
        yield return new CM.WaitForSeconds(2f);
        Neighbour.AddTask(new GotoTask(new Vector3(56f, 0f, 36f), Neighbour));
        Control.GetSpeechPopup().ShowText(Language.Get("TEXT_PREFACE_NEIGHBOUR_BYE_3"), Neighbour.gameObject, 4f);
        yield return new CM.WaitForSeconds(2f);
        // Full milk with a decay time of 1E+11 keeps the cow milkable for the rest of the chapter;
        // blocking (37,48) again pins the customer's spot.
        Cow.SetMilkLevel(1f);
        Cow.SetMilkLevelDecayTime(1E+11f);
        AStar.Instance.AddToBlockingList(37, 48);
        GameState.Mode = GameMode.Normal;
    }

    /// <summary>
    /// Completing irrigation sets growth to 20 and arms the 3 second countdown, so the watered
    /// crops ripen briefly and then stop, before the harvest quest is added.
    /// </summary>
    protected override void OnQuestCompleted(BaseQuest quest)
    {
        if (quest == IrrigatePlantsQuest)
        {
            GameState.GrowSpeedModifier = 20f;
            DisablePlantGrowTime = 3f;
            RemoveQuest(IrrigatePlantsQuest);
            StartCoroutine(AddHarvestQuests());
        }
    }

    /// <summary>
    /// Adds the combined fruit quest at the end of the frame instead of inside the quest-completed
    /// callback that has just removed the irrigation quest.
    /// </summary>
    private IEnumerator AddHarvestQuests()
    {
        yield return new WaitForEndOfFrame();
        AddQuest(HaveTwoOfEveryFruitQuest);
    }

    /// <summary>
    /// Returns true for every pair of fighters.
    /// </summary>
    public override bool OnFightFinished(BaseCharacter fighter1, BaseCharacter fighter2)
    {
        return true;
    }

    /// <summary>
    /// Keys written here must match the names read in OnDeserialize.
    /// </summary>
    public override void OnSerialize(SerializerBaseWriter writer)
    {
        base.OnSerialize(writer);
        writer.Write("Neighbour", Neighbour);
        writer.Write("Cow", Cow);
        writer.Write("Customer", Customer);
        writer.Write("DisablePlantGrowTime", DisablePlantGrowTime);
        writer.Write("ShowedWaterPlantTutorial", ShowedWaterPlantTutorial);
        writer.Write("ShowedHarvestPlantTutorial", ShowedHarvestPlantTutorial);
        writer.Write("ShowedStoreItemsTutorial", ShowedStoreItemsTutorial);
        writer.Write("ShowedTakeCrateTutorial", ShowedTakeCrateTutorial);
        writer.Write("ShowedTakeScytheTutorial", ShowedTakeScytheTutorial);
        writer.Write("ShowedCutGrasTutorial", ShowedCutGrasTutorial);
    }

    /// <summary>
    /// Version 1 added the NPC ids and the growth countdown and version 2 the tutorial flags; older
    /// saves keep the field defaults.
    /// </summary>
    protected override void OnDeserialize(SerializerBaseReader reader, int version)
    {
        base.OnDeserialize(reader, version);
        if (version >= 1)
        {
            NeighbourDeserializationId = reader.ReadSerializable("Neighbour");
            CowDeserializationId = reader.ReadSerializable("Cow");
            CustomerDeserializationId = reader.ReadSerializable("Customer");
            DisablePlantGrowTime = reader.ReadFloat("DisablePlantGrowTime");
        }
        if (version >= 2)
        {
            ShowedWaterPlantTutorial = reader.ReadBool("ShowedWaterPlantTutorial");
            ShowedHarvestPlantTutorial = reader.ReadBool("ShowedHarvestPlantTutorial");
            ShowedStoreItemsTutorial = reader.ReadBool("ShowedStoreItemsTutorial");
            ShowedTakeCrateTutorial = reader.ReadBool("ShowedTakeCrateTutorial");
            ShowedTakeScytheTutorial = reader.ReadBool("ShowedTakeScytheTutorial");
            ShowedCutGrasTutorial = reader.ReadBool("ShowedCutGrasTutorial");
        }
    }

    /// <summary>
    /// Relinks the three NPCs from their saved ids, resets the cow to standing still without
    /// overlay, and turns off the Minion component on MinionBiker if it exists.
    /// </summary>
    public override void OnDeserializationComplete()
    {
        base.OnDeserializationComplete();
        DeserializeNpc(NeighbourDeserializationId, ref Neighbour);
        DeserializeNpc(CowDeserializationId, ref Cow);
        DeserializeNpc(CustomerDeserializationId, ref Customer);
        if (Cow != null)
        {
            Cow.MoveAround = false;
            Cow.ShowOverlay = false;
        }
        if (MinionBiker != null)
        {
            MinionBiker.GetComponent<Minion>().enabled = false;
        }
        // A loaded state with the per-item corn quest active is switched to the combined fruit
        // quest and all five per-item quests are removed.
        if (Control.GetQuestControl().IsActiveQuest(HaveTwoCornQuest))
        {
            AddQuest(HaveTwoOfEveryFruitQuest);
            RemoveQuest(HaveTwoCornQuest);
            RemoveQuest(HaveTwoPotatoQuest);
            RemoveQuest(HaveTwoTomatoQuest);
            RemoveQuest(HaveTwoLettuceQuest);
            RemoveQuest(HaveTwoWheatQuest);
        }
    }
}
