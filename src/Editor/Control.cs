/*
 * A static lookup for scene-wide components. Each getter finds its object by name or tag on first
 * use, caches the result in a static field and returns the cache on later calls. Unity's
 * overloaded == treats a destroyed component as null, so a cache left over from an unloaded scene
 * is looked up again. The character, item and plant managers are looked up again on every call
 * outside play mode. Callers of most getters must handle a null result when the named object is
 * absent.
 */
using UnityEngine;

public static class Control
{
    /// <summary>
    /// Each cache stays null until its getter first finds the object, and it is looked up again
    /// whenever it compares equal to null.
    /// </summary>
    private static PlayerBehavior Player = null;
    private static FarmTerrain Terrain = null;
    private static StoryTeller Storyteller = null;
    private static QuestControl QuestControl = null;
    private static SpeechPopup SpeechPopup = null;
    private static DishManager DishManager = null;
    private static MusicManager MusicManager = null;
    private static SavegameManager SavegameManager = null;
    private static CharacterManager CharacterManager = null;
    private static ItemManager ItemManager = null;
    private static PlantManager PlantManager = null;
    private static PrefabManager PrefabManager = null;
    private static Daycycle Daycycle = null;
    private static UpgradeDatabase UpgradeDatabase = null;
    private static AudioManager AudioManager = null;
    private static CameraControls CameraControls = null;
    private static Camera MainCamera = null;
    private static Camera MapCamera = null;
    private static Camera GuiCamera = null;
    private static EffectsManager EffectsManager = null;
    private static ShaderManager ShaderManager = null;

    /// <summary>
    /// Resets the player, terrain, story, quest, speech, dish, savegame, character, item, plant and
    /// prefab caches. The music, daycycle, upgrade, audio, camera-controls, camera, effects and
    /// shader caches keep their references, relying on the null check in their getters.
    /// </summary>
    public static void ClearAll()
    {
        Player = null;
        Terrain = null;
        Storyteller = null;
        QuestControl = null;
        SpeechPopup = null;
        DishManager = null;
        SavegameManager = null;
        CharacterManager = null;
        ItemManager = null;
        PlantManager = null;
        PrefabManager = null;
    }

    /// <summary>
    /// Returns null both when no GameObject has that name and when it lacks a component of type T.
    /// A getter then caches null and tries again on its next call.
    /// </summary>
    private static T GetComponentFromObject<T>(string objectName) where T : Behaviour
    {
        GameObject gameObject = GameObject.Find(objectName);

        if(gameObject == null)
            return null;

        return gameObject.GetComponent<T>();
    }

    public static PlayerBehavior GetPlayer()
    {
        if(Player == null)
        {
            // This requires an object tagged Player with a PlayerBehavior. FindGameObjectWithTag
            // returns null when none exists, and GetComponent on that null throws.
            Player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerBehavior>();
        }

        return Player;
    }

    public static FarmTerrain GetTerrain()
    {
        if(Terrain == null)
        {
            Terrain = GetComponentFromObject<FarmTerrain>("Terrain");
        }

        return Terrain;
    }

    public static StoryTeller GetStoryteller()
    {
        if(Storyteller == null)
        {
            Storyteller = GetComponentFromObject<StoryTeller>("Story");
        }

        return Storyteller;
    }

    public static QuestControl GetQuestControl()
    {
        if(QuestControl == null)
        {
            QuestControl = GetComponentFromObject<QuestControl>("Quest Control");
        }

        return QuestControl;
    }

    public static SpeechPopup GetSpeechPopup()
    {
        if(SpeechPopup == null)
        {
            SpeechPopup = GetComponentFromObject<SpeechPopup>("Speech Popup");
        }

        return SpeechPopup;
    }

    public static DishManager GetDishManager()
    {
        if(DishManager == null)
        {
            DishManager = GetComponentFromObject<DishManager>("Dish Manager");
        }

        return DishManager;
    }

    public static MusicManager GetMusicManager()
    {
        if(MusicManager == null)
        {
            MusicManager = GetComponentFromObject<MusicManager>("Music Manager");
        }

        return MusicManager;
    }

