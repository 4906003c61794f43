/*
 * Scythe-cut weed obstacle. A hit only plays the weed impact sound and, in the Woods level, adds
 * one weed to the current chapter's tally; the inventory is not touched.
 */
using UnityEngine;

public class Weed : EnvironmentObstacle {
	
	#region IHitableGameObject properties
	
	public override string GetTaskIconName() {
		return "Scythe";
	}
	
	
	public override string GetAnimationName() {
		return "scythe";
	}
	
	
	protected override float GetDuration() {
		return 1.5f; // seconds per hit
	}
	
	
	protected override ItemType GetLevel1Item() {
		return ItemType.ToolScytheLevel1;
	}
	
	
	protected override ItemType GetLevel2Item() {
		return ItemType.ToolScytheLevel2;
	}
	
	
	protected override void OnGotHit() {
		Control.GetAudio().GetOneShotManager().PlayWeedImpact(transform.position);
		// The cast assumes the Woods level always runs a WoodsChapter.
		if (Application.loadedLevelName == "Woods")
			(Control.GetStoryteller().CurrentChapter as WoodsChapter).AddItem(ItemType.Weed, 1);
	}
	
	#endregion
}
