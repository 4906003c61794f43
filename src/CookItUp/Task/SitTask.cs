/*
 * Sends a character to a chair's grid cell and, once there, turns it toward the chair's facing and
 * plays one of two sitting animations. The constructor queues a GotoTask and then a
 * CheckPositionTask toward that cell. Perform turns, animates and finishes in a single call. The
 * chair is saved as a serialized reference and looked up again on load; if it cannot be resolved,
 * no task is created.
 */
using System;
using UnityEngine;

public class SitTask : BaseTask
{
    private Chair TargetChair;

    public SitTask(Chair targetChair, BaseCharacter owner, bool createMarker = false) : base("Sit", "Sit", owner, null)
    {
        TargetChair = targetChair;

        if (createMarker)
        {
            // The marker is placed a little off the chair's grid cell: 0.15 along x and 0.43 up.
            CreateMarker(Helper.GetGridPosition(TargetChair.transform.position) + new Vector3(0.15f, 0.43f, 0f));
        }

        Vector3 targetPosition = Helper.GetGridPosition(TargetChair.transform.position);

        AddChild(new GotoTask(targetPosition, Owner));
        AddChild(new CheckPositionTask(targetPosition, this, Owner));
    }

    public Chair GetTargetChair()
    {
        return TargetChair;
    }

    public override void Perform(float timePassed)
    {
        // Aiming at a point one unit in front of the chair turns the owner roughly the way the
        // chair faces.
        Owner.transform.LookAt(TargetChair.transform.position + TargetChair.transform.forward);

        string animation = "sit1";
        // Each of the two animations has about even odds.
        if (UnityEngine.Random.Range(0f,1f) > 0.5f)
        {
            animation = "sit2";
        }

        Owner.PlayAnimation(animation, 0.1f);
        MarkFinished();
    }

    public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
    {
        estimatedPosition = TargetChair.transform.position;
    }

    public override bool IsEqual(BaseTask other)
    {
        return other.GetType() == typeof(SitTask) && (other as SitTask).GetTargetChair() == GetTargetChair();
    }
    protected override void OnSerialize(SerializerBaseWriter writer)
    {
        writer.Write("TargetChair", TargetChair.GetComponent<SerializableBase>());
    }

    public static BaseTask CreateDeserialized(SerializerBaseReader reader, int version, BaseCharacter owner, bool createMarker)
    {
        SerializableBase targetChairSerialized = StandardControl.GetSerializeManager().GetRegisteredObject(reader.ReadSerializable("TargetChair"));

        Chair targetChair = null;
        if (targetChairSerialized != null)
        {
            targetChair = targetChairSerialized.GetComponent<Chair>();
        }

        // Returns null instead of a task when the saved chair reference no longer resolves to a
        // Chair.
        return targetChair != null ? new SitTask(targetChair, owner, createMarker) : null;
    }
}
