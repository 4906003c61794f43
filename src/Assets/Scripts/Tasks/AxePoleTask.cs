/*
 * Has the owner chop a fence pole with an axe held in hand. When the task is considered it queues
 * a walk to a cell next to the pole; on start it faces the pole and aborts unless an axe is held.
 * Perform reports progress until the axe's chop time has passed, then adds one wooden stick to the
 * inventory and destroys the pole's parent fence.
 */
using UnityEngine;

public class AxePoleTask : BaseTask 
{
	private FencePole Pole;
	private Axe Axe;

	public AxePoleTask(FencePole pole, BaseCharacter owner, bool createMarker = false)
		: base("Axe Pole", "Axe", owner, null)
	{
		Pole = pole;
		if (createMarker)
		{
			CreateMarker(Pole.transform.position);
		}
	}

	public override void OnTaskConsidered()
	{
		// The child walk task runs before this task starts, so chopping begins beside the pole.
		AddChild(new GotoTask(Helper.GetNearestNeighbour(Pole.transform.position, Owner.transform.position, Owner.GetCharacterWeight()), Owner));
	}

	public override void OnTaskStarted()
	{
		Owner.LookAt(Pole.gameObject);
		SetMarkerVisibility(false);

		// check if the player still has the axe in its hand
		if (Control.GetPlayer().ObjectInHand != null && (Owner.ObjectInHand.ItemType == ItemType.Axe || Owner.ObjectInHand.ItemType == ItemType.Axe_I))
		{
			Axe = Owner.ObjectInHand.GetComponent<Axe>();
		}
		else
		{
			Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.Cross, ItemType.Axe, Owner.gameObject);
			MarkAborted(false);
			return;
		}

		// Playing the hammer clip at double speed gives the chop motion.
		Owner.GetAnimatedObject()["hammer"].speed = 2;

		// play animations (same as when building)
		Owner.PlayAnimation("hammer");
		Owner.StopCarryAnimation();
	}

	public override void Perform(float timePassed)
	{
		// With TimeNeededToChop of 4 and timePassed of 1, progress is 0.25; from 4 onward the chop
		// completes.
		if (Axe != null && timePassed < Axe.TimeNeededToChop)
		{
			SetTaskProgress(timePassed / Axe.TimeNeededToChop);
			return;
		}
		
		// The fence is found on the pole's parent transform, so the whole fence is removed.
		Fence fence = Pole.transform.parent.GetComponent<Fence>();
		Owner.GetInventory().PutItem(ItemType.WoodenStick, 1, true);
		fence.Destroy();
		MarkFinished();

		Owner.StartCarryAnimation();
	}

	public override void OnEvent(string name)
	{
		if (name == "hit")
		{
			Control.GetAudio().GetOneShotManager().PlayWoodImpact(Owner.transform.position);
		}
	}

	public override void OnTaskFinished()
	{
		Owner.PlayAnimation("idle");
	}
	
	public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref  int estimatedItemAmount)
	{
		estimatedPosition = Helper.GetGridPosition(Pole.transform.position);
	}

	public override void OnTaskAborted()
	{

	}

	public FencePole GetPole()
	{
		return Pole;
	}

	public override bool IsEqual(BaseTask other)
	{
		// Tasks count as equal when both are AxePoleTask and target the same pole.
		return other.GetType() == typeof(AxePoleTask) && (other as AxePoleTask).GetPole() == GetPole();
	}
}
