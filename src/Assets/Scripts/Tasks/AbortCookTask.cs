/*
 * Walks its owner to the spot one unit in front of an oven, then turns it to the oven and, when
 * the oven waits for any of its four ingredients, moves its cooking back one step. The constructor
 * adds two child tasks, one to go to that spot and one to check the position. Perform finishes the
 * task in a single call, whether or not a step was undone.
 */
using UnityEngine;

public class AbortCookTask : BaseTask 
{
	private Oven TargetOven;
	private Vector3 TargetPosition;

	public AbortCookTask(Oven targetOven, BaseCharacter owner, bool createMarker = false)
		: base("Abort Cook", "Cook", owner, null)
	{
		TargetOven = targetOven;
		if (createMarker)
		{
			CreateMarker(TargetOven.transform.position);
		}

		// transform.forward is unit length, so the stand spot is one unit in front of the oven.
		Vector3 standPosition = TargetOven.transform.position + TargetOven.transform.forward;
		
		AddChild(new GotoTask(standPosition, Owner));
		AddChild(new CheckPositionTask(standPosition, this, Owner));
	}

	public override void Perform(float timePassed)
	{
		Owner.LookAt(TargetOven);

		if (TargetOven.GetState() == Oven.CookingState.NeedIngredient1 ||
		    TargetOven.GetState() == Oven.CookingState.NeedIngredient2 ||
		    TargetOven.GetState() == Oven.CookingState.NeedIngredient3 ||
		    TargetOven.GetState() == Oven.CookingState.NeedIngredient4)
		{
			TargetOven.GotoPreviousCookingStep();
		}

		MarkFinished();
	}

	public Oven GetTargetOven()
	{
		return TargetOven;
	}

	/// <summary>
	/// For planning, the owner is predicted to end at the stand spot, and any collectable item it
	/// holds is predicted to be gone.
	/// </summary>
	public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref  int estimatedItemAmount)
	{
		estimatedPosition = TargetOven.transform.position + TargetOven.transform.forward;
		
		if (estimatedObjectInHand != ItemType.None && Item.IsCollectable(estimatedObjectInHand))
		{
			estimatedObjectInHand = ItemType.None;
		}
	}

	public override bool IsEqual(BaseTask other)
	{
		// Two abort tasks are equal only when they target the same oven.
		return other.GetType() == typeof(AbortCookTask) && (other as AbortCookTask).GetTargetOven() == GetTargetOven();
	}
}
