using UnityEngine;

// A component that takes part in savegames. The SavegameManager talks to every registered
// serializable through this class: a Serializable (base of the game's saved classes) that stands
// on its own in the scene, or a SerializableAgent that stands for an object created at run time
// (characters, items, plants, soil) and writes all the Serializables of its game object.
//
// The entry points called by the SavegameManager (OnSerialize, OnDeserialize) are public here and
// pass on to WriteElement/ReadElement; Serializable declares the protected OnSerialize/OnDeserialize
// that the game classes override.
public abstract class SerializableBase : MonoBehaviour
{
	// 0 = no id yet. Positive ids are counted up from the manager's LastId (agents),
	// negative ids are fixed ids of scene objects.
	private int Id = 0;
	
	// Set to this component once the registry has taken care of it (registered, and maybe unregistered
	// later); a copy made by Instantiate holds another reference and so counts as new.
	private SerializableBase RegisteredComponent = null;
	
	private bool Serialized = false;
	
	public abstract string GetSerializationName();
	
	public abstract int GetSerializationVersion();
	
	// The main serializable of a game object names the element of its agent and writes its attributes
	public virtual bool IsMainSerializable() {
		return false;
	}
	
	// Called on every registered serializable once all elements of a savegame were read,
	// when references (ids) to other objects can be resolved.
	public virtual void OnDeserializationComplete() {
		// Nothing is left open by default
	}
	
	public virtual int GetId() {
		if(Id == 0) {
			Id = CreateId(StandardControl.GetSerializeManager());
		}
		return Id;
	}
	
	// Registers this serializable under the given id (e.g. the id read from a savegame)
	public void SetId(int id) {
		StandardControl.GetSerializeManager().Register(this, id);
	}
	
	public bool WasSerialized() {
		return Serialized;
	}
	
	public void OnSerialize(SerializerBaseWriter writer) {
		Serialized = true;
		WriteElement(writer);
	}
	
	public void OnDeserialize(SerializerBaseReader reader, int id, int version) {
		ReadElement(reader, id, version);
	}
	
	// Writes the whole element of this serializable: <Name Id=".." Version="..">...</Name>
	protected abstract void WriteElement(SerializerBaseWriter writer);
	
	// Reads the element written by WriteElement; the reader stands on its start element
	protected abstract void ReadElement(SerializerBaseReader reader, int id, int version);
	
	// A new id for this serializable
	internal abstract int CreateId(SerializeManager manager);
	
	// Called before a savegame is loaded over the current world
	internal abstract void PrepareDeserialization();
	
	// False when another component (the agent) is registered for this game object
	internal virtual bool IsRegisteredOnItsOwn() {
		return true;
	}
	
	internal int GetAssignedId() {
		return Id;
	}
	
	internal void SetAssignedId(int id) {
		Id = id;
		RegisteredComponent = this;
	}
	
	internal bool IsHandledByRegistry() {
		return ReferenceEquals(RegisteredComponent, this);
	}
	
	internal void ResetSerialized() {
		Serialized = false;
	}
}
