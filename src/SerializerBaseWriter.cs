using UnityEngine;
using System.Globalization;

// Writes the named values of a savegame. Every value is an element of its own:
// numbers, bools and strings as its text, vectors and rotations as x/y/z(/w) attributes,
// references to other serializables as the id of the referenced object (-1 for none).
public abstract class SerializerBaseWriter
{
	// Opens an element; attributeNameValuePairs holds attribute name, value, name, value...
	public abstract void WriteStartElement(string name, params string[] attributeNameValuePairs);
	
	public abstract void WriteEndElement();
	
	// Writes an element holding one text value
	protected abstract void WriteValue(string name, string value);
	
	public void Write(string name, string value) {
		WriteValue(name, value == null ? string.Empty : value);
	}
	
	public void Write(string name, bool value) {
		WriteValue(name, value.ToString());
	}
	
	public void Write(string name, int value) {
		WriteValue(name, value.ToString(CultureInfo.InvariantCulture));
	}
	
	public void Write(string name, float value) {
		WriteValue(name, FormatFloat(value));
	}
	
	public void Write(string name, ItemType value) {
		Write(name, (int)value);
	}
	
	public void Write(string name, Vector3 value) {
		WriteStartElement(name, new string[] {
			"x", FormatFloat(value.x),
			"y", FormatFloat(value.y),
			"z", FormatFloat(value.z)
		});
		WriteEndElement();
	}
	
	public void Write(string name, Quaternion value) {
		WriteStartElement(name, new string[] {
			"x", FormatFloat(value.x),
			"y", FormatFloat(value.y),
			"z", FormatFloat(value.z),
			"w", FormatFloat(value.w)
		});
		WriteEndElement();
	}
	
	// A reference to another serializable (character, chair, plate...), read back with ReadSerializable
	public void Write(string name, SerializableBase value) {
		Write(name, value != null ? value.GetId() : -1);
	}
	
	// A reference to the serializable object (agent) of a game object
	public void Write(string name, GameObject value) {
		SerializableBase serializable = null;
		if(value != null) {
			serializable = value.GetComponent<SerializableAgent>();
			if(serializable == null) {
				serializable = value.GetComponent<SerializableBase>();
			}
		}
		Write(name, serializable);
	}
	
	protected static string FormatFloat(float value) {
		return value.ToString("R", CultureInfo.InvariantCulture);
	}
}
