/*
 * Clickable, saved chair. A click sends the player to sit when the component is enabled, and
 * otherwise only to walk to its position. It saves no data beyond the base class, under the name
 * Chair, version 1.
 */
using UnityEngine;

[RequireComponent (typeof(MouseOverHighlight))]
public class Chair : Serializable {
	
	void OnMouseDown() {
		if(GameState.Mode != GameMode.Normal) return;
		if(GameState.IsMouseDownUsed || GameState.IsMouseOverGui) return;
		
		// check if enabled
		if(enabled) {
			// Disabling the component turns off sitting but leaves the chair clickable.
			Control.GetPlayer().AddTask(new SitTask(this, Control.GetPlayer(), true), false, false);
		}
		else {
			Control.GetPlayer().AddTask(new GotoTask(
				transform.position, Control.GetPlayer(), true, false), false, false);
		}
	}
	
	
	public override bool IsMainSerializable() {
		return true;
	}


	#region Serializable
	
	
	public override string GetSerializationName() {
		return "Chair";
	}
	
	
	public override int GetSerializationVersion() {
		return 1;
	}
	
	
	protected override void OnSerialize(SerializerBaseWriter writer) {
		// no extended data
	}
	
	protected override void OnDeserialize(SerializerBaseReader reader, int id, int version) {
		// no extended data
	}
	
	#endregion
}
