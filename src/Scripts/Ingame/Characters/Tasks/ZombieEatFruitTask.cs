/*
 * Lets a zombie eat the object it holds. After 3.5 of task time the item is destroyed, the Zombie
 * component is notified and the game difficulty is lowered by 0.1. Starting with an empty hand
 * aborts the task.
 */
using UnityEngine;

public class ZombieEatFruitTask : BaseTask
{

  public ZombieEatFruitTask(BaseCharacter owner)
    : base("Eat Fruit", "Empty", owner)
  {
  }

  public override void OnTaskStarted()
  {
    if (Owner.ObjectInHand == null)
    {
      MarkAborted(false);
    }
  }

  public override void Perform(float timePassed)
  {
    if (timePassed > 3.5f)
    {
      Owner.DestroyObjectInHand();
      Owner.GetComponent<Zombie>().OnFruitEaten();
      MarkFinished();
      GameState.ReduceDifficulty(0.1f);
    }
  }

  public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
  {
    // Planning assumes the hand is empty once the fruit has been eaten.
    estimatedObjectInHand = ItemType.None;
  }
}
