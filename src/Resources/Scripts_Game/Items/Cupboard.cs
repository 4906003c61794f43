/*
 * Storage that hands out one configured item type. A click queues a TakeFromStorageTask, and Start
 * disables the component when that type has no prefab.
 */
using UnityEngine;

public class Cupboard : BaseStorage {
	
	public ItemType ItemType;
	
	
	void Start() {
		if(!Control.GetItemManager().HasPrefab(ItemType)) {
			Debug.LogError("Cupboard Item '" + ItemType + "' does not have a Prefab");
			enabled = false;
			return;
		}
	}
		
	
	void OnMouseDown() {
		if(GameState.Mode != GameMode.Normal) return;
		if(GameState.IsMouseDownUsed || GameState.IsMouseOverGui) return;
		
		Control.GetPlayer().AddTask(new TakeFromStorageTask(this, ItemType, Control.GetPlayer(), true), false, false);
	}
}
