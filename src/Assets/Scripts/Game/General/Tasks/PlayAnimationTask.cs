/*
 * Plays one named animation on the owner with a crossfade, then finishes within the same Perform
 * call. The animation name and crossfade time are saved by name and read back in
 * CreateDeserialized.
 */
using UnityEngine;

public class PlayAnimationTask : BaseTask
{
    private string Animation;
    private float CrossFadeTime;

    public PlayAnimationTask(string animation,
                             float crossFadeTime,
                             BaseCharacter owner)
        : base("Play Animation", "Empty", owner)
    {
        Animation        = animation;
        CrossFadeTime    = crossFadeTime;
    }

    public override void Perform(float timePassed)
    {
        // The animation is only started, not waited on, so the following task can begin while it
        // is still playing.
        Owner.PlayAnimation(Animation, CrossFadeTime);
        MarkFinished();
    }

    public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
    {
    }

    //No "Task", "Children" and "CurrentTask" element (these will be handled separately)
    protected override void OnSerialize(SerializerBaseWriter writer)
    {
        writer.Write("Animation", Animation);
        writer.Write("CrossFadeTime", CrossFadeTime);
    }

    /// <summary>
    /// Both values are read by the names written in OnSerialize.
    /// </summary>
    public static BaseTask CreateDeserialized(SerializerBaseReader reader, int version, BaseCharacter owner, bool createMarker)
    {
        string animation = reader.ReadString("Animation");
        float crossFadeTime = reader.ReadFloat("CrossFadeTime");

        return new PlayAnimationTask(animation, crossFadeTime, owner);
    }
}
