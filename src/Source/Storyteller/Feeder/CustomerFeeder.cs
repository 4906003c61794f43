using System.Collections.Generic;
using UnityEngine;

// Taking the order of a customer waiting in the restaurant queue: the player's side holds the order
// (the recipe of the wanted dish), the customer pays with items from his inventory. He first offers
// what he finds fair at his lowest ratio, accepts counter offers up to his highest ratio, answers
// others with his best offer and leaves after too many of them.
public class CustomerFeeder : TradeFeeder
{
    /// <summary>
    /// The customer leaves on the third refused counter offer.
    /// </summary>
    private const int MaxCounterOffers = 3;

    private BaseNpc Customer;
    private ItemType OrderItem;
    private int CounterOffers;

    public CustomerFeeder(BaseCharacter owner)
    {
        Owner = owner;
        Customer = owner.GetComponent<BaseNpc>();
        // The owner must carry a BaseNpc. Otherwise Customer is null and this line throws.
        OrderItem = GetOrderItem(Customer.WantsFoodType);

        AddMoveInEvents();
        // The first offer is made at the lowest ratio and rounded up. It reaches at least order
        // value × MinTargetValueRatio if the stock allows.
        AddTradeEvent(CreateOrder(), CreatePayment(GetOrderValue() * GetMinTargetValueRatio(), true));
    }

    // dishes are ordered with their recipe item (dish + 2999), anything else as itself
    private static ItemType GetOrderItem(ItemType dishType)
    {
        if (dishType >= ItemType.Salad && dishType <= ItemType.CucumberCurry)
        {
            return (ItemType)(dishType + 2999);
        }
        return dishType;
    }

    private List<InventoryItem> CreateOrder()
    {
        List<InventoryItem> order = new List<InventoryItem>();
        if (OrderItem != ItemType.None)
        {
            InventoryItem item = new InventoryItem();
            item.ItemType = OrderItem;
            item.Count = 1;
            order.Add(item);
        }
        return order;
    }

    // the order stands for the dish and the drink the customer wants
    protected override float GetItemValue(ItemType type)
    {
        // The None check keeps an empty order from pricing None items at the order value.
        if (type == OrderItem && OrderItem != ItemType.None)
        {
            return GetOrderValue();
        }
        return base.GetItemValue(type);
    }

    private float GetOrderValue()
    {
        // For example, a dish worth 10 plus a drink worth 4 gives an order value of 14.
        float value = Control.GetItemManager().GetValue(Customer.WantsFoodType);
        if (Customer.WantsDrinkType != ItemType.None)
        {
            value += Control.GetItemManager().GetValue(Customer.WantsDrinkType);
        }
        return value;
    }

    // items of the customer's inventory worth up to targetValue, the most valuable first;
    // with roundUp the sum is topped up with the cheapest item left to reach at least targetValue
    private List<InventoryItem> CreatePayment(float targetValue, bool roundUp)
    {
        // This works on a copy, so removing and sorting leave the inventory untouched.
        List<KeyValuePair<ItemType, int>> stock = new List<KeyValuePair<ItemType, int>>(Owner.GetInventory().GetItems());
        // Dropping worthless items also keeps the division below from dividing by zero.
        stock.RemoveAll(delegate(KeyValuePair<ItemType, int> entry) { return entry.Value <= 0 || GetPaymentValue(entry.Key) <= 0f; });
        // Sorts by descending payment value.
        stock.Sort(delegate(KeyValuePair<ItemType, int> a, KeyValuePair<ItemType, int> b) { return GetPaymentValue(b.Key).CompareTo(GetPaymentValue(a.Key)); });

        List<InventoryItem> payment = new List<InventoryItem>();
        float remaining = targetValue;
        foreach (KeyValuePair<ItemType, int> entry in stock)
        {
            float value = GetPaymentValue(entry.Key);
            // Example: target 25 with stock 3×10 and 1×4. The first type gives 2 (remaining 5),
            // the second gives 1 (remaining 1). Rounding up then adds one more 10, for 34 in
            // total.
            int count = Mathf.Min(entry.Value, Mathf.FloorToInt(remaining / value));
            if (count > 0)
            {
                AddToPayment(payment, entry.Key, count);
                remaining -= count * value;
            }
        }

        // Adds a single item of the cheapest type that still has stock left, which can overshoot
        // the target. If every item is already used, the payment stays below it.
        if (roundUp && remaining > 0f)
        {
            for (int i = stock.Count - 1; i >= 0; i--)
            {
                if (GetAmountInPayment(payment, stock[i].Key) < stock[i].Value)
                {
                    AddToPayment(payment, stock[i].Key, 1);
                    break;
                }
            }
        }

        return payment;
    }

