/*
 * Makes the owner throw its held throwable item at a zombie and hands StunTime (3 by default) to
 * that item's Throw call. When considered from farther than MaxThrowDistance (9.1), it searches an
 * A* path toward the zombie for a cell within throwing range and queues a walk there. If no such
 * cell exists, it aborts and shows a no-path bubble. Starting re-checks the item and the range,
 * then plays a sped-up throw animation. Perform releases the item after 0.7 of task time and
 * finishes after 1.33.
 */
using UnityEngine;

/// <summary>
/// This task is used to throw potatoes at zombies
/// </summary>
public class ThrowAtZombieTask : BaseTask
{
    private BaseCharacter Zombie;
    private bool HasThrown;
    private float MaxThrowDistance = 9.1f;
    private float GotoDistance = 6.9f;
    private float StunTime;

    public ThrowAtZombieTask(BaseCharacter zombie, BaseCharacter owner, float stunTime = 3.0f, bool createMarker = false)
        : base("Throw at Zombie", "ThrowAtZombie", owner)
    {
        this.Zombie = zombie;
        StunTime = stunTime;
        if (createMarker) CreateMarker(Zombie.transform, new Vector3(0, 3.1f, 0));
    }

    public override void OnTaskConsidered()
    {
        // The owner must hold something with a Throwable component, and a zombie must be set;
        // otherwise there is nothing to throw or aim at.
        if (Owner.ObjectInHand == null || Owner.ObjectInHand.GetComponent<Throwable>() == null ||
            Zombie == null || Owner == null)
        {
            MarkAborted(false);
            return;
        }

        // check distance
        if (Vector3.Distance(Owner.transform.position, Zombie.transform.position) > MaxThrowDistance)
        {
            // check for better positions
            IntVector2[] path = AStar.GetPath(Owner.transform.position, Zombie.transform.position, Owner.GetCharacterWeight());

            // Entries are tested from the last one backwards, and the first whose distance lies in
            // [6.9, 9.1] wins. For example, distances of 5, 7.5 and 8 met in that order pick the
            // 7.5 cell. If none fits, control falls through to the abort.
            for (int i = path.Length - 1; i >= 0; i--)
            {
                // calculate distance
                Vector3 newPos = new Vector3(path[i].x, 0, path[i].y);
                float distance = Vector3.Distance(newPos, Zombie.transform.position);

                // Accept if the distance is ok
                if (distance >= GotoDistance && distance <= MaxThrowDistance)
                {
                    AddChild(new GotoTask(newPos, Owner));
                    return;
                }
            }
            MarkAborted(false);
            Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.NoPath, Owner.gameObject);
        }
    }

    public override void OnTaskStarted()
    {
        if (Owner.ObjectInHand == null || Owner.ObjectInHand.GetComponent<Throwable>() == null)
        {
            MarkAborted(false);
            return;
        }

        // The range is checked again because the owner or the zombie may have moved during the
        // walk.
        if (Vector3.Distance(Owner.transform.position, Zombie.transform.position) > MaxThrowDistance)
        {
            MarkAborted(false);
            return;
        }

        Owner.LookAt(Zombie);
        // The throw clip runs at 1.2 speed, which fits its timing to Perform's 0.7 and 1.33 marks.
        Owner.GetAnimatedObject()["throw"].speed = 1.2f;
        Owner.PlayAnimation("throw");
        Owner.StopCarryAnimation(0.5f);
        SetMarkerVisibility(false);
    }

    public override void Perform(float timePassed)
    {
        // HasThrown ensures the item is thrown at most once, however many Perform calls pass the
        // 0.7 mark.
        if (timePassed > 0.7f && !HasThrown)
        {
            HasThrown = true;
            Owner.ObjectInHand.GetComponent<Throwable>().Throw(Zombie, Owner, StunTime);
        }
        if (timePassed > 1.33f)
        {
            MarkFinished();
        }
    }

    public override void OnTaskFinished()
    {
        Owner.PlayAnimation("idle");
    }

    public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
    {
        // Held items other than a poison potato are planned as one fewer after the throw.
        if (estimatedObjectInHand != ItemType.PoisonPotato) estimatedItemAmount--;
    }

    public BaseCharacter GetZombie()
    {
        return Zombie;
    }

    public override bool IsEqual(BaseTask other)
    {
        return other.GetType() == typeof(ThrowAtZombieTask) && (other as ThrowAtZombieTask).GetZombie() == GetZombie();
    }
}
