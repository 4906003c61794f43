/*
 * Cuts fully grown grass on a soil tile with a scythe. The constructor queues a GotoTask to a
 * neighbouring cell of the soil, chosen by Helper.GetNearestNeighbour from the owner's position
 * and weight. When started, the scythe animation plays from its beginning at double speed. During
 * Perform, after 0.7 of elapsed time a green grass item is created once and collected, and the
 * plant is harvested. The task finishes after 0.9, or at once if no scythe is in hand.
 */
using UnityEngine;

public class HarvestGrasTask : BaseTask {
	private Soil TargetSoil;
	private bool HasCreatedGras;
	/// <summary>
	/// The approach cell is fixed at construction and is not recomputed later.
	/// </summary>
	private Vector3 GotoPosition;
	
	public HarvestGrasTask(Soil targetSoil, BaseCharacter owner, bool createMarker=false) 
	: base("Harvest Gras", "ScrapPlant", owner, null) {
		TargetSoil = targetSoil;
		if(createMarker)
			CreateMarker(Helper.GetGridPosition(TargetSoil.transform.position));
		
		GotoPosition = Helper.GetNearestNeighbour(TargetSoil.transform.position, Owner.transform.position, Owner.GetCharacterWeight(), true);
		AddChild(new GotoTask(GotoPosition, Owner));
	}
	
	public Soil GetTargetSoil() {
		return TargetSoil;
	}
	
	public override ItemType GetIconItemType () {
		return ItemType.GrasGreen;
	}
	
	public override void OnTaskStarted () {
		Owner.LookAt(TargetSoil);
		
		Owner.StopCarryAnimation();
		
		Owner.GetAnimatedObject()["scythe"].speed = 2;
		// Resetting normalizedTime restarts the swing, even if a previous swing left the clip
		// mid-play.
		Owner.GetAnimatedObject()["scythe"].normalizedTime = 0;
		Owner.PlayAnimation("scythe", 0.1f);
	}
	
	public override void OnTaskFinished () {
		Owner.StartCarryAnimation();
		Owner.PlayAnimation("idle");
	}
	
	public override void Perform (float timePassed) {
		BasePlant plant = TargetSoil.GetPlant();
		// Both the plain and the golden scythe qualify. Any other item in hand ends the task
		// without cutting.
		if(Owner.GetObjectInHandType() != ItemType.Scythe && Owner.GetObjectInHandType() != ItemType.ScytheGolden) {
			MarkFinished();
			return;
		}
		
		if(timePassed > 0.7f && !HasCreatedGras) {
			// The flag guarantees a single grass item even though every later call also passes the
			// 0.7 threshold.
			HasCreatedGras = true;
			
			// Special plants
			if(plant != null && plant.GetComponent<GrasPlant>() != null) {
				NormalPlantData plantData = plant.GetComponent<NormalPlantData>();
				// A plant that is not fully grown or not harvestable is swung at but yields
				// nothing, and the task still finishes after 0.9.
				if(plant.GetComponent<NormalPlant>().IsFullyGrown() && plantData.CanBeHarvested) {
					if(Owner.GetObjectInHandType() == ItemType.Scythe || Owner.GetObjectInHandType() == ItemType.ScytheGolden) {
						GameObject grasItem = Control.GetItemManager().CreateItem(ItemType.GrasGreen);
						grasItem.transform.position = TargetSoil.transform.position;
						grasItem.GetComponent<CollectableObject>().Collect();
						plant.GetComponent<NormalPlant>().Harvest();
					}
				}
			}
		}
		
		if(timePassed > 0.9f)
			MarkFinished();
	}
	
	public override void UpdateEstimatedStates (ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount) {
		// Only the position is estimated. Perform never changes what the owner holds.
		estimatedPosition = TargetSoil.transform.position;
	}
	
	public override bool IsEqual (BaseTask other) {
		return (other.GetType() == typeof(HarvestGrasTask)) && ((other as HarvestGrasTask).GetTargetSoil() == GetTargetSoil());
	}
}
