/*
 * Picks a serving cell at the customer's front-right, or at the front-left when that cell is not
 * free, and queues the walk and position check directly in the constructor. Perform only acts when
 * the owner holds a Plate. A matching food or drink is checked for decay, then dropped and placed
 * in front of the customer before OnDishServed; a wrong item makes the customer call out its order
 * instead. The icon shows the owner's estimated hand item captured at construction.
 */
using UnityEngine;

/// <summary>
/// ServeCustomerTask moves the owner character to the customer and hands it the currently held dish
/// ServeMinionTask same as ServeCustomerTask but for minions
/// </summary>
            
public class ServeCustomerTask : BaseTask
{
    // ---- Members

    private BaseNpc Customer;
    private ItemType ServingDish;


    // ---- Methods

    public ServeCustomerTask(BaseNpc customer, BaseCharacter owner, bool createMarker = false)
        : base("Serve Customer", "ServeCustomer", owner)
    {
        this.Customer = customer;
        // A null customer aborts before anything else, leaving ServingDish at its default and
        // queuing no children.
        if (this.Customer == null)
        {
            MarkAborted();
            return;
        }

        if (createMarker)
            this.CreateMarker(this.Customer);

        // Get the estimated dish the player might be holding and store it for later
        this.ServingDish = owner.EstimatedObjectInHand;
        
        // Front-right of the customer: one unit along its forward plus one along its right, then
        // snapped to the grid.
        var servingPosition = Helper.GetGridPosition(this.Customer.transform.position + this.Customer.transform.forward + this.Customer.transform.right);
        // Only the front-right cell is tested; when it is occupied the front-left cell is used.
        if(!AStar.Instance.IsPositionFree(servingPosition))
        {
            servingPosition = Helper.GetGridPosition(this.Customer.transform.position + this.Customer.transform.forward - this.Customer.transform.right);
        }
        this.AddChild(new GotoTask(servingPosition, this.Owner));
        this.AddChild(new CheckPositionTask(servingPosition, this, this.Owner));
    }
    
    public override void Perform(float timePassed)
    {
        if (this.Owner.ObjectInHand != null && this.Owner.ObjectInHand.GetComponent<Plate>() != null)
        {
            // Check if he wants it or not
            if (this.Owner.ObjectInHand.ItemType == Customer.WantsFoodType || this.Owner.ObjectInHand.ItemType == Customer.WantsDrinkType)
            {
                // Dish or drink is decayed
                if (this.Owner.ObjectInHand.GetComponent<Plate>().IsDecayed())
                {
                    // A decayed dish stays in the owner's hand and only a cross popup is shown;
                    // the task still finishes below.
                    Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.Cross, this.Customer.gameObject);
                }
                else
                {
                    // Start eating it
                    HandHeldObject dish = this.Owner.ObjectInHand;
                    // The dish is dropped first so it can be placed freely in front of the
                    // customer.
                    this.Owner.DropObject(true);

                    // in case of plates and cups move it a bit
                    if (dish.ItemType == ItemType.TableJugPlate ||
                        dish.ItemType == ItemType.TableJugCup ||
                        dish.ItemType == ItemType.TableJugDrink
                    )
                    {
                        // Table jug items go 1.4 units ahead and half a unit to the customer's
                        // right; other dishes go one unit ahead. Both use the same fixed height.
                        dish.transform.position = Customer.transform.position + Customer.transform.forward * 1.4f + Customer.transform.right * 0.5f + new Vector3(0, 0.9332502f, 0);
                    }
                    else
                        dish.transform.position = Customer.transform.position + Customer.transform.forward + new Vector3(0, 0.9332502f, 0);
                    this.Customer.OnDishServed(dish);

                    // Look at the dish
                    this.Owner.LookAt(dish);
                }

            }
            else
            {
                // A plate of the wrong type stays in hand, and the customer repeats what it wants.
                this.Customer.CallOutFoodOrder();
            }
        }

        // The task finishes on every path, including when the owner holds no plate.
        this.MarkFinished();
    }

    public override ItemType GetIconItemType()
    {
        return this.ServingDish;
    }

    public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
    {
        estimatedPosition = this.Customer.transform.position;
        // Planning assumes the dish is handed over, so the hand ends up empty.
        estimatedObjectInHand = ItemType.Empty;
    }

    public BaseNpc GetCustomer()
    {
        return this.Customer;
    }

    public override bool IsEqual(BaseTask other)
    {
        return other.GetType() == typeof(ServeCustomerTask) &&
            (other as ServeCustomerTask).GetCustomer() == this.GetCustomer();
    }
}
