/*
 * Axe-cut stump that works like Stone but yields wood: each hit with hitpoints at zero or above
 * plays a wood impact, spawns particles and adds wood, also reported to the chapter in the Woods
 * level. It reuses the hammer animation and requires a LootDropper on the same object.
 */
using UnityEngine;

[RequireComponent(typeof(LootDropper))]
public class Stump : EnvironmentObstacle {


	#region IHitableGameObject properties
	

	public override string GetTaskIconName() {
		return "Axe";
	}
	

	public override string GetAnimationName() {
		return "hammer";
	}


	protected override float GetDuration() {
		return 2f; // seconds per whole hit
	}


	protected override ItemType GetLevel1Item() {
		return ItemType.ToolAxeLevel1;
	}


	protected override ItemType GetLevel2Item() {
		return ItemType.ToolAxeLevel2;
	}


	protected override void OnGotHit() {
		Control.GetAudio().GetOneShotManager().PlayWoodImpact(transform.position);
		
		if(Hitpoints >= 0) {
			SpawnParticles();
		    // With an empty hand the null check fails, so the 1-wood branch runs; the level-2 axe
		    // gives 2.
		    if (Control.GetPlayer().ObjectInHand != null && Control.GetPlayer().ObjectInHand.ItemType == GetLevel2Item())
		    {
		        Control.GetPlayer().GetInventory().PutItem(ItemType.Wood, 2, true);

                if (Application.loadedLevelName == "Woods")
                {
                    (Control.GetStoryteller().CurrentChapter as WoodsChapter).AddItem(ItemType.Wood, 2);
                }
		    }
		    else
		    {
		        Control.GetPlayer().GetInventory().PutItem(ItemType.Wood, 1, true);

                if (Application.loadedLevelName == "Woods")
                {
                    (Control.GetStoryteller().CurrentChapter as WoodsChapter).AddItem(ItemType.Wood, 1);
                }
		    }

		}
		
		
		// Storage visuals are refreshed on every hit.
		BaseStorage.UpdateAllStorageVisuals();
	}


	#endregion

}
