/*
 * A hidden task that completes once the time value given to Perform exceeds its stored duration.
 * Only the duration is saved, and CreateDeserialized rebuilds the task from it for a given owner.
 */
using UnityEngine;

public class WaitTask : BaseTask
{
    private float Duration;

    public WaitTask(float duration, BaseCharacter owner) : base("Wait", "Empty", owner)
    {
        Duration = duration;
        isHidden = true;
    }

    public override void Perform(float timePassed)
    {
        // The comparison is strict, so with Duration 2 a call with 2.0 keeps waiting and 2.1
        // finishes.
        if(timePassed > Duration)
        {
            MarkFinished();
        }
    }

    public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
    {
    }

    //No "Task", "Children" and "CurrentTask" element (these will be handled separately)
    protected override void OnSerialize(SerializerBaseWriter writer)
    {
        writer.Write("Duration", Duration);
    }

    public static BaseTask CreateDeserialized(SerializerBaseReader reader, int version, BaseCharacter owner, bool createMarker)
    {
        // The key must match the one written in OnSerialize.
        float duration = reader.ReadFloat("Duration");

        return new WaitTask(duration, owner);
    }
}
