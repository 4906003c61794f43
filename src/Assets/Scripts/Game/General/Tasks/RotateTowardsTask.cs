/*
 * Turns the owner each frame toward a target rotation, given either as a Y angle or as a
 * quaternion. It finishes once the two are within 0.1 degrees.
 */
using UnityEngine;

public class RotateTowardsTask : BaseTask
{
    private Quaternion  Target;
    private float       MaxDegreesDelta;

    public RotateTowardsTask(float yAngle, float maxDegreesDelta, BaseCharacter owner) : base ("Rotate Towards", "Empty", owner)
    {
        // Only yaw is set, so the target is upright: a yAngle of 90 faces +X.
        Target              = Quaternion.Euler(0, yAngle, 0);
        MaxDegreesDelta     = maxDegreesDelta;
    }
    public RotateTowardsTask(Quaternion target, float maxDegreesDelta, BaseCharacter owner) : base ("Rotate Towards", "Empty", owner)
    {
        Target              = target;
        MaxDegreesDelta     = maxDegreesDelta;
    }

    public override void Perform(float timePassed)
    {
        if(Quaternion.Angle(Owner.transform.rotation, Target) < 0.1f)
        {
            MarkFinished();
        }
        else
        {
            // MaxDegreesDelta is a rate in degrees per second: at 90 with a deltaTime of 0.02, the
            // owner turns 1.8 degrees this frame.
            Owner.transform.rotation = Quaternion.RotateTowards(Owner.transform.rotation, Target, MaxDegreesDelta * GameState.deltaTime);
        }
    }

    public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
    {
    }
}
