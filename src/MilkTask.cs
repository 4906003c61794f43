/*
 * Milks a cow from whichever side is nearer and hands the owner a milk item with an amount of 5.
 * OnTaskConsidered queues a walk to the grid cell beside the nearer flank and records that side.
 * OnTaskStarted aborts if the cow cannot be milked or the owner arrived too far away. Otherwise it
 * snaps the owner into the milking spot and drops the held object. Perform completes the milking
 * after more than 4 of elapsed time.
 */
using UnityEngine;

public class MilkTask : BaseTask {
	Cow TargetCow;
	/// <summary>
	/// Set by OnTaskConsidered. False means the cow's +right side, and true means its -right side.
	/// </summary>
	bool isMilkingFromTheLeft;
	
	public MilkTask(Cow target, BaseCharacter owner, bool createMarker=false) 
	: base("Milk", "Milk", owner, null) {
		TargetCow = target;
		if(createMarker)
			CreateMarker(Helper.GetGridPosition(TargetCow.transform.position));
		
	}
	
	public override void Perform (float timePassed) {
		// Nothing happens until more than 4 has elapsed. Milk is then created and picked up in the
		// same step, after the cow's OnMilked call.
		if(timePassed > 4) {
			MarkFinished();
			Owner.PlayAnimation("idle");
			TargetCow.GetComponent<Cow>().OnMilked();
			GameObject milk = Control.GetItemManager().CreateItem(ItemType.CowMilk);
			milk.GetComponent<Collectable>().Amount = 5;
			Owner.PickUpObject(milk.GetComponent<HandHeldObject>());
		}
	}
	
	public override void UpdateEstimatedStates (ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount) {
		estimatedPosition = TargetCow.transform.position;
		estimatedObjectInHand = ItemType.CowMilk;
		estimatedItemAmount = 5;
	}
	
	public override void OnTaskStarted () {
		if(!TargetCow.CanBeMilked()) {
			MarkAborted(false);
			return;
		}
		Vector3 sideVector = TargetCow.transform.right;
		if(isMilkingFromTheLeft)
			sideVector *= -1.0f;
		
		// The spot sits 1.9 units out along the chosen side. For example, with the cow at the
		// origin facing so that right is +x, and the owner standing at (1,0,0), the spot (1.9,0,0)
		// is 0.9 away and passes the 1.5 limit.
		Vector3 targetPos = TargetCow.transform.position + sideVector * 1.9f; 
		if(Vector3.Distance(targetPos, Owner.transform.position) > 1.5f) {
			MarkAborted(false);
			return;
		}
		
		Owner.transform.position = targetPos;
		Owner.PlayAnimation("milk");
		Owner.LookAt(TargetCow);
		
		// The held object is dropped here, which frees the hand for the milk picked up in Perform.
		Owner.DropObject();
	}
	
	public override void OnTaskConsidered () {
		Vector3 sideVectorLeft = Helper.GetGridPosition(TargetCow.transform.position + TargetCow.transform.right);
		Vector3 sideVectorRight = Helper.GetGridPosition(TargetCow.transform.position - TargetCow.transform.right);
		
		// Picks the nearer of the two flank cells. A tie selects the -right side.
		if(Vector3.Distance(sideVectorLeft, Owner.transform.position) < Vector3.Distance(sideVectorRight, Owner.transform.position)) {
			AddChild(new GotoTask(sideVectorLeft, Owner));
			isMilkingFromTheLeft = false;
		}
		else {
			AddChild(new GotoTask(sideVectorRight, Owner));
			isMilkingFromTheLeft = true;
		}
	}
	
	public Cow GetTargetCow() {
		return TargetCow;
	}
	
	public override bool IsEqual (BaseTask other) {
		return (other.GetType() == typeof(MilkTask)) && ((other as MilkTask).GetTargetCow() == GetTargetCow());
	}
}
