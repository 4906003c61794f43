/*
 * Base for storage objects that accepts no item type by default. Each put or take refreshes the
 * visuals of every ItemStorage in the scene. A put also plays the optional OnPut clip and a
 * punch-scale animation, which relies on the iTween set up in Start.
 */
using UnityEngine;

public class BaseStorage : MonoBehaviour {
	
	public AudioClip OnPut;
	
	void Start() {
		iTween.Init(gameObject);
	}
	
	
	public virtual bool CanTakeItemType(ItemType type) {
		return false;
	}
	
	
	
	#region Callbacks
	
	
	public static void UpdateAllStorageVisuals() {
		foreach(ItemStorage storage in FindSceneObjectsOfType(typeof(ItemStorage))) {
			storage.UpdateVisuals();
		}
	}
	
	public virtual void OnPutItem() {
		UpdateAllStorageVisuals();
		
		if(OnPut != null) {
			Control.GetAudio().PlayOneShot(OnPut, transform.position, 0.4f, false);
		}
		
		iTween.PunchScale(gameObject, new Vector3(0.3f, -0.4f, 0.3f), 1f);
	}
	
	
	public virtual void OnTakeItem() {
		UpdateAllStorageVisuals();
	}
	
	
	public virtual Vector3 GotoPositionOffset() {
		return new Vector3(0, 0, -1);
	}
	
	
	public virtual Vector3 GetPutItemPosition() {
		return transform.position;
	}
	
	#endregion
}
