/*
 * Clicking queues a GotoSceneTask for this entrance. The inside and outside positions are the grid
 * cells one unit behind and in front of the entrance along its forward axis, with y set to 0.
 */
using UnityEngine;

public class SceneEntrance : MonoBehaviour {
	public string SceneName;
	public int EntranceNr = 0;
	
	void OnMouseDown() {
		if(GameState.Mode != GameMode.Normal) return;
		if(GameState.IsMouseDownUsed || GameState.IsMouseOverGui) return;
		
		GameState.MouseDownUsed();
		
		Control.GetPlayer().AddTask(
			new GotoSceneTask(this, Control.GetPlayer(), true),
			false, false);
	}
	
	
	
	public Vector3 GetInsidePosition() {
		Vector3 pos = Helper.GetGridPosition(transform.position - transform.forward);
		pos.y = 0;
		return pos;
	}
	
	public Vector3 GetOutsidePosition() {
		Vector3 pos = Helper.GetGridPosition(transform.position + transform.forward);
		pos.y = 0;
		return pos;
	}
}
