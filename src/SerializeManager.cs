using UnityEngine;
using System.Collections.Generic;

// The registry of every serializable in the world under its savegame id (StandardControl.GetSerializeManager()).
// Agents (objects created at run time) get positive ids counted up from LastId, which the savegame keeps.
// Serializables of the scene without an agent get a fixed negative id from their place in the scene
// (GetSceneId), so that a savegame finds them again after the scene was built anew; a scene may also
// give them their id with SetId.
// Serializables in the world are picked up when the registry is used, and an agent takes the id
// from the savegame with SetId when it is loaded.
public class SerializeManager
{
	private const int FirstSceneId = 1000;
	private const uint SceneIdRange = 100000000;
	
	private Dictionary<int, SerializableBase> Objects = new Dictionary<int, SerializableBase>();
	
	private int LastId = 0;
	
	public Dictionary<int, SerializableBase> SerializableObjects {
		get {
			Refresh();
			return Objects;
		}
	}
	
	// The serializable registered under this id (the agent for objects created at run time), or null
	public SerializableBase GetRegisteredObject(int id) {
		SerializableBase serializable;
		if(!Objects.TryGetValue(id, out serializable) || serializable == null) {
			Refresh();
			Objects.TryGetValue(id, out serializable);
		}
		return serializable != null ? serializable : null;
	}
	
	public void Unregister(int id) {
		Objects.Remove(id);
	}
	
	public int GetLastId() {
		return LastId;
	}
	
	public void SetLastId(int lastId) {
		LastId = lastId;
	}
	
	// Before a savegame is written: every registered object is to be written once
	public void OnPreSerialize() {
		Refresh();
		foreach(SerializableBase serializable in Objects.Values) {
			if(serializable != null) {
				serializable.ResetSerialized();
			}
		}
	}
	
	// Before a savegame is loaded: the serializables of the scene let go of their state
	// (agents are told by the SavegameManager, which then destroys their objects)
	public void CallOnPreDeserialize() {
		Refresh();
		List<SerializableBase> sceneSerializables = new List<SerializableBase>();
		foreach(SerializableBase serializable in Objects.Values) {
			if(serializable != null && !(serializable is SerializableAgent)) {
				sceneSerializables.Add(serializable);
			}
		}
		foreach(SerializableBase serializable in sceneSerializables) {
			serializable.PrepareDeserialization();
		}
	}
	
	// Tells the game that a savegame is being loaded (GameState.IsDeserializing is what the game listens to)
	public void CallOnDeserializeListeners() {
		GameState.IsDeserializing = true;
	}
	
	internal int NextId() {
		LastId++;
		while(IsTakenByOther(LastId, null)) {
			LastId++;
		}
		return LastId;
	}
	
	internal void Register(SerializableBase serializable, int id) {
		SerializableBase current;
		int oldId = serializable.GetAssignedId();
		if(oldId != 0 && Objects.TryGetValue(oldId, out current) && ReferenceEquals(current, serializable)) {
			Objects.Remove(oldId);
		}
		
		if(IsTakenByOther(id, serializable)) {
			Debug.LogWarning("Serializable id " + id + " of '" + Objects[id].name + "' is taken over by '" + serializable.name + "'");
		}
		
		Objects[id] = serializable;
		serializable.SetAssignedId(id);
		
		if(id > LastId) {
			LastId = id;
		}
	}
	
	// A fixed negative id from the path of the serializable in the scene
	internal int GetSceneId(SerializableBase serializable) {
		uint hash = 2166136261;
		foreach(char c in GetScenePath(serializable)) {
			hash = (hash ^ c) * 16777619;
		}
		
		int id = -(FirstSceneId + (int)(hash % SceneIdRange));
		while(IsTakenByOther(id, serializable)) {
			id--;
		}
		return id;
	}
	
	private bool IsTakenByOther(int id, SerializableBase serializable) {
		SerializableBase current;
		return Objects.TryGetValue(id, out current) && current != null && !ReferenceEquals(current, serializable);
	}
	
	// Drops destroyed objects and registers the serializables that are new in the world
	private void Refresh() {
		List<int> destroyedIds = new List<int>();
		foreach(KeyValuePair<int, SerializableBase> kvp in Objects) {
			if(kvp.Value == null) {
				destroyedIds.Add(kvp.Key);
			}
		}
		foreach(int id in destroyedIds) {
			Objects.Remove(id);
		}
		
		foreach(Object found in Object.FindObjectsOfType(typeof(SerializableBase))) {
			SerializableBase serializable = found as SerializableBase;
			if(serializable == null) {
				continue;
			}
			
			int id = serializable.GetAssignedId();
			if(!serializable.IsRegisteredOnItsOwn()) {
				// Its agent stands for it
				SerializableBase current;
				if(id != 0 && Objects.TryGetValue(id, out current) && ReferenceEquals(current, serializable)) {
					Objects.Remove(id);
				}
				continue;
			}
			
			if(serializable.IsHandledByRegistry()) {
				continue;
			}
			
			if(id == 0 || IsTakenByOther(id, serializable)) {
				id = serializable.CreateId(this);
			}
			Register(serializable, id);
		}
	}
	
	private static string GetScenePath(SerializableBase serializable) {
		int index = 0;
		foreach(SerializableBase other in serializable.GetComponents<SerializableBase>()) {
			if(ReferenceEquals(other, serializable)) {
				break;
			}
			if(other.GetType() == serializable.GetType()) {
				index++;
			}
		}
		
		string path = serializable.GetType().Name + "#" + index;
		for(Transform transform = serializable.transform; transform != null; transform = transform.parent) {
			path = transform.name + "#" + GetSiblingIndex(transform) + "/" + path;
		}
		return path;
	}
	
	private static int GetSiblingIndex(Transform transform) {
		Transform parent = transform.parent;
		if(parent == null) {
			return 0;
		}
		for(int i = 0; i < parent.GetChildCount(); i++) {
			if(parent.GetChild(i) == transform) {
				return i;
			}
		}
		return 0;
	}
}
