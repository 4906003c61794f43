using UnityEngine;
using System;
using System.Xml;

// Stands in the savegame for an object created at run time (character, item, plant, soil, fence).
// It is registered under a positive id and writes all Serializables of its game object in one element:
//
//   <Character Id="5" Version="4" Gender="1">      main serializable: element name, version, attributes
//     ...values of the main serializable...
//     <Serializable Name="TaskQueue" Version="1" />  then for every other serializable a marker
//     <TaskQueue>...values...</TaskQueue>            and an element with its values
//   </Character>
//
// On loading, the manager that creates the object (ItemManager, CharacterManager, PlantManager)
// returns the agent, which takes the id from the savegame and hands the values to its serializables.
public class SerializableAgent : SerializableBase
{
	public override string GetSerializationName() {
		Serializable main = GetMainSerializable();
		return main != null ? main.GetSerializationName() : GetType().Name;
	}
	
	public override int GetSerializationVersion() {
		Serializable main = GetMainSerializable();
		return main != null ? main.GetSerializationVersion() : 0;
	}
	
	public void OnPreDeserialize() {
		foreach(Serializable serializable in GetComponents<Serializable>()) {
			serializable.PrepareDeserialization();
		}
	}
	
	public override void OnDeserializationComplete() {
		foreach(Serializable serializable in GetComponents<Serializable>()) {
			serializable.OnDeserializationComplete();
		}
	}
	
	internal override int CreateId(SerializeManager manager) {
		return manager.NextId();
	}
	
	internal override void PrepareDeserialization() {
		OnPreDeserialize();
	}
	
	protected override void WriteElement(SerializerBaseWriter writer) {
		Serializable main = GetMainSerializable();
		if(main == null) {
			Debug.LogWarning("'" + name + "' has a SerializableAgent but nothing to serialize");
			return;
		}
		
		writer.WriteStartElement(main.GetSerializationName(), new string[] {
			"Id", GetId().ToString(),
			"Version", main.GetSerializationVersion().ToString()
		});
		main.SerializeValues(writer);
		
		foreach(Serializable serializable in GetComponents<Serializable>()) {
			if(serializable == main) {
				continue;
			}
			writer.WriteStartElement("Serializable", new string[] {
				"Name", serializable.GetSerializationName(),
				"Version", serializable.GetSerializationVersion().ToString()
			});
			writer.WriteEndElement();
			
			writer.WriteStartElement(serializable.GetSerializationName());
			serializable.SerializeValues(writer);
			writer.WriteEndElement();
		}
		
		writer.WriteEndElement();
	}
	
	protected override void ReadElement(SerializerBaseReader reader, int id, int version) {
		SetId(id);
		
		Serializable main = GetMainSerializable();
		if(main == null) {
			Debug.LogWarning("'" + name + "' has a SerializableAgent but nothing to deserialize");
			return;
		}
		
		SerializerXmlReader xmlReader = reader as SerializerXmlReader;
		if(xmlReader == null) {
			main.DeserializeValues(reader, id, version);
			return;
		}
		
		// The reader stands on the start element of this agent
		XmlReader xml = xmlReader.GetReader();
		int depth = xml.Depth;
		bool isEmptyElement = xml.IsEmptyElement;
		
		main.DeserializeValues(reader, id, version);
		
		if(isEmptyElement) {
			return;
		}
		
		// Then the other serializables, each after its marker, up to the end element of this agent
		while(true) {
			while(!IsMarker(xml, depth + 1) && !(xml.NodeType == XmlNodeType.EndElement && xml.Depth == depth)) {
				if(!xml.Read()) {
					return;
				}
			}
			if(xml.NodeType == XmlNodeType.EndElement) {
				return;
			}
			
			string serializableName = xml.GetAttribute("Name");
			int serializableVersion = Convert.ToInt32(xml.GetAttribute("Version"));
			
			Serializable serializable = GetSerializable(serializableName, main);
			if(serializable != null) {
				serializable.DeserializeValues(reader, id, serializableVersion);
			} else {
				Debug.LogWarning("'" + name + "' (Id: " + id + ") has no serializable '" + serializableName + "' to load");
			}
			
			// Step off the marker if the serializable read nothing
			if(IsMarker(xml, depth + 1) && xml.GetAttribute("Name") == serializableName) {
				xml.Read();
			}
		}
	}
	
	private static bool IsMarker(XmlReader xml, int depth) {
		return xml.NodeType == XmlNodeType.Element && xml.Depth == depth && xml.Name == "Serializable";
	}
	
	private Serializable GetMainSerializable() {
		Serializable[] serializables = GetComponents<Serializable>();
		foreach(Serializable serializable in serializables) {
			if(serializable.IsMainSerializable()) {
				return serializable;
			}
		}
		return serializables.Length > 0 ? serializables[0] : null;
	}
	
	private Serializable GetSerializable(string serializationName, Serializable main) {
		foreach(Serializable serializable in GetComponents<Serializable>()) {
			if(serializable != main && serializable.GetSerializationName() == serializationName) {
				return serializable;
			}
		}
		return null;
	}
}
