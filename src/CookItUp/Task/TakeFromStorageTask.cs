/*
 * Takes items of one type from the player's inventory at a storage object and puts a newly created
 * item in the owner's hands. When the task is considered, it adds movement children toward the
 * storage's approach cell; Perform does the taking after the owner arrives. Oven and HeatingPlate
 * abort with a no-hands popup. An empty stock shows a cross popup and still finishes. Shelf-range
 * types and VillageBellOnCart are taken as a whole stack and other types one at a time; the
 * planning estimate follows the same rule.
 */
using UnityEngine;

public class TakeFromStorageTask : BaseTask {

    private BaseStorage TargetStorage;
    private ItemType TargetType;
    private Vector3 TargetPosition;

    public TakeFromStorageTask(BaseStorage targetStorage, ItemType targetType, BaseCharacter owner, bool createMarker = false) : base("Take Object from Storage", "TakeFromStorage", owner, null)
    {
        TargetStorage = targetStorage;
        TargetType = targetType;

        TargetPosition = Helper.GetGridPosition(TargetStorage.transform.position + TargetStorage.GotoPositionOffset());
        TargetPosition.y = 0;

        if ( createMarker)
        {
            CreateMarker(targetStorage.transform.position);
        }
    }

    public TakeFromStorageTask(BaseStorage targetStorage, ItemType targetType, BaseCharacter owner, Vector3 markerOffset) : base("Take Object from Storage", "TakeFromStorage", owner, null)
    {
        TargetStorage = targetStorage;
        TargetType = targetType;

        TargetPosition = Helper.GetGridPosition(TargetStorage.transform.position + TargetStorage.GotoPositionOffset());
        TargetPosition.y = 0;

        CreateMarker(targetStorage.transform.position + markerOffset);
    }

    public override void OnTaskConsidered()
    {
        AddChild(new GotoTask(TargetPosition, Owner));
        AddChild(new CheckPositionTask(TargetPosition, this, Owner));
    }

    public override void Perform(float timePassed)
    {
        Owner.LookAt(TargetStorage);

        // These two types cannot be carried, so the task aborts instead of finishing.
        if (TargetType == ItemType.Oven || TargetType == ItemType.HeatingPlate)
        {
            Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.NoHands, Control.GetPlayer().gameObject);
            MarkAborted();
            return;
        }

        Inventory inventory = Control.GetPlayer().GetInventory();
        // When nothing is in stock, the task shows a cross popup with the type but finishes rather
        // than aborting.
        if (inventory.GetAmount(TargetType) == 0)
        {
            Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.Cross, TargetType, Control.GetPlayer().gameObject);
        }
        else
        {
            // Example: with 5 of a shelf type in stock, amount is 5 and the whole stack becomes
            // one item; with 5 of another type, only 1 is taken.
            int amount = 1;
            if (ShouldTakeAllItems(TargetType))
            {
                amount = inventory.GetAmount(TargetType);
            }

            inventory.TakeItem(TargetType, amount);
            TargetStorage.OnTakeItem();

            GameObject item = Control.GetItemManager().CreateItem(TargetType);

            // The stack size is carried onto the created item only when the item has a Collectable
            // component.
            if (item.GetComponent<Collectable>() != null)
            {
                item.GetComponent<Collectable>().Amount = amount;
            }

            Owner.PickUpObject(item.GetComponent<HandHeldObject>(), true);
            // Storage visuals are refreshed after the inventory change so shelves show the new
            // counts.
            BaseStorage.UpdateAllStorageVisuals();
            Owner.LookAt(TargetStorage);
        }

        MarkFinished();
    }

    public ItemType GetTargetType()
    {
        return TargetType;
    }

    public BaseStorage GetTargetStorage()
    {
        return TargetStorage;
    }

    private bool ShouldTakeAllItems(ItemType type)
    {
        // Relies on shelf types forming one contiguous enum range from Shelf_Start to Shelf_End,
        // both ends included.
        return (type >= ItemType.Shelf_Start && type <= ItemType.Shelf_End) || type == ItemType.VillageBellOnCart;
    }

    public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
    {
        estimatedPosition = TargetPosition;

        estimatedObjectInHand = TargetType;

        estimatedItemAmount = 1;
        // The estimated amount is 0 for an empty stock, the full count for stack-taking types, and
        // 1 otherwise.
        if (Owner.GetInventory().GetAmount(TargetType) == 0)
        {
            estimatedItemAmount = 0;
        }
        else if (ShouldTakeAllItems(TargetType))
        {
            estimatedItemAmount = Owner.GetInventory().GetAmount(TargetType);
        }
    }

    public override bool IsEqual(BaseTask other)
    {
        // Equal only when both tasks take the same type from the same storage.
        return other.GetType() == typeof(TakeFromStorageTask) && (other as TakeFromStorageTask).GetTargetType() == GetTargetType() && (other as TakeFromStorageTask).GetTargetStorage() == GetTargetStorage();
    }

    public override ItemType GetIconItemType()
    {
        return TargetType;
    }

}
