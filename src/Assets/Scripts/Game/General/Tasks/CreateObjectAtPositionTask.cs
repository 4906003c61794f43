/*
 * Spawns an item of a given type at a fixed position and finishes. The item is created in
 * OnTaskStarted, and because Update calls Perform right after starting, the task finishes in that
 * same Update. The type and position are saved and rebuilt through CreateDeserialized.
 */
using UnityEngine;

public class CreateObjectAtPositionTask : BaseTask {

    private ItemType TargetType;
    private Vector3 TargetPosition;

    public CreateObjectAtPositionTask(ItemType itemType, Vector3 position, BaseCharacter owner) :
        base("Create Object at Position", "PickUpObject", owner)
    {
        TargetType = itemType;
        TargetPosition = position;
    }

    public override void OnTaskStarted()
    {
        GameObject item = Control.GetItemManager().CreateItem(TargetType);
        item.transform.position = TargetPosition;
    }

    public override void Perform(float timePassed)
    {
        MarkFinished();
    }

    public ItemType GetTarget()
    {
        return TargetType;
    }

    /// <summary>
    /// The task's icon shows the type of item it creates.
    /// </summary>
    public override ItemType GetIconItemType()
    {
        return TargetType;
    }

    public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
    {
    }

    public override bool IsEqual(BaseTask other)
    {
        // Never equal to any task, including another creation of the same item.
        return false;
    }

	//No "Task", "Children" and "CurrentTask" element (these will be handled separately)
	protected override void OnSerialize (SerializerBaseWriter writer)
	{
        // Order matters: the type is read by name, but the position is read by ReadVector without
        // a name, right after it.
        writer.Write("TargetType", (int)TargetType);
        writer.Write("TargetPosition", TargetPosition);
	}

	public static BaseTask CreateDeserialized(SerializerBaseReader reader, int version, BaseCharacter owner, bool createMarker)
	{
        ItemType itemType = (ItemType)reader.ReadInt("TargetType");
        Vector3 position = reader.ReadVector();

        return new CreateObjectAtPositionTask(itemType, position, owner);
	}
}
