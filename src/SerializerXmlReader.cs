using UnityEngine;
using System.Xml;

// Reads a savegame from an XmlReader (see SerializerBaseWriter for the format).
// After reading a value the reader stays inside that value's element, so that the next
// ReadToFollowing finds the element right after it.
public class SerializerXmlReader : SerializerBaseReader
{
	private XmlReader Reader;
	
	public SerializerXmlReader(XmlReader reader) {
		Reader = reader;
	}
	
	public XmlReader GetReader() {
		return Reader;
	}
	
	public void Close() {
		Reader.Close();
	}
	
	public override bool ReadToFollowing(string name) {
		return Reader.ReadToFollowing(name);
	}
	
	public override string GetAttribute(string name) {
		// on the marker of a further serializable of an agent (Name, Version): its own attributes are on its element that follows
		if(Reader.NodeType == XmlNodeType.Element && Reader.Name == "Serializable" && Reader.GetAttribute(name) == null) {
			// Read steps past the marker and MoveToContent skips whitespace and comments, so the
			// reader lands on the element that holds the attributes.
			Reader.Read();
			Reader.MoveToContent();
		}
		return Reader.GetAttribute(name);
	}
	
	public override Vector3 ReadVector() {
		if(!MoveToElementWithAttribute("x")) {
			Debug.LogWarning("Savegame: no vector found");
			return Vector3.zero;
		}
		return new Vector3(ParseFloat(Reader.GetAttribute("x")), ParseFloat(Reader.GetAttribute("y")), ParseFloat(Reader.GetAttribute("z")));
	}
	
	public override Quaternion ReadQuaternion() {
		if(!MoveToElementWithAttribute("w")) {
			Debug.LogWarning("Savegame: no rotation found");
			return Quaternion.identity;
		}
		return new Quaternion(ParseFloat(Reader.GetAttribute("x")), ParseFloat(Reader.GetAttribute("y")),
			ParseFloat(Reader.GetAttribute("z")), ParseFloat(Reader.GetAttribute("w")));
	}
	
	protected override string ReadValue(string name) {
		// ReadToFollowing reads on before it compares, so when started on the element itself it
		// would skip to the next element of that name.
		bool isOnElement = Reader.NodeType == XmlNodeType.Element && Reader.Name == name;
		if(!isOnElement && !Reader.ReadToFollowing(name)) {
			return null;
		}
		// An empty element gives an empty string; null means only that no such element was found.
		if(Reader.IsEmptyElement || !Reader.Read()) {
			return string.Empty;
		}
		switch(Reader.NodeType) {
		case XmlNodeType.Text:
		case XmlNodeType.CDATA:
		case XmlNodeType.Whitespace:
		case XmlNodeType.SignificantWhitespace:
			return Reader.Value;
		// An element that holds child elements instead of text also reads as empty.
		default:
			return string.Empty;
		}
	}
	
	// The element the reader stands on if it has the attribute, else the next element that has it. The reader then
	// stands on that attribute (still inside the element), so that the next vector or rotation is looked for after it.
	private bool MoveToElementWithAttribute(string attribute) {
		while(Reader.NodeType != XmlNodeType.Element || Reader.GetAttribute(attribute) == null) {
			if(!Reader.Read()) {
				return false;
			}
		}
		return Reader.MoveToAttribute(attribute);
	}
}
