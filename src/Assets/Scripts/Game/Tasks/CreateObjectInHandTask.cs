/// <summary>
/// Gives the owner an item in hand. When the owner is the player and the item is a SilverShovel,
/// Hammer, GoldenAxe or GoldenShovel the player does not yet have, OnTaskStarted skips the direct
/// creation. Perform then runs a two-second reveal: it creates the item once through the item
/// manager, spins it above the player and then hands it over. In every other case OnTaskStarted
/// creates the object at once, and Perform only waits a little over 0.2 seconds before finishing.
/// Estimated states report the item with amount 1, and serialization stores only the item type as
/// an int.
/// </summary>
public class CreateObjectInHandTask : BaseTask
{

	private ItemType TargetType;
	
	private UnityEngine.GameObject CreatedObject;

	public CreateObjectInHandTask(ItemType itemType, BaseCharacter owner, bool isHidden = false)
		: base("Create Object in Hand", "PickUpObject", owner, null)
	{
		this.TargetType = itemType;
		this.isHidden = isHidden;
	}

	public override void OnTaskStarted()
	{
		if(IsNewGoldenTool())
            return;

        Owner.CreateObjectInHand(this.TargetType);
    }

	public override void Perform(float timePassed)
	{
	    if (IsNewGoldenTool())
	    {
            // The item is created lazily on the first reveal frame and reused on later frames, so
            // only one item exists during the reveal.
            if (CreatedObject == null)
            {
                CreatedObject = Control.GetItemManager().CreateItem(TargetType);
            }

            // Facing and animation are re-applied every frame of the reveal, with a fixed yaw of
            // 225 degrees.
            Owner.transform.rotation = UnityEngine.Quaternion.Euler(0, 225, 0);
            Owner.PlayAnimation("newItem", 0.1f);
	        
	        if(timePassed < 2.0f)
	        {
                // The item hovers one unit in front of the owner and 2.7 units up; its yaw grows
                // by 140 degrees per second, so at 1.5 s it is at 210 degrees.
                CreatedObject.transform.position = Owner.transform.position + Owner.transform.forward + UnityEngine.Vector3.up * 2.7f;
                CreatedObject.transform.rotation = UnityEngine.Quaternion.Euler(0, timePassed * 140.0f, 0);
	        }
	        else
	        {
                Owner.PlayAnimation("idle", 0.1f);
                // Once 2 seconds have passed, the revealed item goes into the owner's hand and the
                // task ends.
                Owner.PickUpObject(CreatedObject.GetComponent<HandHeldObject>(), true);
                MarkFinished();
	        }
            
	    }
	    else
	    {
	        // On this path the object was already created in OnTaskStarted; the task only lingers
	        // briefly.
	        if (timePassed > 0.2f)
	        {
	            MarkFinished();
	        }
	    }
	}

    private bool IsNewGoldenTool()
    {
        return Owner == Control.GetPlayer() 
            && (TargetType == ItemType.SilverShovel || TargetType == ItemType.Hammer
            || TargetType == ItemType.GoldenAxe || TargetType == ItemType.GoldenShovel)
            && !Control.GetPlayer().HasTool(TargetType);
    }

	public ItemType GetTarget()
	{
		return this.TargetType;
	}

	public override ItemType GetIconItemType()
	{
		return this.TargetType;
	}

	public override void UpdateEstimatedStates(ref UnityEngine.Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
	{
		estimatedObjectInHand = this.TargetType;
		estimatedItemAmount = 1;
	}

    public override bool IsEqual(BaseTask other)
    {
        // The check is on the exact runtime type plus the target item, so a derived class never
        // counts as equal.
        return other.GetType() == typeof(CreateObjectInHandTask) && (other as CreateObjectInHandTask).GetTarget() == GetTarget();
    }
    
    protected override void OnSerialize(SerializerBaseWriter writer)
    {
        writer.Write("TargetType", (int) TargetType);
    }

    public static BaseTask CreateDeserialized(SerializerBaseReader reader, int version, BaseCharacter owner, bool createMarker)
    {
        ItemType targetType = (ItemType) reader.ReadInt("TargetType");
        // The hidden flag is not written, so a restored task always has isHidden false.
        return new CreateObjectInHandTask(targetType, owner);
    }
}
