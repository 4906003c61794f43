/*
 * A character task that walks next to a fence and wears its health down until the fence is gone.
 * When considered, it queues a walk to a neighbouring cell and a position check as children. Once
 * started, it faces the fence and plays the fight animation. Each Perform call then subtracts the
 * frame's delta time from the fence's health.
 */
using UnityEngine;

public class DestroyFenceTask : BaseTask
{
    private Fence Fence;
    
	public DestroyFenceTask(Fence fence, BaseCharacter owner, bool createMarker = false)
        : base("Destroy Fence", "Hammer", owner, null)
	{
		Fence = fence;

	    if (createMarker)
	    {
	        CreateMarker(Fence.transform.position);
	    }
	}
    
    public override void OnTaskConsidered()
    {
        if (Fence == null)
        {
            MarkAborted(false);
            return;
        }

        UnityEngine.Vector3 gotoPosition = Helper.GetNearestNeighbour(Fence.transform.position, Owner.transform.position, Owner.GetCharacterWeight(), true);

        AddChild(new GotoTask(gotoPosition, Owner));
        AddChild(new CheckPositionTask(gotoPosition, this, Owner));
    }

	public override void OnTaskStarted()
	{
        if (Fence == null)
	    {
	        MarkAborted(false);
	        return;
	    }

        Owner.LookAt(Fence.gameObject);
        Owner.PlayAnimation("fight", 0.1f);
	}

	public override void Perform(float timePassed)
	{
        float health = 0.0f;
        if (Fence != null)
        {
            health = Fence.GetHealth();
            // Health falls by one per unit of accumulated GameState time, so a fence at 3 health
            // lasts about 3 of those units.
            health -= GameState.deltaTime;
            Fence.SetHealth(health);
        }

        // A fence reference that has become null also ends the task as finished, not aborted.
        if(Fence == null || health <= 0)
        {
            MarkFinished();
        }
    }

	public override void UpdateEstimatedStates(ref UnityEngine.Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
	{
        estimatedPosition = Helper.GetGridPosition(Fence.transform.position);
    }

    public Fence GetFence()
    {
        return Fence;
    }

    public override bool IsEqual(BaseTask other)
    {
        return other.GetType() == typeof(DestroyFenceTask) && (other as DestroyFenceTask).GetFence() == GetFence();
    }
}
