/*
 * Makes a cow eat a fully grown grass plant in two timed phases. It walks to the plant first if
 * farther than 1.5 units. It checks growth both when considered and when started.
 */
using UnityEngine;

public class EatGrasTask : BaseTask
{
	private GrasPlant TargetPlant;
	bool GrasWasEaten;

	public EatGrasTask(GrasPlant targetPlant, BaseCharacter owner, bool createMarker = false)
		: base("Eat Gras", "Empty", owner, null)
	{
		TargetPlant = targetPlant;
		if (createMarker)
		{
			CreateMarker(Helper.GetGridPosition(TargetPlant.transform.position));
		}
	}
	
	public override void Perform(float timePassed)
	{
		
		// The flag makes sure Harvest runs once, after the first second.
		if (!GrasWasEaten)
		{
			if (timePassed > 1f)
			{
				// I'm done
				GrasWasEaten = true;
				TargetPlant.Harvest();
			}
		}
		else if (timePassed > 2f)
		{
			Owner.PlayAnimation("idle");
			Owner.GetComponent<Cow>().OnFinishedEating();
			MarkFinished();
		}
	}
	
	public override void OnTaskConsidered()
	{
		if (!TargetPlant.IsFullyGrown())
		{
			MarkAborted(false);
			return;
		}
		
		if (Vector3.Distance(Owner.transform.position, TargetPlant.transform.position) > 1.5f)
		{
			AddChild(new GotoTask(Helper.GetNearestNeighbour(TargetPlant.transform.position, Owner.transform.position, Owner.GetCharacterWeight()), Owner));
		}
	}
	
	public override void OnTaskStarted()
	{
		// The plant may have changed during the walk, so growth is checked again here.
		if (!TargetPlant.IsFullyGrown())
		{
			MarkAborted(false);
			return;
		}
		
		// I'm there
		Owner.LookAt(TargetPlant.gameObject);
		Owner.PlayAnimation("eat");
	}
	
	public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref  int estimatedItemAmount)
	{
		estimatedPosition = TargetPlant.transform.position;
	}
}
