/*
 * At the moment it starts, checks that the owner stands within 0.1 units of a target point and
 * aborts the given parent task if not. It always finishes inside OnTaskStarted, so Update never
 * reaches Perform.
 */
using UnityEngine;

public class CheckPositionTask : BaseTask
{
    private Vector3     TargetPosition;
    private BaseTask    Parent;

    public CheckPositionTask(Vector3 targetPosition, BaseTask parent, BaseCharacter owner) : base("CheckPosition", "Empty", owner)
    {
        TargetPosition = targetPosition;
        // Only the target's height is zeroed; the distance is measured in 3D, so the owner's
        // height counts. An owner at (1, 0.05, 1) against target (1, 0, 1) is 0.05 away and
        // passes.
        TargetPosition.y = 0;

        Parent = parent;
    }

    public override void OnTaskStarted()
    {
        if(Vector3.Distance(Owner.transform.position, TargetPosition) > 0.1f)
        {
            Debug.Log("Aborting because distance is " + Vector3.Distance(Owner.transform.position, TargetPosition));
            // Aborting the parent also aborts the parent's queued children.
            Parent.MarkAborted();
        }

        MarkFinished();
    }

    public override void Perform(float timePassed)
    {
    }

    public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
    {
        
    }

    public Vector3 GetTargetPosition()
    {
        return TargetPosition;
    }

    public override bool IsEqual(BaseTask other)
    {
        return other.GetType() == typeof(CheckPositionTask) && (other as CheckPositionTask).GetTargetPosition() == GetTargetPosition();
    }
}
