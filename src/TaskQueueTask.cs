/*
 * Task at the root of a character's queue: it changes no estimates and does no cleanup, and each
 * Perform records whether it has children before handing off to BaseTask.Perform.
 */
using UnityEngine;

public class TaskQueueTask : BaseTask
{
    private bool HasCalledIsEmpty = false;

    public TaskQueueTask (BaseCharacter owner, TaskQueue queue)
        : base("QueueTask", "Empty", owner, queue)
    {
    }

    public override void UpdateEstimatedStates (ref Vector3 estimatedPosition, 
        ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
    {

    }

    public override void Perform (float timePassed)
    {
        // The flag turns true on the first Perform with no children and is cleared as soon as
        // children exist again.
        if (GetChildren().Count > 0)
        {
            HasCalledIsEmpty = false;
        }
        else if (!HasCalledIsEmpty)
        {
            HasCalledIsEmpty = true;
        }
        base.Perform (timePassed);
    }

    public override void PerformCleanup ()
    {

    }
}