    public static SavegameManager GetSavegameManager()
    {
        if(SavegameManager == null)
        {
            SavegameManager = GetComponentFromObject<SavegameManager>("Serialize Manager");
        }

        return SavegameManager;
    }

    public static CharacterManager GetCharacterManager()
    {
        // Outside play mode this re-finds the component on every call. It only overwrites the
        // cache when the object exists, so if the object has gone it returns the previously cached
        // value.
        if(CharacterManager == null || Application.isPlaying == false)
        {
            if(GameObject.Find("Character Manager") != null)
            {
                CharacterManager = GetComponentFromObject<CharacterManager>("Character Manager");
            }
        }

        return CharacterManager;
    }

    public static ItemManager GetItemManager()
    {
        // Unlike the character manager, this assigns the lookup result directly, so outside play
        // mode a missing object clears the cache to null.
        if(ItemManager == null || Application.isPlaying == false)
        {
            ItemManager = GetComponentFromObject<ItemManager>("Item Manager");
        }

        return ItemManager;
    }

    public static PlantManager GetPlantManager()
    {
        if(PlantManager == null || Application.isPlaying == false)
        {
            PlantManager = GetComponentFromObject<PlantManager>("Plant Manager");
        }

        return PlantManager;
    }

    public static PrefabManager GetPrefabManager()
    {
        if(PrefabManager == null)
        {
            PrefabManager = GetComponentFromObject<PrefabManager>("Prefab Manager");
        }

        return PrefabManager;
    }

    public static Daycycle GetDaycycle()
    {
        if(Daycycle == null)
        {
            Daycycle = GetComponentFromObject<Daycycle>("Daycycle");
        }

        return Daycycle;
    }

    public static UpgradeDatabase GetUpgradeDatabase()
    {
        if(UpgradeDatabase == null)
        {
            UpgradeDatabase = GetComponentFromObject<UpgradeDatabase>("Upgrade Database");
        }

        return UpgradeDatabase;
    }

    public static AudioManager GetAudio()
    {
        if(AudioManager == null)
        {
            AudioManager = GetComponentFromObject<AudioManager>("Audio Manager");
        }

        return AudioManager;
    }

    public static CameraControls GetCameraControls()
    {
        if(CameraControls == null)
        {
            // Goes through GetMainCamera, so it needs the Camera Main object to exist and reads
            // the component from that camera's GameObject.
            CameraControls = GetMainCamera().GetComponent<CameraControls>();
        }

        return CameraControls;
    }

    public static Camera GetMainCamera()
    {
        if(MainCamera == null)
        {
            // Calls GetComponent straight on the Find result, so a scene without an object named
            // Camera Main throws here rather than returning null. The map camera getter below
            // behaves the same way.
            MainCamera = GameObject.Find("Camera Main").GetComponent<Camera>();
        }

        return MainCamera;
    }

    public static Camera GetMapCamera()
    {
        if(MapCamera == null)
        {
            MapCamera = GameObject.Find("Camera Map").GetComponent<Camera>();
        }

        return MapCamera;
    }

    public static Camera GetGuiCamera()
    {
        if(GuiCamera == null)
        {
            // Uses the null-returning helper, so a scene without Camera GUI yields null instead of
            // throwing.
            GuiCamera = GetComponentFromObject<Camera>("Camera GUI");
        }

        return GuiCamera;
    }

    public static Camera GetCurrentCamera()
    {
        // Map mode switches to the map camera. Every other mode, including paused ones, returns
        // the main camera.
        if(GameState.Mode == GameMode.MapMode)
            return GetMapCamera();

        return GetMainCamera();
    }

    public static EffectsManager GetEffectsManager()
    {
        if(EffectsManager == null)
        {
            EffectsManager = GetComponentFromObject<EffectsManager>("Effects Manager");
        }

        return EffectsManager;
    }

    public static ShaderManager GetShaderManager()
    {
        if(ShaderManager == null)
        {
            ShaderManager = GetComponentFromObject<ShaderManager>("Shader Manager");
        }

        return ShaderManager;
    }
}
