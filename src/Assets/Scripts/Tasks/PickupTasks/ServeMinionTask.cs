/*
 * Serves a minion like a customer, but hands the dish straight to the minion instead of setting it
 * down. The serving cell is one grid step from the minion along the main axis pointing away from
 * its home tent, and it is queued in the constructor. Perform gives a non-decayed plate of the
 * wanted food to the minion, starts the eating and notifies the minion, and then makes the two
 * face each other. Any other plate makes the minion call out its order. The task finishes in every
 * case.
 */
using UnityEngine;

public class ServeMinionTask : BaseTask
{
    // ---- Members

    private Minion Minion;
    private ItemType ServingDish;


    // ---- Methods

    public ServeMinionTask(Minion minion, BaseCharacter owner, bool createMarker = false)
        : base("Serve Minion", "ServeCustomer", owner)
    {
        this.Minion = minion;

        if (createMarker)
            this.CreateMarker(this.Minion.GetComponent<BaseCharacter>());

        // Get the estimated dish the player might be holding and store it for later
        this.ServingDish = owner.EstimatedObjectInHand;

        // Get nearest point to tent without going to the spawn position
        Vector3 direction = this.Minion.transform.position - this.Minion.GetHomeTent().transform.position; 
        // Keeps only the axis with the larger offset as a unit step, e.g. minion minus tent
        // (3,0,-1) becomes (1,0,0); a tie goes to z.
        if (Mathf.Abs(direction.x) > Mathf.Abs(direction.z))
        {
            direction.x = Mathf.Sign(direction.x);
            direction.z = 0;
        }
        else
        {
            // If both offsets are zero this branch runs, and Mathf.Sign(0) returns 1, so the step
            // is (0,0,1).
            direction.x = 0;
            direction.z = Mathf.Sign(direction.z);
        }

        Vector3 servingPosition = Helper.GetGridPosition(this.Minion.transform.position + direction);
        
        this.AddChild(new GotoTask(servingPosition, this.Owner));
        this.AddChild(new CheckPositionTask(servingPosition, this, this.Owner));
    }
    
    public override void Perform(float timePassed)
    {
        if (this.Owner.ObjectInHand != null && this.Owner.ObjectInHand.GetComponent<Plate>() != null)
        {
            // Only a plate that is not decayed and matches the wanted food is handed over; drinks
            // are not checked here.
            if (!this.Owner.ObjectInHand.GetComponent<Plate>().IsDecayed() && this.Owner.ObjectInHand.GetComponent<HandHeldObject>().ItemType == this.Minion.WantsFoodType)
            {
                // Start eating it
                GameObject dish = this.Owner.ObjectInHand.gameObject;
                // The owner drops the dish before the minion picks it up, so the dish changes
                // hands.
                this.Owner.DropObject(true);
                this.Minion.GetComponent<BaseCharacter>().PickUpObject(dish.GetComponent<HandHeldObject>());
                dish.GetComponent<Plate>().OnStartedEating();
                this.Minion.OnDishServed(dish.GetComponent<HandHeldObject>());

                // Look at the dish
                this.Owner.LookAt(this.Minion);
                this.Minion.GetComponent<BaseCharacter>().LookAt(this.Owner);
            }
            else
            {
                this.Minion.CallOutFoodOrder();
            }
        }
        this.MarkFinished();
    }

    public override ItemType GetIconItemType()
    {
        return this.ServingDish;
    }

    public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
    {
        estimatedPosition = this.Minion.transform.position;
        // Planning assumes the dish is handed over, so the hand ends up empty.
        estimatedObjectInHand = ItemType.Empty;
    }

    public Minion GetMinion()
    {
        return this.Minion;
    }

    public override bool IsEqual(BaseTask other)
    {
        return other.GetType() == typeof(ServeMinionTask) &&
            (other as ServeMinionTask).GetMinion() == this.GetMinion();
    }
}
