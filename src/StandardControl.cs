using UnityEngine;

public static class StandardControl
{
	private static SerializeManager Manager = null;
	
	// The registry of all serializables (one for the whole run)
	public static SerializeManager GetSerializeManager() {
		if(Manager == null) {
			Manager = new SerializeManager();
		}
		return Manager;
	}
}
