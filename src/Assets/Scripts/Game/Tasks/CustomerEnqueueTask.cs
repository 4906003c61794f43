/*
 * Places an NPC customer in the restaurant queue. The queue component is looked up on the object
 * named "Restaurant" when the task is built. All the work happens in OnTaskConsidered, which
 * always ends the task. If the queue is full, the customer walks two fixed points and is
 * destroyed; otherwise it walks to the slot that Enqueue returns.
 */
using UnityEngine;

public class CustomerEnqueueTask : BaseTask
{
    private RestaurantQueue Queue;

	public CustomerEnqueueTask(BaseCharacter owner)
        : base("Customer Enqueue", "Empty", owner, null)
	{
	    Queue = UnityEngine.GameObject.Find( "Restaurant" ).GetComponent<RestaurantQueue>();
	}

	public override void Perform(float timePassed)
	{
	}

	public override void UpdateEstimatedStates(ref UnityEngine.Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
	{

	}

    public override void OnTaskConsidered()
    {
        if (Queue.IsFull())
        {
            // The leave-and-destroy tasks are queued on the owner before this task aborts, so the
            // customer still acts after giving up.
            Owner.AddTask( new GotoTask( new UnityEngine.Vector3( 53, 0, 28 ), Owner ) );
            Owner.AddTask(new GotoTask(new UnityEngine.Vector3(16, 0, 28), Owner));
            Owner.AddTask( new DestroySelfTask( Owner ) );
            MarkAborted(false);
            return;
        }

        UnityEngine.Vector3 position = Queue.Enqueue(Owner.GetComponent<BaseNpc>());
        Owner.AddTask( new GotoTask( position, Owner ) );

        MarkFinished();
    }

    public static BaseTask CreateDeserialized(SerializerBaseReader reader, int version, BaseCharacter owner, bool createMarker)
    {
        return new CustomerEnqueueTask(owner);
    }
}
