/*
 * Writes the running game to an XML savegame and rebuilds the game from one. Saving first writes
 * serialization state and global game state, then registered serializables grouped by component
 * type, then the rest, all into a temporary file; a coroutine then swaps that file in as the final
 * one. Loading destroys existing agent objects and clears managers, reads the two state blocks,
 * then walks each start element and dispatches it by element name to a manager or to an object
 * already registered under that id. A delayed routine finishes the load, and Update triggers an
 * autosave once 600 seconds of game time have accumulated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using System.Xml;

public class SavegameManager : MonoBehaviour
{
	/// <summary>
	/// Filled from Application.persistentDataPath on first use; an empty value means it has not
	/// been cached yet.
	/// </summary>
	private static string PersistentDataPath = string.Empty;
	
	/// <summary>
	/// Game-time seconds since a save last passed its checks; it is reset before writing, so a save
	/// that throws also restarts the count.
	/// </summary>
	private float TimeTillLastSave = 0.0f;
	
	private void Update() {
		TimeTillLastSave += GameState.deltaTime;
	
		// If SaveGame returns early because a load is running or the scene is not "Game", the
		// timer is not reset, so the autosave is attempted again every frame until it goes
		// through.
		if(TimeTillLastSave > 600.0f) {
			SaveGame();
		}
	}
	
	/// <summary>
	/// Creates the directory when it is absent, so callers can write into the returned path
	/// directly.
	/// </summary>
	public static string GetSaveGamesDirectory() {
		if(PersistentDataPath == string.Empty) {
			PersistentDataPath = Application.persistentDataPath;
		}

		string path = PersistentDataPath + "/SaveGames";
		
		if(!Directory.Exists(path)) {
			Directory.CreateDirectory(path);
		}
		
		return path;
	}
	
	/// <summary>
	/// Returns false without writing during a load, outside the "Game" scene, or when writing
	/// throws; true only means name.tmp was written and the swap to name.xml was scheduled.
	/// </summary>
	public bool SaveGame(string name = "Autosave") {
		if(GameState.IsDeserializing == true) {
			return false;
		}

		if(Application.loadedLevelName != "Game")
		{
			Debug.LogError("Trying to save from a scene other than Game!");
			return false;
		}
		
		TimeTillLastSave = 0.0f;
		
		// Allow serializables to do stuff before serialization is used
		// Used to make sure that the characters/items are in a valid position
		StandardControl.GetSerializeManager().OnPreSerialize();
	
		// Prepare xml file
		XmlWriterSettings settings = new XmlWriterSettings();
		settings.NewLineOnAttributes = false;
		settings.Indent = true;
		// Closing the XmlWriter then also closes the underlying file stream.
		settings.CloseOutput = true;
		
		if(!Directory.Exists(GetSaveGamesDirectory())) {
			Directory.CreateDirectory(GetSaveGamesDirectory());
		}
		
		// Writing goes to the .tmp path, so an existing .xml stays intact while this runs.
		XmlWriter xmlWriter = XmlWriter.Create(GetSaveGameFilename(name, true), settings);
		SerializerXmlWriter writer = new SerializerXmlWriter(xmlWriter);
		
		// Write contents
		try {
			writer.OnSerializationStart();

			// Attributes are given as alternating name and value strings.
			writer.WriteStartElement("Savegame", new string[] {
				"Version", GameState.Version.ToString(),
				"Minor", GameState.MinorVersion.ToString()
			});
			
			// Write serialization state first
			SaveSerializationState(writer);
			
			// Then the game state
			SaveGameState(writer);

			// Save all agents first
			SaveObjectsOfType<DishManager>(writer);
			// Each group skips objects that already report WasSerialized, so this order decides
			// which section an object matching several of these types lands in.
			SaveObjectsOfType<HandHeldObject>(writer);
			SaveObjectsOfType<BaseCharacter>(writer);
		
			// Write terrain next
			SaveObjectsOfType<Soil>(writer);
			
			// Write storytelling
			SaveObjectsOfType<StoryTeller>(writer);
			
			// Save everything else
			SaveOther(writer);
		
			// Finished
			writer.WriteEndElement();
			
			writer.OnSerializationEnd();
		} catch(Exception e) {
			// The swap coroutine is never started on failure, so the previous .xml is kept and
			// only the .tmp is affected.
			xmlWriter.Close();
			Control.GetSpeechPopup().ShowTextbox("Error saving file. Savegame not written to disc. The error was:\n\n"
				+ e.ToString(), 10.0f, 200.0f, Color.red, Color.white, true);
			Debug.LogException(e);
			return false;
		}
		
		// Runs as a coroutine so a delete or move that throws is retried on later frames instead
		// of blocking this call.
		StartCoroutine(DeleteAndMoveFileRoutine(name));
		
		return true;
	}

	/// <summary>
	/// Deletes the old .xml, then renames .tmp to .xml. Each loop repeats until its source file is
	/// gone and yields one frame only after a failed attempt.
	/// </summary>
	private IEnumerator DeleteAndMoveFileRoutine(string name) {
		while(File.Exists(GetSaveGameFilename(name, false))) {
			bool wasDeleted = true;
			try {
				File.Delete(GetSaveGameFilename(name, false));
			} catch {
				wasDeleted = false;
			}
			
			if(!wasDeleted) {
				yield return null;
			}
		}
		
		while(File.Exists(GetSaveGameFilename(name, true))) {
			bool wasMoved = true;
			try {
				File.Move(GetSaveGameFilename(name, true), GetSaveGameFilename(name, false));
			} catch {
				wasMoved = false;
			}
			
			if(!wasMoved) {
				yield return null;
			}
		}
	}

	// Serialization Properties
	
	private void SaveSerializationState(SerializerBaseWriter writer) {
		writer.WriteStartElement("SerializationState", new string[0]);
	
		// LoadSerializationState passes this value back to SetLastId.
		writer.Write("LastId", StandardControl.GetSerializeManager().GetLastId());
		
		writer.Write("CurrentChapter", Control.GetStoryteller().CurrentChapter.GetName());
	
		writer.WriteEndElement();
	}
	
	private void SaveGameState(SerializerBaseWriter writer) {
		GameState.OnSerialize(writer);
	}
	
	// Save every object that has a compononent
	private void SaveObjectsOfType<T>(SerializerBaseWriter writer)
		where T : Component
	{
		// An object qualifies only if it is non-null, enabled, not yet serialized, and has a T
		// component on its GameObject.
		List<SerializableBase> saveObjects = new List<SerializableBase>();
		foreach(KeyValuePair<int, SerializableBase> kvp in StandardControl.GetSerializeManager().SerializableObjects)
		{
			if(kvp.Value != null && kvp.Value.WasSerialized() == false) {
				if(kvp.Value.GetComponent<T>() != null && kvp.Value.enabled == true) {
					saveObjects.Add(kvp.Value);
				}
			}
		}

		// Only DishManager reports an empty result, logging every registered key and name; other
		// types with no matches silently write nothing.
		if(saveObjects.Count == 0 && typeof(T) == typeof(DishManager)) {
			string debug = string.Empty;
			foreach(KeyValuePair<int, SerializableBase> kvp in StandardControl.GetSerializeManager().SerializableObjects) {
				debug += kvp.Key + ": " + (kvp.Value != null ? kvp.Value.name : "null") + "\n";
			}

			Debug.LogWarning("Trying to save " + typeof(T) + " but no serializables where found!\n"
								+ debug);
			return;
		}
		
		foreach(SerializableBase saveObject in saveObjects) {
			saveObject.OnSerialize(writer);
		}
	}
	
	/// <summary>
	/// Writes every remaining enabled, not yet serialized object straight from the dictionary, in
	/// its enumeration order.
	/// </summary>
	private void SaveOther(SerializerBaseWriter writer) {
		foreach(KeyValuePair<int, SerializableBase> kvp in StandardControl.GetSerializeManager().SerializableObjects) {
			if(kvp.Value != null && kvp.Value.WasSerialized() == false && kvp.Value.enabled == true) {
				kvp.Value.OnSerialize(writer);
			}
		}
	}
	
	public static string GetSaveGameFilename(string name, bool temp) {
		// For name "Autosave" and temp true this gives the SaveGames directory plus
		// "/Autosave.tmp".
		return GetSaveGamesDirectory() + "/" + name + (temp ? ".tmp" : ".xml");
	}
	
	public static bool DoesSavegameExist(string name) {
		return System.IO.File.Exists(GetSaveGameFilename(name, false));
	}
	
	public void LoadGame(string name)
	{
		// A missing file logs an error and returns before anything in the scene is cleared.
		if(!DoesSavegameExist(name))
		{
			Debug.LogError("Could not load '" + GetSaveGameFilename(name, false) + "': File does not exist");
			return;
		}
		
		StandardControl.GetSerializeManager().CallOnPreDeserialize();
		
		StandardControl.GetSerializeManager().CallOnDeserializeListeners();
		
		// Destroy all items
		Control.GetSpeechPopup().ClearAll();

		// Ids are removed after the loop because removing dictionary entries while enumerating it
		// would throw.
		List<int> RemoveSerializables = new List<int>();

		foreach(KeyValuePair<int, SerializableBase> kvp in StandardControl.GetSerializeManager().SerializableObjects) {
			if(kvp.Value == null) {
				continue;
			} else if(kvp.Value.GetComponent<SerializableAgent>() != null) {
				kvp.Value.GetComponent<SerializableAgent>().OnPreDeserialize();
				Destroy(kvp.Value.gameObject);
				RemoveSerializables.Add(kvp.Key);
			}
		}
		
		foreach(int id in RemoveSerializables) {
			StandardControl.GetSerializeManager().SerializableObjects.Remove(id);
		}

		// Destroy remaining trinkets
		Control.ClearAll();
		
		CM.DestroyAllCoroutines();
		
		XmlReaderSettings settings = new XmlReaderSettings();
		settings.CloseInput = true;
		
		XmlReader xmlReader = XmlReader.Create(GetSaveGameFilename(name, false), settings);
		SerializerXmlReader reader = new SerializerXmlReader(xmlReader);
		
		// Both state blocks are read before the loop, which continues from wherever these reads
		// leave the reader.
		LoadSerializationState(reader, name);
		LoadGameState(reader);

		// Parse document
		while(xmlReader.Read())
		{
			// Parse start elements only
			if(xmlReader.IsStartElement() && xmlReader.Name != "Serializable")
			{
				SerializableBase targetSerializable = null;
				
				// Load
				string elementName = xmlReader.Name;
				bool isEmptyElement = xmlReader.IsEmptyElement;
				// Convert.ToInt32 of a null string returns 0, so a missing Id or Version becomes
				// 0.
				int id = Convert.ToInt32(xmlReader.GetAttribute("Id"));
				int version = Convert.ToInt32(xmlReader.GetAttribute("Version"));

				switch(elementName) {
				case "HandHeldObject":
				case "CollectableObject":
					targetSerializable = Control.GetItemManager().LoadItem(xmlReader);
					break;
				case "Player":
				case "Character":
				case "Chicken":
				case "Cow":
				case "Merchant":
				case "Zombie":
				case "Craftsman":
					targetSerializable = Control.GetCharacterManager().LoadCharacter(xmlReader);
					break;
				case "Soil":
					// Soil is handled entirely by the plant manager, so targetSerializable stays
					// null and OnDeserialize is not called here.
					Control.GetPlantManager().LoadSoil(reader, id, version);
					break;
				case "NormalPlant":
					targetSerializable = Control.GetPlantManager().LoadPlant(xmlReader);
				break;
				case "Fence":
					DebugUtil.Log(DebugType.Special);
					GameObject fence = (GameObject) Instantiate(Control.GetPrefabManager().Fence);
					targetSerializable = fence.GetComponent<SerializableAgent>();
					break;
				default:
					// This id was already registered, use the version from the agent
					if(id < 0 && StandardControl.GetSerializeManager().SerializableObjects.ContainsKey(id)) {
						// Only a negative id that is already registered is reused; any other
						// unknown element is logged and skipped.
						targetSerializable = StandardControl.GetSerializeManager().SerializableObjects[id];
					} else {
						Debug.LogError("Could not find deserialization behaviour for '" + elementName + "' (Id: " + id + ")");
					}
					break;
				}

				if(targetSerializable != null) {
					// A failing object is logged and a popup shown, but parsing continues with the
					// next element.
					try {
						targetSerializable.OnDeserialize(reader, id, version);	
					} catch(Exception e) {
						Debug.LogError("Error while loading <" + elementName + ">");
						Debug.LogException(e);
						Control.GetSpeechPopup().ShowTextbox(Language.Get("ERROR_LOADING"), 10.0f, Screen.height * 0.7f, Color.red, Color.white, true);
					}
				}
			
				// Skips the rest of a non-empty element so its children are not parsed as
				// top-level objects.
				if(!isEmptyElement && xmlReader.Name != "Serializable") {
					XmlHelper.ReadToEndElement(xmlReader, elementName, id);
				}
			}
		}
		
		reader.Close();
		
		CM.Start(OnDeserializationCompleteRoutine());
	}
	
	/// <summary>
	/// After three frames and a storage visual refresh, calls OnDeserializationComplete on each
	/// registered object while IsFinishingDeserialization is true.
	/// </summary>
	private IEnumerable OnDeserializationCompleteRoutine() {
		// Wait for three frames, update all storage visuals
		yield return null;
		yield return null;
		yield return null;
	
		BaseStorage.UpdateAllStorageVisuals();

		GameState.IsDeserializing = false;
		GameState.IsFinishingDeserialization = true;
		
		// A snapshot is iterated, and entries are re-checked for null, so callbacks that change
		// the registry or destroy objects do not break the loop.
		List<SerializableBase> baseAgents = new List<SerializableBase>();
		foreach(KeyValuePair<int, SerializableBase> serializable in StandardControl.GetSerializeManager().SerializableObjects) {
			if(serializable.Value != null) {
				baseAgents.Add(serializable.Value);
			}
		}
			
		for(int i = 0; i < baseAgents.Count; i++) {
			if(baseAgents[i] != null) {
				baseAgents[i].OnDeserializationComplete();
			}
		}
		
		GameState.IsFinishingDeserialization = false;
	}
	
	private void LoadSerializationState(SerializerBaseReader reader, string saveGameName) {
		// Without a SerializationState element, the id counter and current chapter are left
		// unchanged.
		if(!reader.ReadToFollowing("SerializationState")) {
			return;
		}
		
		StandardControl.GetSerializeManager().SetLastId(reader.ReadInt("LastId"));
		
		Control.GetStoryteller().LoadChapter(reader.ReadString("CurrentChapter"));
	}
	
	private void LoadGameState(SerializerBaseReader reader) {
		GameState.OnDeserialize(reader);
	}
}
