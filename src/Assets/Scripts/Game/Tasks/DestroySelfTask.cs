/*
 * Destroys the owner's game object on the first Perform call; CustomerEnqueueTask uses it as the
 * last step for a customer leaving a full queue. Serialization writes nothing, and deserialization
 * simply rebuilds the task for the owner.
 */
using UnityEngine;

public class DestroySelfTask : BaseTask
{
	public DestroySelfTask(BaseCharacter owner)
        : base("Destroy Self", "Empty", owner, null)
	{
	}
	
	public override void Perform(float timePassed)
	{
        // No MarkFinished call follows; the task ends with the owner's removal, which Unity defers
        // until the end of the current frame.
        Object.Destroy(Owner.gameObject);
    }
	
	public override void UpdateEstimatedStates(ref UnityEngine.Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
	{
	}
    
    protected override void OnSerialize(SerializerBaseWriter writer)
    {
    }

    public static BaseTask CreateDeserialized(SerializerBaseReader reader, int version, BaseCharacter owner, bool createMarker)
    {
        return new DestroySelfTask(owner);
    }
}