    private float GetPaymentValue(ItemType type)
    {
        // Weighted the same way as GetTotalItemValue with the owner as giver, so the payment is
        // measured as the ratio will measure it.
        return GetItemValue(type) * Owner.GetMyObjectValueModifier(type) * Control.GetPlayer().GetOthersObjectValueModifier(type);
    }

    private static void AddToPayment(List<InventoryItem> payment, ItemType type, int count)
    {
        foreach (InventoryItem item in payment)
        {
            if (item.ItemType == type)
            {
                item.Count += count;
                return;
            }
        }
        InventoryItem newItem = new InventoryItem();
        newItem.ItemType = type;
        newItem.Count = count;
        payment.Add(newItem);
    }

    private static int GetAmountInPayment(List<InventoryItem> payment, ItemType type)
    {
        foreach (InventoryItem item in payment)
        {
            if (item.ItemType == type)
            {
                return item.Count;
            }
        }
        return 0;
    }

    private RestaurantQueue GetRestaurantQueue()
    {
        // Requires a scene object named "Restaurant" carrying a RestaurantQueue. It is looked up
        // on every call.
        return GameObject.Find("Restaurant").GetComponent<RestaurantQueue>();
    }

    // the order is laid out on the player's side without being taken from his goods (TradeEventBehaviour.AddOfferPlayerItem),
    // so what a refused or declined trade gave back of it leaves them again
    private void TakeBackOrder()
    {
        // Collectable order items stay where they are. Otherwise the whole entry for the type is
        // removed, whatever count it holds.
        if (!Item.IsCollectable(OrderItem))
        {
            Control.GetPlayer().GetInventory().GetItems().Remove(OrderItem);
        }
    }

    public override void OnCounterOffer()
    {
        // An acceptable counter offer is taken at once and does not count toward the limit.
        if (IsCurrentOfferAcceptable())
        {
            OnOfferAccepted();
            return;
        }

        // The count rises before the check, so the third refused offer ends the order.
        CounterOffers++;
        TradeEventBehaviour trade = GetTradeBehaviour();
        // The table is cleared back into both inventories before the customer either leaves or
        // offers again.
        trade.PutTradeItemsBackToInventory(true);

        if (CounterOffers >= MaxCounterOffers)
        {
            Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.Cross, Owner.gameObject);
            OnOfferDeclined();
            return;
        }

        // the customer's best offer (the refused one's order taken back out of the player's goods first)
        TakeBackOrder();
        // No rounding up here, so the best offer stays within MaxTargetValueRatio.
        AddTradeEvent(CreateOrder(), CreatePayment(GetOrderValue() * GetMaxTargetValueRatio(), false));
    }

    public override void OnOfferAccepted()
    {
        CompleteTrade();
        // Move-out is queued after the queue has been told, and it ends the dialog.
        GetRestaurantQueue().OnAccepted(Customer);
        AddMoveOutEvents();
    }

    public override void OnOfferDeclined()
    {
        TakeBackOrder();
        GetRestaurantQueue().OnDeclined(Customer);
        AddMoveOutEvents();
    }
}
