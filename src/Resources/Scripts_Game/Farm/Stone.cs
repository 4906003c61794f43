/*
 * Hammer-breakable obstacle: each hit that leaves hitpoints at zero or above plays an impact,
 * spawns particles and adds stone to the inventory. In the Woods level the same amount is also
 * reported to the current chapter.
 */
using UnityEngine;

public class Stone : EnvironmentObstacle {



	#region IHitableGameObject properties


	public override string GetTaskIconName() {
		return "Hammer";
	}
	
	
	public override string GetAnimationName() {
		return "hammer";
	}


	protected override float GetDuration() {
		return 2f; // seconds per whole hit
	}


	protected override ItemType GetLevel1Item() {
		return ItemType.ToolHammerLevel1;
	}


	protected override ItemType GetLevel2Item() {
		return ItemType.ToolHammerLevel2;
	}


	protected override void OnGotHit() {
		Control.GetAudio().GetOneShotManager().PlayStoneImpact(transform.position);

		// Yield depends on the held tool: the level-2 hammer gives 2 stones per hit, anything else
		// gives 1.
		if(Hitpoints >= 0) {
			SpawnParticles();
            if (Control.GetPlayer().ObjectInHand.ItemType == GetLevel2Item())
            {
                Control.GetPlayer().GetInventory().PutItem(ItemType.Stone, 2, true);

                // The Woods chapter keeps its own item tally, so the amount is reported there as
                // well.
                if (Application.loadedLevelName == "Woods")
                {
                    (Control.GetStoryteller().CurrentChapter as WoodsChapter).AddItem(ItemType.Stone, 2);
                }
            }
            else
            {
                Control.GetPlayer().GetInventory().PutItem(ItemType.Stone, 1, true);

                if (Application.loadedLevelName == "Woods")
                {
                    (Control.GetStoryteller().CurrentChapter as WoodsChapter).AddItem(ItemType.Stone, 1);
                }
            }
		}
		
		
		// Runs after every hit, even one that yields nothing.
		BaseStorage.UpdateAllStorageVisuals();
	}


	#endregion
}
