using UnityEngine;
using System.Globalization;

// Reads the values written by a SerializerBaseWriter. ReadX(name) reads the value of the element
// with that name (the current one or the next one), ReadVector/ReadQuaternion the current or next
// vector/rotation element.
public abstract class SerializerBaseReader
{
	public abstract bool ReadToFollowing(string name);
	
	// Attribute of the element the reader stands on (null when it has none)
	public abstract string GetAttribute(string name);
	
	public abstract Vector3 ReadVector();
	
	public abstract Quaternion ReadQuaternion();
	
	// The text of the element with this name; null when there is no such element
	protected abstract string ReadValue(string name);
	
	public string ReadString(string name) {
		string value = Read(name);
		return value == null ? string.Empty : value;
	}
	
	public bool ReadBool(string name) {
		string value = Read(name);
		bool result;
		return value != null && bool.TryParse(value.Trim(), out result) && result;
	}
	
	public int ReadInt(string name) {
		return ParseInt(Read(name), 0);
	}
	
	public float ReadFloat(string name) {
		return ParseFloat(Read(name));
	}
	
	public ItemType ReadItem(string name) {
		return (ItemType)ReadInt(name);
	}
	
	// The id of a referenced serializable, -1 for none; resolve it with GetSerializeManager().GetRegisteredObject
	public int ReadSerializable(string name) {
		return ParseInt(Read(name), -1);
	}
	
	protected static float ParseFloat(string value) {
		float result;
		if(value != null && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result)) {
			return result;
		}
		return 0.0f;
	}
	
	private static int ParseInt(string value, int defaultValue) {
		int result;
		if(value != null && int.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result)) {
			return result;
		}
		return defaultValue;
	}
	
	private string Read(string name) {
		string value = ReadValue(name);
		if(value == null) {
			Debug.LogWarning("Savegame: no element '" + name + "' found");
		}
		return value;
	}
}
