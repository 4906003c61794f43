/*
 * Instantly sets the owner's position and rotation, then finishes. The target can be a full
 * position and rotation, or just X and Z at ground height. Position and rotation are saved and
 * rebuilt through CreateDeserialized.
 */
using UnityEngine;

public class TeleportTask : BaseTask {

    private Vector3 TargetPosition;
    private Quaternion TargetRotation;

    public TeleportTask(Vector3 targetPosition, Quaternion targetRotation,BaseCharacter owner) : base("Teleport Task", "Empty", owner)
    {
        TargetPosition = targetPosition;
        TargetRotation = targetRotation;
    }

    public TeleportTask(float x,float z, BaseCharacter owner) :base("Teleport Task","Empty",owner)
    {
        // The X/Z form places the owner at height 0 with the identity rotation.
        TargetPosition = new Vector3(x, 0, z);
        TargetRotation = Quaternion.identity;
    }

    public override void Perform(float timePassed)
    {
        Owner.transform.position = TargetPosition;
        Owner.transform.rotation = TargetRotation;

        MarkFinished();
    }

    public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
    {
    }

    //No "Task", "Children" and "CurrentTask" element (these will be handled separately)
    protected override void OnSerialize(SerializerBaseWriter writer)
    {
        writer.Write("TargetPosition", TargetPosition);
        writer.Write("TargetRotation", TargetRotation);
    }

    public static BaseTask CreateDeserialized(SerializerBaseReader reader, int version, BaseCharacter owner, bool createMarker)
    {
        // Read by position, not by name, so they must come in the same order OnSerialize writes
        // them: position first, then rotation.
        Vector3 targetPosition = reader.ReadVector();
        Quaternion targetRotation = reader.ReadQuaternion();

        return new TeleportTask(targetPosition, targetRotation, owner);
    }
}
