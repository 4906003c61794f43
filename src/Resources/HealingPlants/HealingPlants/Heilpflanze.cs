/*
 * Scythe-cut obstacle whose hit plays a weed impact sound and destroys the plant. The base class
 * reads the tool, icon, animation and duration overrides below.
 */
using UnityEngine;

public class Heilpflanze : EnvironmentObstacle {
	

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

		// A level-2 scythe puts a red healing plant in hand; any other tool destroys the plant and
		// shows a three-second speech line.
		if(Control.GetPlayer().HasTool(ItemType.ToolScytheLevel2))
		{
			Destroy();

			Control.GetPlayer().CreateObjectInHand(ItemType.HealingPlantRed);
		}
		else
		{
			Destroy();
			
			Control.GetSpeechPopup().ShowText(Language.Get("TEXT_PLAYER_DESTROYED_FINAL_PLANT"), Control.GetPlayer().gameObject, 3f);
		}

	}



	#endregion
}
