/*
 * Turns clicks on this object's collider into player commands: a left press, or a left release
 * while going in mouse direction, sends a move target, and a right press sends an interaction
 * point. Clicks already used, or made over the GUI, are ignored.
 */
using UnityEngine;

public class TerrainGotoListener : MonoBehaviour
{
    private void Update() {
		if(!GameState.IsMouseDownUsed
		&& !GameState.IsMouseOverGui) {

			// Click to move
			if(Input.GetMouseButtonDown(0) || GameState.IsGoingInMouseDirection && Input.GetMouseButtonUp(0)) {
				Vector3 TerrainHitPoint = GetTerrainHitPoint();
				
				// A missed raycast returns x as infinity, and this check filters that out.
				if(TerrainHitPoint.x != float.PositiveInfinity) {
					Control.GetPlayer().OnTerrainMouseDown(TerrainHitPoint);
				}
			}			
			
			// Right click interaction
			if(Input.GetMouseButtonDown(1)) {
				Vector3 TerrainHitPoint = GetTerrainHitPoint();
				
				if(TerrainHitPoint.x != float.PositiveInfinity) {
					Control.GetPlayer().OnTerrainRightClicked(TerrainHitPoint);
				}
			}
		}
	}
    
    private Vector3 GetTerrainHitPoint() {
		RaycastHit hit;
		// Casts only against this object's own collider.
		if(collider.Raycast(Control.GetCurrentCamera().ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity)) {
			return hit.point;
		}
		
		return new Vector3(Mathf.Infinity, 0.0f, 0.0f);
	}
}
