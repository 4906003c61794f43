/*
 * Removes whatever the owner holds in a single step: OnTaskStarted destroys the object and
 * finishes at once, which leaves Perform nothing to do.
 */
using UnityEngine;

public class DestroyObjectInHandTask : BaseTask
{
    private ItemType ObjectType;
    
    public DestroyObjectInHandTask(BaseCharacter owner)
        : base("Destroy Object in Hand", "DropObject", owner, null)
    {
        // The type is captured from the owner's estimated hand at construction, so the icon still
        // shows the item after it is gone.
        ObjectType = Owner.EstimatedObjectInHand;
    }

    public override void OnTaskStarted()
    {
        Owner.DestroyObjectInHand();
        MarkFinished();
    }

    public override ItemType GetIconItemType()
    {
        return ObjectType;
    }

    public override void Perform(float timePassed)
    {
        
    }
    
    public override void UpdateEstimatedStates(ref UnityEngine.Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
    {
        // Tasks planned after this one see an empty hand.
        estimatedObjectInHand = ItemType.Unknown;
    }
}
