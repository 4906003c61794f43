using UnityEngine;
using System.Xml;

public static class XmlHelper
{
	// Moves the reader to the end element of the element 'name' it stands on or is inside of
	// (elements of the same name nested inside are skipped). id only names the element in warnings.
	public static void ReadToEndElement(XmlReader reader, string name, int id) {
		if(reader.NodeType == XmlNodeType.Element && reader.Name == name) {
			if(reader.IsEmptyElement) {
				return;
			}
			int depth = reader.Depth;
			while(reader.Read()) {
				if(reader.NodeType == XmlNodeType.EndElement && reader.Depth == depth) {
					return;
				}
			}
		} else {
			int nested = 0;
			do {
				if(reader.Name == name) {
					if(reader.NodeType == XmlNodeType.EndElement) {
						if(nested == 0) {
							return;
						}
						nested--;
					} else if(reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement) {
						nested++;
					}
				}
			} while(reader.Read());
		}
		Debug.LogWarning("Savegame: reached the end while looking for the end of <" + name + "> (Id: " + id + ")");
	}
}
