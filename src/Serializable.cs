using UnityEngine;

// Base of the game's saved classes (characters, items, plants, buildings, story...).
// A Serializable on a game object with a SerializableAgent is written by the agent and shares its id;
// without an agent it is registered on its own under a fixed negative id of the scene.
public abstract class Serializable : SerializableBase
{
	// Writes the values of this serializable; the element around them is already open
	protected new abstract void OnSerialize(SerializerBaseWriter writer);
	
	// Reads what OnSerialize wrote
	protected new abstract void OnDeserialize(SerializerBaseReader reader, int id, int version);
	
	// Called before a savegame is loaded over the current world
	protected virtual void OnPreDeserialize() {
		// Nothing to let go of by default
	}
	
	public override int GetId() {
		SerializableAgent agent = GetComponent<SerializableAgent>();
		if(agent != null) {
			return agent.GetId();
		}
		return base.GetId();
	}
	
	protected override void WriteElement(SerializerBaseWriter writer) {
		writer.WriteStartElement(GetSerializationName(), new string[] {
			"Id", GetId().ToString(),
			"Version", GetSerializationVersion().ToString()
		});
		OnSerialize(writer);
		writer.WriteEndElement();
	}
	
	protected override void ReadElement(SerializerBaseReader reader, int id, int version) {
		OnDeserialize(reader, id, version);
	}
	
	internal override int CreateId(SerializeManager manager) {
		return manager.GetSceneId(this);
	}
	
	internal override void PrepareDeserialization() {
		OnPreDeserialize();
	}
	
	internal override bool IsRegisteredOnItsOwn() {
		return GetComponent<SerializableAgent>() == null;
	}
	
	// Used by the agent of this game object
	internal void SerializeValues(SerializerBaseWriter writer) {
		OnSerialize(writer);
	}
	
	internal void DeserializeValues(SerializerBaseReader reader, int id, int version) {
		OnDeserialize(reader, id, version);
	}
}
