using UnityEngine;
using System.Xml;

// Writes a savegame into an XmlWriter (see SerializerBaseWriter for the format)
public class SerializerXmlWriter : SerializerBaseWriter
{
	private XmlWriter Writer;
	
	public SerializerXmlWriter(XmlWriter writer) {
		Writer = writer;
	}
	
	// For attributes of the element just opened (WriteAttributeString)
	public XmlWriter GetWriter() {
		return Writer;
	}
	
	public void OnSerializationStart() {
		Writer.WriteStartDocument();
	}
	
	// Finishes the document and closes the writer (and its file)
	public void OnSerializationEnd() {
		Writer.WriteEndDocument();
		Writer.Flush();
		Writer.Close();
	}
	
	public override void WriteStartElement(string name, params string[] attributeNameValuePairs) {
		Writer.WriteStartElement(name);
		for(int i = 0; i + 1 < attributeNameValuePairs.Length; i += 2) {
			Writer.WriteAttributeString(attributeNameValuePairs[i], attributeNameValuePairs[i + 1]);
		}
	}
	
	public override void WriteEndElement() {
		Writer.WriteEndElement();
	}
	
	protected override void WriteValue(string name, string value) {
		Writer.WriteStartElement(name);
		Writer.WriteString(value);
		// Always <Name></Name>, so that a reader finds a start and an end element
		Writer.WriteFullEndElement();
	}
}
