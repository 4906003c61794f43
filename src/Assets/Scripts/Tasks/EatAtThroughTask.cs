/*
 * Lets an animal eat at a feeding trough. When the task is considered, it reserves a free feeding
 * position and adds a walk there. On start, it checks that the player has the trough's food and
 * that the animal stands on the position's grid cell, then it plays the eat animation. Once the
 * animal's feeding time is exceeded, it frees the position, takes one food item from the player's
 * inventory, refreshes storage visuals and sends the animal wandering. Failure paths hand the
 * reserved position back to the trough.
 */
using UnityEngine;

public class EatAtThroughTask : BaseTask
{
	private FeedingTrough Through;
	private FeedingPosition FeedingPosition;
	private BaseAnimal Animal;

	public EatAtThroughTask(FeedingTrough targetThrough, BaseCharacter owner, bool createMarker = false)
		: base("Eat at Through", "Empty", owner, null)
	{
		Through = targetThrough;
		Animal = owner.GetComponent<BaseAnimal>();
		if (createMarker)
		{
			CreateMarker(Helper.GetGridPosition(Through.transform.position));
		}
	}
	

	public override void Perform(float timePassed)
	{
		// Finishes only once timePassed exceeds the animal's feeding time; until then the eat
		// animation keeps running.
		if (timePassed > Animal.GetFeedingTime())
		{
			// I'm done
			Through.PushAvailablePosition(FeedingPosition);

			// take the food
			Control.GetPlayer().GetInventory().TakeItem(Through.FoodType, 1);
			BaseStorage.UpdateAllStorageVisuals();

			Animal.PlayAnimation("idle");
			Animal.OnFeedingSuccess();
			Animal.Wander();
			MarkFinished();
		}
	}
	
	public override void OnTaskConsidered()
	{
		// With no free position, the animal wanders and the task aborts before any walk is added.
		if (Through.IsPositionAvailable())
		{
			FeedingPosition = Through.PopAvailablePosition();
			AddChild(new GotoTask(FeedingPosition.transform.position, Owner));
		}
		else
		{
			Animal.Wander();
			MarkAborted(false);
		}
	}
	
	public override void OnTaskStarted()
	{
		// Null when OnTaskConsidered found no free position.
		if (FeedingPosition == null)
		{
			MarkAborted(false);
			return;
		}
		
		// Aborts if the player holds none of the food, or if the animal did not reach the
		// position's grid cell. The position is released, and the animal waits 1.5 seconds.
		if (Control.GetPlayer().GetInventory().GetAmount(Through.FoodType) == 0 ||
		    Helper.GetGridPosition(Owner.transform.position) != Helper.GetGridPosition(FeedingPosition.transform.position))
		{
			Through.PushAvailablePosition(FeedingPosition);
			Animal.OnFeedingFailure();
			Animal.Wait(1.5f);
			MarkAborted(false);
			return;
		}
		
		// I'm there
		Owner.LookAt(FeedingPosition.transform.position + FeedingPosition.transform.forward);
		Owner.PlayAnimation("eat");
	}

	public override void OnTaskAborted()
	{
		// Skips positions that the trough already counts as available.
		if (FeedingPosition != null && !FeedingPosition.IsAvailable)
		{
			Through.PushAvailablePosition(FeedingPosition);
		}
	}
	
	public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref  int estimatedItemAmount)
	{
		// Estimates with the trough's own position rather than the chosen feeding position.
		estimatedPosition = Through.transform.position;
	}
}
