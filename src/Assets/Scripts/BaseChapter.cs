/*
 * Gives each story chapter a shared base: the chapter registers its dialogs and quests under
 * string ids, records which dialogs have started or finished and which quests are complete, and
 * saves or loads those records as XML through the ids. The dialog, quest and game-event hooks call
 * the abstract or virtual members that each chapter fills in. Register must run before
 * serializing, because saved records are looked up through the id maps. Developer hotkeys, debug
 * spawns and the transfer of items won in the woods minigame are also here.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Reflection; // Required for FieldInfo
using System.Xml;
using UnityEngine;

/// <summary>
/// Abstract component that each story chapter derives from; it is switched on and off through
/// OpenChapter and CloseChapter.
/// </summary>
public abstract class BaseChapter : MonoBehaviour
{
    /// <summary>
    /// Set by Deserialize before the loaded records are read; nothing in this class reads it back.
    /// </summary>
    protected bool WasDeserialized;
    /// <summary>
    /// Guards Register so that OnRegister runs at most once per instance.
    /// </summary>
    protected bool WasRegistered;

    /// <summary>
    /// Two-way map between dialog objects and their save ids. RegisterDialog fills both directions
    /// together, so a dialog in one map is always in the other.
    /// </summary>
    protected Dictionary<DialogObject, string> RegisteredDialogs = new Dictionary<DialogObject, string>();
    /// <summary>
    /// Quest counterpart of the dialog id maps, filled in pairs by RegisterQuest.
    /// </summary>
    protected Dictionary<BaseQuest, string> RegisteredQuests = new Dictionary<BaseQuest, string>();

    protected Dictionary<string, DialogObject> RegisteredDialogsString = new Dictionary<string, DialogObject>();
    protected Dictionary<string, BaseQuest> RegisteredQuestsString = new Dictionary<string, BaseQuest>();

    /// <summary>
    /// Used as sets: this class only ever stores true, and the
    /// Is*Started/Is*Finished/IsQuestCompleted checks test only for the key.
    /// </summary>
    protected Dictionary<DialogObject, bool> StartedDialogs = new Dictionary<DialogObject, bool>();
    protected Dictionary<DialogObject, bool> FinishedDialogs = new Dictionary<DialogObject, bool>();
    protected Dictionary<BaseQuest, bool> FinishedQuests = new Dictionary<BaseQuest, bool>();

    /// <summary>
    /// Gets the outward-facing name for a chapter. Used for saving and loading, but not for overriding default pathing.
    /// </summary>
    public abstract string GetName();
    /// <summary>
    /// Called once, through Register; chapters register their dialogs and quests here.
    /// </summary>
    protected abstract void OnRegister();
    public abstract DialogObject RequestDialog(BaseCharacter npc);
    protected abstract void OnDialogStarted(DialogObject dialog, bool isStartedForFirstTime);
    protected abstract void OnDialogFinished(DialogObject dialog, bool isFinishedForFirstTime);
    protected abstract void OnQuestCompleted(BaseQuest quest);
    public abstract void OnUpgradeBuilt(string upgrade);
    protected abstract void OnOpenChapter(BaseChapter oldChapter);
    protected abstract void OnCloseChapter();
    protected abstract void OnSkipChapter();
    /// <summary>
    /// Version number that a save stores; OnDeserialize reads the dialog and quest records only
    /// when it is at least 1.
    /// </summary>
    public abstract int GetSerializationVersion();

    /// <summary>
    /// Flags that a chapter can refuse through IsFeatureAllowed.
    /// </summary>
    public enum AllowableFeatures
    {
        PickupFences,
        StreetAccess
    }

    public void Register()
    {
        if (!WasRegistered)
        {
            WasRegistered = true;
            OnRegister();
        }
    }

    /// <summary>
    /// Returns the live dictionary, not a copy, so changes made by the caller change this chapter's
    /// state.
    /// </summary>
    public Dictionary<DialogObject, bool> GetStartedDialogs()
    {
        return StartedDialogs;
    }

    public Dictionary<DialogObject, bool> GetFinishedDialogs()
    {
        return FinishedDialogs;
    }

    public Dictionary<BaseQuest, bool> GetFinishedQuests()
    {
        return FinishedQuests;
    }

    /// <summary>
    /// Gives the save id of a dialog, or an empty string with a log line when it was never
    /// registered.
    /// </summary>
    public string GetRegisteredDialogString(DialogObject dialog)
    {
        if (!RegisteredDialogs.ContainsKey(dialog))
        {
            Debug.Log(dialog + " was not registered");
            return string.Empty;
        }

        return RegisteredDialogs[dialog];
    }

    public string GetRegisteredQuestString(BaseQuest quest)
    {
        if (!RegisteredQuests.ContainsKey(quest))
        {
            Debug.Log(quest + " was not registered");
            return string.Empty;
        }

        return RegisteredQuests[quest];
    }

    /// <summary>
    /// The component is enabled before OnOpenChapter runs, so the chapter is already active during
    /// its own setup.
    /// </summary>
    public void OpenChapter(BaseChapter oldChapter)
    {
        enabled = true;
        OnOpenChapter(oldChapter);
    }

    /// <summary>
    /// Runs the chapter's close logic while it is still enabled, and only then disables it.
    /// </summary>
    public void CloseChapter()
    {
        OnCloseChapter();
        enabled = false;
    }

    public void SkipChapter()
    {
        OnSkipChapter();
    }

    /// <summary>
    /// Static, so every chapter instance shares it. A skip can make a different chapter current in
    /// the same frame, and GetKeyDown stays true for that whole frame. Keeping the frame of the
    /// last skip stops the new chapter from also skipping on the same key press.
    /// </summary>
    static int LastSkipChapterFrameCount = -1;

    /// <summary>
    /// Polls the developer hotkeys. It only acts while GameState.DeveloperMode is set and this
    /// instance is the storyteller's current chapter.
    /// </summary>
    protected void UpdateDevKeys()
    {
        // Only activate hotkeys during active chapters, not for example Co op games
        if (Control.GetStoryteller().CurrentChapter != this)
            return;

        if (GameState.DeveloperMode)
        {
            // The Shift check keeps plain Z (one zombie from a random spawner) apart from Shift+Z
            // combinations.
            if (Input.GetKeyDown(KeyCode.Z) && !Input.GetKey(KeyCode.LeftShift))
            {
                Control.GetStoryteller().SpawnZombie(GetRandomZombieSpawner(), 1, 1);
            }

            if (Input.GetKeyDown(KeyCode.M))
            {
                Control.GetStoryteller().SpawnMinion("WoodNorthEast");
            }

            // Shift+B gives the four upgraded tools. Plain B fills the inventory with ingredients
            // and materials.
            if (Input.GetKeyDown(KeyCode.B))
            {
                if (Input.GetKey(KeyCode.LeftShift))
                {
                    Control.GetPlayer().AddTool(ItemType.SilverPickaxe);
                    Control.GetPlayer().AddTool(ItemType.GoldHammer);
                    Control.GetPlayer().AddTool(ItemType.GoldAxe);
                    Control.GetPlayer().AddTool(ItemType.GoldSickle);
                }
                else
                {
                    AddAlotOfItems();
                }
            }

            if (Input.GetKeyDown(KeyCode.K))
            {
                Control.GetCharacterManager().RandomizeAppearance(Control.GetPlayer(), CharacterManager.CharacterType.Player, false);
            }

            if (Input.GetKeyDown(KeyCode.J))
            {
                SpawnCustomer();
            }

            if (Input.GetKeyDown(KeyCode.U))
            {
                ResearchAllDishes();
            }

            if (Input.GetKeyDown(KeyCode.O))
            {
                if (Time.frameCount != LastSkipChapterFrameCount)
                {
                    LastSkipChapterFrameCount = Time.frameCount;
                    Control.GetStoryteller().CurrentChapter.SkipChapter();
                }
            }

            if (Input.GetKeyDown(KeyCode.T))
            {
                // Counts a dish as accepted and sends an OxMeat dish to the current chapter's
                // OnDishCooked, as if one had been cooked, then shows the new count on screen.
                GameState.DishesAccepted++;

                Control.GetStoryteller().CurrentChapter.OnDishCooked(ItemType.OxMeat);
                Control.GetSpeechPopup().ShowTextbox("Dishes Accepted: " + GameState.DishesAccepted, 4, Screen.height * 0.7f, Color.white, Color.black, true);
            }
        }
    }

    /// <summary>
    /// Places one of each listed dish item in the inventory. It then sets every dish known to the
    /// dish manager to its three-star cooking time.
    /// </summary>
    private void ResearchAllDishes()
    {
        Control.GetPlayer().GetInventory().PutItem(ItemType.IceDish, 1, false);
        Control.GetPlayer().GetInventory().PutItem(ItemType.FiredChickenWrap, 1, false);
        Control.GetPlayer().GetInventory().PutItem(ItemType.PorkyDish, 1, false);
        Control.GetPlayer().GetInventory().PutItem(ItemType.OlMojoDish, 1, false);
        Control.GetPlayer().GetInventory().PutItem(ItemType.ConsolationDish, 1, false);
        Control.GetPlayer().GetInventory().PutItem(ItemType.TheCouncilDish, 1, false);
        Control.GetPlayer().GetInventory().PutItem(ItemType.RegicideSoup, 1, false);
        Control.GetPlayer().GetInventory().PutItem(ItemType.OceanTipple, 1, false);
        Control.GetPlayer().GetInventory().PutItem(ItemType.BlackCoffee, 1, false);

        foreach (Dish d in Control.GetDishManager().Dishes)
        {
            d.CookingTime = d.Data.CookingTime3Stars;
        }
    }

    /// <summary>
    /// Picks one of six fixed spawner names. Random.Range with int arguments excludes the upper
    /// bound, so the index is 0 to 5.
    /// </summary>
    protected string GetRandomZombieSpawner()
    {
        List<string> spawners = new List<string>();

        spawners.Add("WoodNorthEast");
        spawners.Add("WoodEast");
        spawners.Add("WoodEast2");
        spawners.Add("West1");
        spawners.Add("West2");
        spawners.Add("NorthWest");

        return spawners[UnityEngine.Random.Range(0, spawners.Count)];
    }

    /// <summary>
    /// Produce and the last two goods get 99 each, meats, animal goods and building materials get
    /// 999. The storage visuals are refreshed afterwards so the new amounts show.
    /// </summary>
    private void AddAlotOfItems()
    {
        Control.GetPlayer().GetInventory().PutItem(ItemType.Kabas, 99, false);
        Control.GetPlayer().GetInventory().PutItem(ItemType.Lettuce, 99, false);
        Control.GetPlayer().GetInventory().PutItem(ItemType.Tomato, 99, false);
        Control.GetPlayer().GetInventory().PutItem(ItemType.Potato, 99, false);
        Control.GetPlayer().GetInventory().PutItem(ItemType.Pineapple, 99, false);
        Control.GetPlayer().GetInventory().PutItem(ItemType.Pea, 99, false);
        Control.GetPlayer().GetInventory().PutItem(ItemType.Burdock, 99, false);
        Control.GetPlayer().GetInventory().PutItem(ItemType.Onion, 99, false);
        Control.GetPlayer().GetInventory().PutItem(ItemType.Apple, 99, false);
        Control.GetPlayer().GetInventory().PutItem(ItemType.Turnip, 99, false);

        Control.GetPlayer().GetInventory().PutItem(ItemType.PigMeat, 999, false);
        Control.GetPlayer().GetInventory().PutItem(ItemType.Fish, 999, false);
        Control.GetPlayer().GetInventory().PutItem(ItemType.OxMeat, 999, false);
        Control.GetPlayer().GetInventory().PutItem(ItemType.PurpleMeat, 999, false);
        Control.GetPlayer().GetInventory().PutItem(ItemType.ChickenMeat, 999, false);
        Control.GetPlayer().GetInventory().PutItem(ItemType.Egg, 999, false);
        Control.GetPlayer().GetInventory().PutItem(ItemType.Chicken, 999, false);
        Control.GetPlayer().GetInventory().PutItem(ItemType.Eel, 999, false);
        Control.GetPlayer().GetInventory().PutItem(ItemType.Milk, 999, false);
        Control.GetPlayer().GetInventory().PutItem(ItemType.Frog, 999, false);
        Control.GetPlayer().GetInventory().PutItem(ItemType.Cheese, 999, false);
        Control.GetPlayer().GetInventory().PutItem(ItemType.Sheep, 999, false);
        Control.GetPlayer().GetInventory().PutItem(ItemType.Butter, 999, false);

        Control.GetPlayer().GetInventory().PutItem(ItemType.Wood, 999, false);
        Control.GetPlayer().GetInventory().PutItem(ItemType.Stone, 999, false);
        Control.GetPlayer().GetInventory().PutItem(ItemType.Wheat, 999, false);
        Control.GetPlayer().GetInventory().PutItem(ItemType.Cannas, 999, false);

        Control.GetPlayer().GetInventory().PutItem(ItemType.Jam, 99, false);
        Control.GetPlayer().GetInventory().PutItem(ItemType.Pickles, 99, false);

        BaseStorage.UpdateAllStorageVisuals();
    }

    /// <summary>
    /// Creates an NPC of random gender and appearance at a fixed spot, then queues tasks that walk
    /// it past the entrance points, in order, and finally put it in the customer queue.
    /// </summary>
    protected void SpawnCustomer()
    {
        GameObject customer = Control.GetCharacterManager().CreateCharacter(CharacterManager.CharacterType.Npc, GetRandomGender());
        customer.transform.position = new Vector3(72, 0, 65);
        customer.name = Language.Get("NAME_CUSTOMER");

        BaseNpc npc = customer.GetComponent<BaseNpc>();

        Control.GetCharacterManager().RandomizeAppearance(npc, CharacterManager.CharacterType.Npc, false);

        // Add random entrance points
        npc.AddTask(new GotoTask(new Vector3(70, 0, 53), npc), false, false);
        npc.AddTask(new GotoTask(new Vector3(66, 0, 49), npc), false, false);
        npc.AddTask(new GotoTask(new Vector3(66, 0, 47), npc), false, false);

        // Add entrance point outside the bar
        npc.AddTask(new GotoTask(new Vector3(60, 0, 41), npc), false, false);
        npc.AddTask(new GotoTask(new Vector3(54, 0, 41), npc), false, false);

        npc.AddTask(new CustomerEnqueueTask(npc), false, false);
    }

    /// <summary>
    /// Picks a cell with x from 33 to 43 and z from 30 to 35, since the int overload of
    /// Random.Range excludes the maximum. It retries by recursion until AStar reports the cell
    /// free, so it only returns once such a cell is found.
    /// </summary>
    protected Vector3 GetRandomAnimalSpawnLocation()
    {
        Vector3 position = new Vector3(UnityEngine.Random.Range(33, 44), 0, UnityEngine.Random.Range(30, 36));

        if (AStar.Instance.IsPositionBlocked(position))
        {
            return GetRandomAnimalSpawnLocation();
        }

        return position;
    }

    protected BaseCharacter.GenderType GetRandomGender()
    {
        // Range(0, 2) yields 0 or 1, cast to the first two GenderType values.
        return (BaseCharacter.GenderType)(UnityEngine.Random.Range(0, 2));
    }

    protected void AddQuest(BaseQuest quest)
    {
        Control.GetQuestControl().AddQuest(quest);
    }

    protected void RemoveQuest(BaseQuest quest)
    {
        Control.GetQuestControl().RemoveQuest(quest);
    }

    /// <summary>
    /// Stores the id in both lookup maps. A null dialog only logs a warning. Registering the same
    /// dialog object again keeps the first id and logs it.
    /// </summary>
    protected void RegisterDialog(DialogObject dialog, string identifier)
    {
        if (dialog == null)
        {
            Debug.LogWarning("Dialog " + identifier + " is null");
            return;
        }

        // Only the object side is checked. A second, different dialog with an id already in use
        // would make RegisteredDialogsString.Add throw.
        if (RegisteredDialogs.ContainsKey(dialog))
        {
            Debug.LogWarning("Registered dialog " + identifier + " again. Already has id " + RegisteredDialogs[dialog]);
        }
        else
        {
            RegisteredDialogs.Add(dialog, identifier);
            RegisteredDialogsString.Add(identifier, dialog);
        }
    }

    /// <summary>
    /// Same rules as RegisterDialog, applied to the two quest maps.
    /// </summary>
    protected void RegisterQuest(BaseQuest quest, string identifier)
    {
        if (quest == null)
        {
            Debug.LogWarning("Quest " + identifier + " is null");
            return;
        }

        if (RegisteredQuests.ContainsKey(quest))
        {
            Debug.LogWarning("Registered dialog " + identifier + " again. Already has id " + RegisteredQuests[quest]);
        }
        else
        {
            RegisteredQuests.Add(quest, identifier);
            RegisteredQuestsString.Add(identifier, quest);
        }
    }

    /// <summary>
    /// The first-time flag is computed before the dialog is recorded. OnDialogFinished therefore
    /// gets true on the first call for a dialog and false on every later call.
    /// </summary>
    public void DialogFinished(DialogObject dialog)
    {
        OnDialogFinished(dialog, !FinishedDialogs.ContainsKey(dialog));

        if (!FinishedDialogs.ContainsKey(dialog))
        {
            FinishedDialogs.Add(dialog, true);
        }
    }

    /// <summary>
    /// Works like DialogFinished: the started flag passed to OnDialogStarted is true only on the
    /// first call for this dialog.
    /// </summary>
    public void DialogStarted(DialogObject dialog)
    {
        OnDialogStarted(dialog, !StartedDialogs.ContainsKey(dialog));

        if (!StartedDialogs.ContainsKey(dialog))
        {
            StartedDialogs.Add(dialog, true);
        }
    }

    /// <summary>
    /// OnQuestCompleted gets no first-time flag and runs on every call. The quest is recorded as
    /// finished only once.
    /// </summary>
    public void QuestCompleted(BaseQuest quest)
    {
        OnQuestCompleted(quest);

        if (!FinishedQuests.ContainsKey(quest))
        {
            FinishedQuests.Add(quest, true);
        }
    }

    public virtual void OnDishCooked(ItemType type)
    {

    }

    /// <summary>
    /// Called when one of the fighters have lost all hp.
    /// </summary>
    /// <param name="fighter1">The character which won the fight</param>
    /// <param name="fighter2">the character which lost the fight</param>
    /// <returns>True if the fighters hps should be reset and the fight continues.</returns> 
    public virtual bool OnFightFinished(BaseCharacter fighter1, BaseCharacter fighter2)
    {
        return true;
    }

    public virtual void OnUnStun(BaseCharacter character)
    {

    }

    public virtual void OnStun(BaseCharacter character)
    {

    }

    /// <summary>
    /// A null dialog returns false before the lookup, since Dictionary.ContainsKey throws on a null
    /// key. Otherwise the result is simply whether the dialog was recorded.
    /// </summary>
    public bool IsDialogFinished(DialogObject dialog)
    {
        bool retval = true;
        if (dialog == null)
        {
            return false;
        }
        return FinishedDialogs.ContainsKey(dialog) == retval;
    }

    public bool IsDialogStarted(DialogObject dialog)
    {
        bool retval = true;
        if (dialog == null)
        {
            return false;
        }
        return StartedDialogs.ContainsKey(dialog) == retval;
    }

    public bool IsQuestCompleted(BaseQuest quest)
    {
        bool retval = true;
        if (quest == null)
        {
            return false;
        }
        return FinishedQuests.ContainsKey(quest) == retval;
    }

    /// <summary>
    /// Writes a StartedDialogs element with one Dialog entry per started dialog that has a save id.
    /// Unregistered dialogs are left out, so they cannot be restored on load.
    /// </summary>
    protected void WriteStartedDialogs(SerializerBaseWriter writer)
    {
        writer.WriteStartElement("StartedDialogs");

        foreach (KeyValuePair<DialogObject, bool> pair in StartedDialogs)
        {
            if (!StartedDialogs.ContainsKey(pair.Key))
            {
                Debug.LogWarning("Couldn't find key " + pair.Key);
                continue;
            }

            if (pair.Value && RegisteredDialogs.ContainsKey(pair.Key))
            {
                writer.Write("Dialog", RegisteredDialogs[pair.Key]);
            }
        }

        writer.WriteEndElement();
    }

    /// <summary>
    /// Writes the quest control's active quests only while this chapter is the current one;
    /// otherwise the ActiveQuests element stays empty.
    /// </summary>
    protected void WriteActiveQuests(SerializerBaseWriter writer)
    {
        writer.WriteStartElement("ActiveQuests");

        if (Control.GetStoryteller().CurrentChapter == this)
        {
            foreach (BaseQuest quest in Control.GetQuestControl().GetActiveQuests())
            {
                if (RegisteredQuests.ContainsKey(quest))
                {
                    writer.Write("Quest", RegisteredQuests[quest]);
                }    
                else
                {
                    // An active quest without an id is not saved. The log lists every registered
                    // id to help find the missing registration.
                    Debug.LogError(GetType() + ": The quest " + quest.GetType() + " '" + quest.GetDescription() + "' could not be found in RegisteredQuests");
                    string registeredQuestsString = string.Empty;
                    foreach(KeyValuePair<BaseQuest, string> registeredQuest in RegisteredQuests)
                    {
                        registeredQuestsString += registeredQuest.Value + ", ";
                    }
                    Debug.Log("Registered Quests has " + RegisteredQuests.Count + " entries: " + registeredQuestsString); 
                }
            }
        }

        writer.WriteEndElement();
    }

    /// <summary>
    /// Saves the ids of registered, finished quests. Quests without an id are left out like
    /// dialogs.
    /// </summary>
    protected void WriteFinishedQuests(SerializerBaseWriter writer)
    {
        writer.WriteStartElement("FinishedQuests");

        foreach (KeyValuePair<BaseQuest, bool> finishedQuest in FinishedQuests)
        {
            if (finishedQuest.Value && RegisteredQuests.ContainsKey(finishedQuest.Key))
            {
                writer.Write("Quest", RegisteredQuests[finishedQuest.Key]);
            }
        }

        writer.WriteEndElement();
    }

    /// <summary>
    /// Moves forward to the StartedDialogs element and scans the following nodes. It stops at that
    /// element's end tag, or at once when it is written as an empty element.
    /// </summary>
    protected void ReadStartedDialogs(SerializerBaseReader reader)
    {
        if (!reader.ReadToFollowing("StartedDialogs"))
            return;

        do
        {
            // ReadToFollowing leaves the reader on the start tag, so IsEmptyElement here catches
            // an empty StartedDialogs. Without this check the loop would run on into the elements
            // after it.
            if (((SerializerXmlReader)reader).GetReader().Name == "StartedDialogs" && (((SerializerXmlReader)reader).GetReader().NodeType == XmlNodeType.EndElement || ((SerializerXmlReader)reader).GetReader().IsEmptyElement))
                break;

            if (((SerializerXmlReader)reader).GetReader().Name == "Dialog" && ((SerializerXmlReader)reader).GetReader().NodeType == XmlNodeType.Element)
            {
                ((SerializerXmlReader)reader).GetReader().Read();
                string key = ((SerializerXmlReader)reader).GetReader().Value;

                if (RegisteredDialogsString.ContainsKey(key))
                {
                    // A loaded dialog is marked both started and finished. Add throws if a key is
                    // already present, so these maps must be empty first; Deserialize clears them.
                    StartedDialogs.Add(RegisteredDialogsString[key], true);
                    FinishedDialogs.Add(RegisteredDialogsString[key], true);
                }
                else
                {
                    Debug.LogWarning("Couldn't get dialog object for '" + key + "'");
                }
            }
        } while (((SerializerXmlReader)reader).GetReader().Read());
    }

    /// <summary>
    /// Same scan as ReadStartedDialogs. Each known quest id is added straight to the quest control
    /// as active, not to a local map.
    /// </summary>
    protected void ReadActiveQuests(SerializerBaseReader reader)
    {
        if (!reader.ReadToFollowing("ActiveQuests"))
            return;

        do
        {
            if (((SerializerXmlReader)reader).GetReader().Name == "ActiveQuests" && (((SerializerXmlReader)reader).GetReader().NodeType == XmlNodeType.EndElement || ((SerializerXmlReader)reader).GetReader().IsEmptyElement))
                break;

            if (((SerializerXmlReader)reader).GetReader().Name == "Quest" && ((SerializerXmlReader)reader).GetReader().NodeType == XmlNodeType.Element)
            {
                ((SerializerXmlReader)reader).GetReader().Read();
                string key = ((SerializerXmlReader)reader).GetReader().Value;

                if (RegisteredQuestsString.ContainsKey(key))
                {
                    Control.GetQuestControl().AddQuest(RegisteredQuestsString[key]);
                }
                else
                {
                    Debug.LogWarning("Couldn't get quest object for active quest '" + key + "'");
                }
            }
        } while (((SerializerXmlReader)reader).GetReader().Read());

    }

    /// <summary>
    /// Same scan again, putting each known id back into FinishedQuests. Unknown ids only log a
    /// warning.
    /// </summary>
    protected void ReadFinishedQuests(SerializerBaseReader reader)
    {
        if (!reader.ReadToFollowing("FinishedQuests"))
            return;

        do
        {
            if (((SerializerXmlReader)reader).GetReader().Name == "FinishedQuests" && (((SerializerXmlReader)reader).GetReader().NodeType == XmlNodeType.EndElement || ((SerializerXmlReader)reader).GetReader().IsEmptyElement))
                break;

            if (((SerializerXmlReader)reader).GetReader().Name == "Quest" && ((SerializerXmlReader)reader).GetReader().NodeType == XmlNodeType.Element)
            {
                ((SerializerXmlReader)reader).GetReader().Read();
                string key = ((SerializerXmlReader)reader).GetReader().Value;

                if (RegisteredQuestsString.ContainsKey(key))
                {
                    FinishedQuests.Add(RegisteredQuestsString[key], true);
                }
                else
                {
                    Debug.LogWarning("Couldn't get quest object for '" + key + "'");
                }
            }
        } while (((SerializerXmlReader)reader).GetReader().Read());

    }

    /// <summary>
    /// Resets the started, finished and completed records before the chapter reads its data, so
    /// loading replaces the old state instead of merging with it. The id maps and the quest
    /// control's active quests are not cleared here.
    /// </summary>
    public void Deserialize(SerializerBaseReader reader, int version)
    {
        WasDeserialized = true;

        StartedDialogs.Clear();
        FinishedDialogs.Clear();
        FinishedQuests.Clear();

        OnDeserialize(reader, version);
    }

    /// <summary>
    /// Allows Chapters to change the time it takes for characters to attack in fights.
    /// </summary>
    public virtual void GetFightAttackTimes(BaseCharacter fighter, BaseCharacter fighter2, ref float minAttackTime, ref float maxAttackTime)
    {

    }

    /// <summary>
    /// Registers all dialogs and quests from a chapter into the RegisteredDialogs and RegisteredQuests dictionaries 
    /// with the name of the field as the id used when saving.
    /// 
    /// Template class T must be the current class
    /// </summary>
    protected void RegisterDialogsAndQuests<T>()
    {
        if (GetType() != typeof(T))
        {
            Debug.LogError("(RegisterDialogsAndQuests): Template argument is not correct " + GetType() + " != " + typeof(T));
            return;
        }

        FieldInfo[] fields = typeof(T).GetFields(BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.NonPublic | BindingFlags.Public);
        foreach (FieldInfo field in fields)
        {
            if (field.FieldType == typeof(DialogObject))
            {
                if (field.GetValue(this) == null)
                {
                    Debug.LogWarning(GetName() + ": " + field.Name + " is null");
                    continue;
                }

                RegisterDialog(field.GetValue(this) as DialogObject, field.Name); 
            }
            else if (field.FieldType == typeof(DialogObject[]))
            {
                if (field.GetValue(this) == null)
                {
                    Debug.LogWarning(GetName() + ": " + field.Name + " is null");
                    continue;
                }

                DialogObject[] dialogs = field.GetValue(this) as DialogObject[];
                // Array elements get the field name plus their index, for example "Intro0",
                // "Intro1", "Intro2" for a three-element field named Intro. Null elements are
                // reported by RegisterDialog.
                for (int i = 0; i < dialogs.Length; i++)
                {
                    RegisterDialog(dialogs[i], field.Name + i); 
                }
            }
            else if (field.FieldType.BaseType == typeof(BaseQuest))
            {
                if (field.GetValue(this) == null)
                {
                    Debug.LogWarning(GetName() + ": " + field.Name + " is null");
                    continue;
                }

                RegisterQuest(field.GetValue(this) as BaseQuest, field.Name); 
            }
        }
    }

    /// <summary>
    /// Moves a stored item count from Settings into the player's inventory with a popup, then
    /// deletes the key. Each shown popup pushes the returned delay back by 0.7 seconds. A key that
    /// holds 0 or less is left in place and the delay is unchanged.
    /// </summary>
    private float GetWoodGameResource(string key, ItemType type, float delay)
    {
        if (Settings.HasKey(key) && Settings.GetInt(key, 0) > 0)
        {
            ItemPopup.Show(type, Settings.GetInt(key, 0), Control.GetPlayer(), delay);
            delay += 0.7f;
            Control.GetPlayer().GetInventory().PutItem(type, Settings.GetInt(key, 0), false);
            Settings.DeleteKey(key);
        }

        return delay;
    }

    /// <summary>
    /// Applies the results saved by the woods minigame; each Settings key is removed once it has
    /// been applied.
    /// </summary>
    protected void LoadWoodGameData()
    {
        // Puts the player and camera at the outside position of the entrance whose number was
        // saved. The key is removed only when a matching entrance is found in the scene.
        if (Settings.HasKey("WoodsEntrance"))
        {
            SceneEntrance[] endtrances = (SceneEntrance[])FindObjectsOfType(typeof(SceneEntrance));
            foreach (SceneEntrance entrance in endtrances)
            {
                if (entrance.EntranceNr == Settings.GetInt("WoodsEntrance", 0))
                {
                    Control.GetPlayer().transform.position = entrance.GetOutsidePosition();

                    Control.GetCameraControls().MoveCameraTowardsPosition(entrance.GetOutsidePosition(), float.PositiveInfinity);

                    Settings.DeleteKey("WoodsEntrance");
                    break;
                }
            }
        }

        float delay = 0f;

        // The delay is chained through the calls, so popups are staggered. With all three present,
        // wood shows at 0, stone at 0.7 and grass at 1.4; with stone missing, grass shows at 0.7.
        delay = GetWoodGameResource("WoodsItemsWood", ItemType.Wood, delay);
        delay = GetWoodGameResource("WoodsItemsStone", ItemType.Stone, delay);
        delay = GetWoodGameResource("WoodsItemsWeed", ItemType.Grass, delay);
        
        // The hammer key is deleted whatever its value; the tool is added only when it holds 1.
        if (Settings.HasKey("WoodsHaveGoldenHammer"))
        {
            if (Settings.GetInt("WoodsHaveGoldenHammer", 0) == 1)
            {
                Control.GetPlayer().AddTool(ItemType.GoldHammer);
            }

            Settings.DeleteKey("WoodsHaveGoldenHammer");
        }

        // The herb is created by a coroutine, which deletes the key only after creating it.
        if (Settings.GetInt("WoodsHaveHerb", 0) == 1)
        {
            StartCoroutine(CreateHerbInPlayersHands());
        }
    }

    /// <summary>
    /// Yielding null puts off creating the herb until the next frame.
    /// </summary>
    private IEnumerator CreateHerbInPlayersHands()
    {
        yield return null;
        Control.GetPlayer().CreateObjectInHand(ItemType.Herb);
        Settings.DeleteKey("WoodsHaveHerb");
    }

    /// <summary>
    /// By default every feature is allowed; chapters override to restrict it.
    /// </summary>
    public virtual bool IsFeatureAllowed(AllowableFeatures feature)
    {
        return true;
    }

    public virtual bool IsUpgradeAllowed(string upgrade)
    {
        return true;
    }

    /// <summary>
    /// Default returns null, meaning no character is known for the id.
    /// </summary>
    public virtual BaseCharacter GetCharacterFromIdString(string id)
    {
        return null;
    }

    public virtual void OnEvent(string eventName, GameObject target)
    {

    }

    public virtual void OnTradeFinished(BaseCharacter trader)
    {

    }

    /// <summary>
    /// Default lets the player pass through every entrance.
    /// </summary>
    public virtual bool OnGoingThroughEntrance(string targetScene, int entranceNr)
    {
        return true;
    }

    public virtual void OnDig(Vector3 position)
    {

    }

    public virtual void OnSceneTriggerEnter(string trigger, Collider other)
    {

    }

    public virtual void OnSceneTriggerExit(string trigger, Collider other)
    {

    }

    /// <summary>
    /// The write order here must match the read order in OnDeserialize, because the ReadToFollowing
    /// calls only move forward through the XML.
    /// </summary>
    public virtual void OnSerialize(SerializerBaseWriter writer)
    {
        WriteStartedDialogs(writer);
        WriteActiveQuests(writer);
        WriteFinishedQuests(writer);
    }
    
    /// <summary>
    /// Saves with version 0 restore no dialog or quest records. Overrides that call the base must
    /// read in the same order as the records were written.
    /// </summary>
    protected virtual void OnDeserialize(SerializerBaseReader reader, int version)
    {         
        if (version >= 1)
        {
            ReadStartedDialogs(reader);
            ReadActiveQuests(reader);
            ReadFinishedQuests(reader);
        }
    }

    /// <summary>
    /// Default does nothing; chapters can override it.
    /// </summary>
    public virtual void OnDeserializationComplete()
    {

    }
}
