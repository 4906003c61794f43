/*
 * Walks the character to a cell next to a customer NPC. On start, if the customer is queued and
 * the restaurant has a free chair, it begins a trade dialog. Perform waits for the game to leave
 * dialog mode, then lets a further 0.2 of passed time go by before finishing.
 */
using UnityEngine;

public class TalkToCustomerTask : BaseTask
{
    private BaseNpc Customer;
    /// <summary>
    /// -1 means no time has been recorded since the dialog ended.
    /// </summary>
    private float TimePassedWhenDialogFinished = -1f;

    public TalkToCustomerTask(BaseNpc customer, BaseCharacter owner, bool createMarker = false) : base("Talk To", "TalkToMerchant", owner, null)
    {
        Customer = customer;

        if (createMarker)
        {
            CreateMarker(Customer);
        }
    }

    public override void OnTaskConsidered()
    {
        Vector3 targetPosition = Customer.GetGridPosition();

        // The target is a neighbour of the customer's cell, picked using the owner's current
        // position and weight.
        Vector3 gotoTarget = Helper.GetNearestNeighbour(targetPosition, Owner.gameObject.transform.position, Owner.GetCharacterWeight());

        AddChild(new GotoTask(gotoTarget, Owner));
        AddChild(new CheckPositionTask(gotoTarget, this, Owner));
    }

    public override void OnTaskStarted()
    {
        if (Customer.State == BaseNpc.CustomerState.Enqueued)
        {
            // The restaurant is looked up by object name on each start.
            if (GameObject.Find("Restaurant").GetComponent<RestaurantQueue>().HasAvailableChairs())
            {
                Owner.PlayAnimation("idle", 0.1f);
                Owner.LookAt(Customer);
                Customer.LookAt(Owner);

                Dialog.StartTrade(Customer);
            }
            else
            {
                // Without a free chair, a cross with the sit icon appears over the customer and no
                // dialog starts.
                Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.Cross, (Texture2D)Resources.Load("TaskIcons/Sit"), Customer.gameObject);
            }
        }
    }

    public override void Perform(float timePassed)
    {
        if (GameState.Mode == GameMode.NoDialog)
        {
            if (TimePassedWhenDialogFinished == -1f)
            {
                TimePassedWhenDialogFinished = timePassed;
            }
            else if (timePassed - 0.2f > TimePassedWhenDialogFinished)
            {
                MarkFinished();
            }
        }
    }

    public override void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount)
    {
        estimatedPosition = Customer.GetGridPosition();
    }

    public BaseNpc GetCustomer()
    {
        return Customer;
    }

    public override bool IsEqual(BaseTask other)
    {
        return other.GetType() == typeof(TalkToCustomerTask) && (other as TalkToCustomerTask).GetCustomer() == GetCustomer();
    }
}
