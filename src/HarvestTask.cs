/*
 * Harvests the plant on a soil tile, either by hand or into a held crate. By default the
 * constructor queues a GotoTask to the soil's grid cell, followed by a CheckPositionTask for this
 * task. Perform waits 0.15 of elapsed time before acting, then finishes after a single attempt,
 * whether or not anything was harvested. UpdateEstimatedStates predicts the held item, so later
 * tasks can plan with it.
 */
using UnityEngine;

public class HarvestTask : BaseTask {
	private Soil TargetSoil;
	
	public HarvestTask(Soil targetSoil, BaseCharacter owner, bool createMarker=false, bool gotoPlant=true) 
	: base("Harvest", "Use", owner, null) {
		TargetSoil = targetSoil;
		if(createMarker)
			CreateMarker(Helper.GetGridPosition(TargetSoil.transform.position));
		
		if(gotoPlant) {
			Vector3 gotoPosition = Helper.GetGridPosition(TargetSoil.transform.position);
			AddChild(new GotoTask(gotoPosition, Owner));
			// The position check is queued after the walk, so it runs once the owner should be
			// standing on the cell.
			AddChild(new CheckPositionTask(gotoPosition, this, Owner));
		}
	}
	
	public Soil GetTargetSoil() {
		return TargetSoil;
	}
	
	/// <summary>
	/// Maps the plant's type to its item type for the icon. An empty soil shows ItemType.None.
	/// </summary>
	public override ItemType GetIconItemType () {
		if(TargetSoil.GetPlant() != null) {
			PlantType plantType = TargetSoil.GetPlant().GetComponent<NormalPlantData>().Type;
			return Control.GetPlantManager().GetItemTypeFromPlantType(plantType);
		} else
			return ItemType.None;
	}
	
	public override void Perform (float timePassed) {
		BasePlant plant = TargetSoil.GetPlant();
		// Holding anything other than a crate, or finding the soil empty, ends the task without a
		// harvest.
		if((Owner.ObjectInHand != null && Owner.ObjectInHand.GetComponent<Crate>() == null) || plant == null) {
			MarkFinished();
			return;
		}
		
		if(timePassed < 0.15f)
			return;
			

		// Normal plants
		if(plant.GetComponent<NormalPlant>() != null) {
			NormalPlantData plantData = plant.GetComponent<NormalPlantData>();
			if(plant.GetComponent<NormalPlant>().IsFullyGrown() && plantData.CanBeHarvested) {
				// An empty hand receives a newly created item of the plant's harvest type.
				if(Owner.ObjectInHand == null) {
					// Hand-pick:
					GameObject item = Control.GetItemManager().CreateItem(Control.GetPlantManager().GetItemTypeFromPlantType(plantData.Type));
					Owner.PickUpObject(item.GetComponent<HandHeldObject>());
					plant.GetComponent<NormalPlant>().Harvest();
				}
				else {
					// Collect into crate:
					Crate usedCrate = Owner.ObjectInHand.GetComponent<Crate>();
					// The plant is only harvested if the crate accepts the item. A refused item
					// leaves the plant standing, and the task still finishes.
					if(usedCrate.HarvestPlant(Control.GetPlantManager().GetItemTypeFromPlantType(plantData.Type)))
						plant.GetComponent<NormalPlant>().Harvest();
				}
			}
		}
		
		MarkFinished();
	}
	
	public override void UpdateEstimatedStates (ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount) {
		estimatedPosition = TargetSoil.transform.position;
		// The estimate for the hand changes only when the owner is not expected to hold a crate.
		// In that case a single harvested item is predicted.
		if(estimatedObjectInHand != ItemType.Crate && TargetSoil.GetPlant() != null) {
			estimatedObjectInHand = Control.GetPlantManager().GetItemTypeFromPlantType(TargetSoil.GetPlant().GetComponent<NormalPlantData>().Type);
			estimatedItemAmount = 1;
		}
	}
	
	public override bool IsEqual (BaseTask other) {
		return (other.GetType() == typeof(HarvestTask)) && ((other as HarvestTask).GetTargetSoil() == GetTargetSoil());
	}
}
