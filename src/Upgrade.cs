/*
 * Switches a set of objects and scripts between a base state and an upgraded state, and saves that
 * state. Each change to WasUpgraded re-applies the whole state: objects are shown or hidden along
 * with their pathfinding blocks and reserved spots, scripts are enabled or disabled, and storage
 * visuals refresh. An upgrade first applies its required upgrade from the upgrade database if that
 * one is not applied yet, so chains resolve recursively. A loaded state is held until
 * deserialization completes and is then applied through the same upgrade and downgrade calls.
 */
using UnityEngine;

/// <summary>
/// Pairs an object with an upgrade id; the object is hidden when this upgrade is applied while the
/// named upgrade has also been applied.
/// </summary>
[System.Serializable]
public class UpgradeException {
	public GameObject GameObject;
	public string UpgradeId;
}

public class Upgrade : Serializable {
	public GameObject[] HideObjectsOnUpgrade;
	public GameObject[] ShowObjectsOnUpgrade;
	public UpgradeException[] DontShowObjectsOnOtherUpgrade;

	public MonoBehaviour[] DisableScriptsOnUpgrade;
	public MonoBehaviour[] EnableScriptsOnUpgrade;
	
	private bool WasUpgraded = false;
	/// <summary>
	/// Holds the loaded flag so that the state is applied in OnDeserializationComplete and not
	/// while reading.
	/// </summary>
	private bool DeserializeUpgrade = false;
	
	private void Start() {
		// Applies the starting state; while not upgraded, the Show objects are hidden and the Hide
		// objects are visible.
		OnWasUpgradedChanged();
	}
	
	private void Update() {
		if(GameState.DeveloperMode) {
			if(Input.GetKeyDown(KeyCode.U)) {
				OnWasUpgradedChanged();
			
				// Shift+U forces the upgraded state, and plain U toggles it.
				if(Input.GetKey(KeyCode.LeftShift)) {
					SetWasUpgraded(true);
				} else {
					SetWasUpgraded(!WasUpgraded);
				}
			}
		}
	}
	
	public void OnDowngrade() {
		SetWasUpgraded(false);
	}

	public void OnUpgrade() {
		UpgradeData data = Control.GetUpgradeDatabase().GetEntry(this);

		// Checked only when not yet upgraded; an empty RequiresUpgrade means there is no
		// prerequisite.
		if(!WasUpgraded && data != null && data.RequiresUpgrade != string.Empty) {
			UpgradeData requireUpgrade = Control.GetUpgradeDatabase().GetEntry(data.RequiresUpgrade);
			
			if(requireUpgrade.Upgrade.GetWasUpgraded() == false) {
				// Going through OnUpgrade lets the prerequisite pull in its own prerequisite in
				// turn.
				Control.GetUpgradeDatabase().GetEntry(data.RequiresUpgrade).Upgrade.OnUpgrade();
			}
		}
	
		SetWasUpgraded(true);
	}
	
	public bool GetWasUpgraded() {
		return WasUpgraded;
	}
	
	public void SetWasUpgraded(bool wasUpgraded) {
		WasUpgraded = wasUpgraded;
		
		OnWasUpgradedChanged();
	}
	
	private void OnWasUpgradedChanged() {
		if(WasUpgraded) {
			// An object in both lists ends up visible in either state, because in each branch the
			// call that shows it runs last.
			SetGameObjectsVisibility(HideObjectsOnUpgrade, false);
			SetGameObjectsVisibility(ShowObjectsOnUpgrade, true);
			
			// Exception objects are hidden only here; the base-state branch leaves them as they
			// are.
			HideExceptions();
			
			SetScriptsEnabled(DisableScriptsOnUpgrade, false);
			SetScriptsEnabled(EnableScriptsOnUpgrade, true);
		} else {
			SetGameObjectsVisibility(ShowObjectsOnUpgrade, false);
			SetGameObjectsVisibility(HideObjectsOnUpgrade, true);

			SetScriptsEnabled(EnableScriptsOnUpgrade, false);
			SetScriptsEnabled(DisableScriptsOnUpgrade, true);
		}

		// Storage visuals refresh after every state change.
		BaseStorage.UpdateAllStorageVisuals();
	}
	
	private void HideExceptions() {
		foreach(UpgradeException e in DontShowObjectsOnOtherUpgrade) {
			if(Control.GetUpgradeDatabase().WasUpgraded(e.UpgradeId)) {
				SetGameObjectVisibility(e.GameObject, false);
			}
		}
	}
	
	private void SetGameObjectsVisibility(GameObject[] list, bool visibility) {
		foreach(GameObject go in list) {
			SetGameObjectVisibility(go, visibility);
		}
	}
	
	/// <summary>
	/// Along with visibility, this adds or removes the object's pathfinding blocking and reserved
	/// spot; blocking objects are added as Designated.
	/// </summary>
	private void SetGameObjectVisibility(GameObject go, bool visibility) {
		// Blocking stuff
		if(go.GetComponent<BlockingAreaObject>() != null) {
			if(visibility) {
				go.GetComponent<BlockingAreaObject>().AddBlocking();
			} else {
				go.GetComponent<BlockingAreaObject>().RemoveBlocking();
			}
		}
		
		if(go.GetComponent<BlockingObject>() != null) {
			if(visibility) {
				go.GetComponent<BlockingObject>().AddBlocking(AStar.BlockingType.Designated);
			} else {
				go.GetComponent<BlockingObject>().RemoveBlocking();
			}
		}
		
		if(go.GetComponent<ReserveSpot>() != null) {
			if(visibility) {
				go.GetComponent<ReserveSpot>().AddReserve();
			} else {
				go.GetComponent<ReserveSpot>().RemoveReserve();
			}
		}
		
		// Visibility
		Helper.SetVisibilityRecursively(go, visibility);
		
		// Colliders
		Helper.SetColliderEnabledRecursively(go, visibility);
	}
	
	private void SetScriptsEnabled(MonoBehaviour[] list, bool enabled) {
		foreach(MonoBehaviour mono in list) {
			mono.enabled = enabled;
		}
	}
	
	public override bool IsMainSerializable ()
	{
		return true;
	}
	
	public override string GetSerializationName ()
	{
		return "Upgrade";
	}
	
	public override int GetSerializationVersion ()
	{
		return 1;
	}
	
	protected override void OnSerialize (SerializerBaseWriter writer)
	{
		// Only WasUpgraded is written, under that key, for version 1.
		writer.Write("WasUpgraded", WasUpgraded);
	}
	
	protected override void OnDeserialize (SerializerBaseReader reader, int id, int version)
	{
		DeserializeUpgrade = reader.ReadBool("WasUpgraded");
	}
	
	public override void OnDeserializationComplete ()
	{
		if(DeserializeUpgrade) {
			// OnUpgrade also applies the prerequisites again, and OnDowngrade applies the base
			// state.
			OnUpgrade();
		} else {
			OnDowngrade();
		}
	}
}
