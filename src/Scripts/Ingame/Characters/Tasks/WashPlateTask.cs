/*
 * Runs a dish-washing job for a character in phases. The constructor queues child tasks that walk
 * to the grid cell just in front of a washing pan and check the position. OnTaskStarted then
 * checks what is in hand and starts the pan. Perform waits two seconds, then swaps the held object
 * for a base item in the player's inventory. OnTaskAborted stops the pan and restores the carry
 * pose.
 */
using UnityEngine;

public class WashPlateTask : BaseTask
{
  private WashingPan TargetWashinPan;

  public WashPlateTask(WashingPan targetWashingPan, BaseCharacter owner, bool createMarker = false)
    : base("Wash Plate", "WashDishes", owner)
  {
    TargetWashinPan = targetWashingPan;
    if (createMarker) CreateMarker(TargetWashinPan.transform.position);

    // Offsets one unit toward negative z and flattens to the ground, e.g. pan at (3, 1, 5) gives
    // (3, 0, 4) before snapping to the grid.
    Vector3 washingPos = TargetWashinPan.transform.position + new Vector3(0, 0, -1); washingPos.y = 0;
    washingPos = Helper.GetGridPosition(washingPos);

    AddChild(new GotoTask(washingPos, Owner));
    AddChild(new CheckPositionTask(washingPos, this, Owner));
  }

  public override void OnTaskStarted()
  {
    if (isAborted) return;

    if (Owner.ObjectInHand == null)
    {
      MarkAborted(false);
      Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.Cross, ItemType.DirtyPlate, Owner.gameObject);
      return;
    }
    // A held item outside the dirty-plate range finishes the task without washing or touching the
    // pan.
    if (Owner.ObjectInHand.GetComponent<HandHeldObject>().ItemType < ItemType.DirtyPlate ||
      Owner.ObjectInHand.GetComponent<HandHeldObject>().ItemType >= ItemType.DirtyPlate + 2000)
    {
      MarkFinished();
      return; // there seems to be no plate in our hand
    }
    Owner.PlayAnimation("washDishes");
    Owner.StopCarryAnimation(0.2f);
    Owner.LookAt(TargetWashinPan);
    TargetWashinPan.OnWashingStarted();
  }

  public override void Perform(float timePassed)
  {
    float time = 2.0f;

    // Nothing happens until two seconds have passed; at 1.5 seconds it returns.
    if (timePassed < time) return;
    TargetWashinPan.OnWashingStopped();
    Owner.PlayAnimation("idle");
    Control.GetPlayer().GetInventory().PutItem(GetItemBaseType(), 1, false);
    Owner.DestroyObjectInHand();
    BaseStorage.UpdateAllStorageVisuals();
    MarkFinished();
  }

  public override void OnTaskAborted()
  {
    TargetWashinPan.OnWashingStopped();
    Owner.PlayAnimation("idle");
    Owner.StartCarryAnimation(0.2f);
  }

  private ItemType GetItemBaseType()
  {
    // Maps a dirty variant to the item stored in inventory, e.g. DirtyPlate + 4 gives DirtyPlate
    // and DirtyPan + 1 gives DirtyPan + 3; anything else gives None.
    if (Owner.ObjectInHand.ItemType >= ItemType.DirtyPlate && Owner.ObjectInHand.ItemType <= ItemType.DirtyPlate + 10)
    {
      return ItemType.DirtyPlate;
    }
    else if (Owner.ObjectInHand.ItemType >= ItemType.DirtyPan && Owner.ObjectInHand.ItemType <= ItemType.DirtyPan + 3)
    {
      return ItemType.DirtyPan + 3;
    }
    return ItemType.None;
  }

  public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
  {
    // Must match the constructor's target cell so planning agrees with where GotoTask goes; the
    // hand ends empty because Perform destroys the object.
    Vector3 washingPos = TargetWashinPan.transform.position + new Vector3(0, 0, -1); washingPos.y = 0;
    estimatedPosition = Helper.GetGridPosition(washingPos);
    estimatedObjectInHand = ItemType.None;
  }

  public override bool IsEqual(BaseTask other)
  {
    // Any two wash tasks count as equal, whatever pan they target.
    return other.GetType() == typeof(WashPlateTask);
  }
}
