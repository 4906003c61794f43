/*
 * Subclasses queue trade events with AddTradeEvent, and the offers for such an event are held as
 * pending until Update sees the dialog control showing that event; Update then lays them onto the
 * trade behaviour. The subclasses' OnCounterOffer, OnOfferAccepted and OnOfferDeclined decide with
 * CalculateItemValueRatio and the owner's ratio limits. CompleteTrade moves the items and sets
 * HasTraded, which OnFinished checks before reporting the finished trade to the chapter. Only the
 * newest trade event is tracked.
 */
using System.Collections.Generic;
using UnityEngine;

// Base of the feeders that trade with the player (customers and merchants): creates the trade events,
// places the owner's offers on them and values the items on both sides.
// The value ratio is what the owner gives divided by what the player gives; the owner accepts an
// offer while it does not exceed GetMaxTargetValueRatio().
public abstract class TradeFeeder : BaseFeeder
{
    private DialogEvent TradeEvent;
    private List<InventoryItem> PendingPlayerOffer;
    private List<InventoryItem> PendingOwnerOffer;
    /// <summary>
    /// Set by CompleteTrade and not reset in the shown code, so one completed exchange during the
    /// run is enough for OnFinished to report it.
    /// </summary>
    protected bool HasTraded;

    public abstract void OnCounterOffer();

    public abstract void OnOfferAccepted();

    public abstract void OnOfferDeclined();

    // queues a new trade event; the given offers are laid out as soon as it is shown
    protected void AddTradeEvent(List<InventoryItem> playerOffer, List<InventoryItem> ownerOffer)
    {
        DialogEvent dialogEvent = new DialogEvent();
        dialogEvent.BackgroundColor = Color.white;
        dialogEvent.Direction = DialogEventTextDirection.None;
        dialogEvent.Type = DialogEventType.Trade;
        dialogEvent.Character = Owner.gameObject;
        dialogEvent.Feeder = this;
        EventQueue.Add(dialogEvent);

        // Queueing another trade event before this one is shown replaces the pending offers, and
        // the older event is then never filled.
        TradeEvent = dialogEvent;
        PendingPlayerOffer = playerOffer;
        PendingOwnerOffer = ownerOffer;
    }

    public override void Update()
    {
        // A null pending list means this event's offers were already laid out, so they are added
        // once only.
        if (TradeEvent == null || PendingPlayerOffer == null)
        {
            return;
        }
        if (global::Dialog.GetControl().GetCurrentEvent() != TradeEvent)
        {
            return;
        }

        TradeEventBehaviour trade = GetTradeBehaviour();
        foreach (InventoryItem item in PendingPlayerOffer)
        {
            trade.AddOfferPlayerItem(item.ItemType, item.Count);
        }
        foreach (InventoryItem item in PendingOwnerOffer)
        {
            trade.AddOfferOwnerItem(item.ItemType, item.Count);
        }
        // The last offer is taken from what the behaviour now holds on each side, not from the
        // pending lists.
        foreach (InventoryItem item in trade.GetPlayerItems())
        {
            trade.AddLastOfferPlayerItem(item.ItemType, item.Count);
        }
        foreach (InventoryItem item in trade.GetOwnerItems())
        {
            trade.AddLastOfferOwnerItem(item.ItemType, item.Count);
        }

        PendingPlayerOffer = null;
        PendingOwnerOffer = null;
    }

    protected TradeEventBehaviour GetTradeBehaviour()
    {
        if (TradeEvent == null)
        {
            return null;
        }
        return TradeEvent.GetBehaviour() as TradeEventBehaviour;
    }

    protected static List<InventoryItem> CopyItems(List<InventoryItem> items)
    {
        List<InventoryItem> copy = new List<InventoryItem>();
        foreach (InventoryItem item in items)
        {
            InventoryItem itemCopy = new InventoryItem();
            itemCopy.ItemType = item.ItemType;
            itemCopy.Count = item.Count;
            copy.Add(itemCopy);
        }
        return copy;
    }

    protected virtual float GetItemValue(ItemType type)
    {
        return Control.GetItemManager().GetValue(type);
    }

    // value of the items the giver hands over, as the receiver sees them
    public float GetTotalItemValue(List<InventoryItem> items, BaseCharacter giver, BaseCharacter receiver)
    {
        float total = 0f;
        foreach (InventoryItem item in items)
        {
            total += GetItemValue(item.ItemType) * item.Count
                * giver.GetMyObjectValueModifier(item.ItemType)
                * receiver.GetOthersObjectValueModifier(item.ItemType);
        }
        return total;
    }

    public float CalculateItemValueRatio(List<InventoryItem> playerItems, List<InventoryItem> ownerItems)
    {
        float playerValue = GetTotalItemValue(playerItems, Control.GetPlayer(), Owner);
        float ownerValue = GetTotalItemValue(ownerItems, Owner, Control.GetPlayer());
        // If the player gives nothing, the ratio is infinite when the owner gives anything, so it
        // exceeds any finite limit, and 1 when both sides are empty. Example: player items worth
        // 10 to the owner and owner items worth 12 to the player give 1.2, which is accepted with
        // a maximum of 1.5.
        if (playerValue <= 0f)
        {
            return ownerValue > 0f ? float.PositiveInfinity : 1f;
        }
        return ownerValue / playerValue;
    }

    public virtual float GetMinTargetValueRatio()
    {
        // A BaseNpc's ratio takes precedence over an NpcTradeBehaviour's; with neither, 1 means
        // the owner gives at most the value he receives.
        if (Owner.GetComponent<BaseNpc>() != null)
        {
            return Owner.GetComponent<BaseNpc>().MinTargetValueRatio;
        }
        if (Owner.GetComponent<NpcTradeBehaviour>() != null)
        {
            return Owner.GetComponent<NpcTradeBehaviour>().MinTargetValueRatio;
        }
        return 1f;
    }

    public virtual float GetMaxTargetValueRatio()
    {
        if (Owner.GetComponent<BaseNpc>() != null)
        {
            return Owner.GetComponent<BaseNpc>().MaxTargetValueRatio;
        }
        if (Owner.GetComponent<NpcTradeBehaviour>() != null)
        {
            return Owner.GetComponent<NpcTradeBehaviour>().MaxTargetValueRatio;
        }
        return 1f;
    }

    protected bool IsCurrentOfferAcceptable()
    {
        // Needs a shown trade event: the behaviour is dereferenced directly.
        TradeEventBehaviour trade = GetTradeBehaviour();
        return CalculateItemValueRatio(trade.GetPlayerItems(), trade.GetOwnerItems()) <= GetMaxTargetValueRatio();
    }

    protected bool IsCurrentOfferEmpty()
    {
        TradeEventBehaviour trade = GetTradeBehaviour();
        return trade.GetPlayerItems().Count == 0 && trade.GetOwnerItems().Count == 0;
    }

    // hands the items on the table to the other side
    protected void CompleteTrade()
    {
        GetTradeBehaviour().PutTradeItemsIntoOthersInventory(true);
        HasTraded = true;
        // Tooltip overrides are cleared after each exchange and at the start and end of the run.
        Control.GetPlayer().GetInventory().ClearTooltipOverrides();
        Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.Smiley, Owner.gameObject);
    }

    public override void OnStarted()
    {
        Control.GetPlayer().GetInventory().ClearTooltipOverrides();
    }

    public override void OnFinished()
    {
        Control.GetPlayer().GetInventory().ClearTooltipOverrides();
        // The inventories have changed, so storage visuals and the player's estimated states are
        // refreshed before the chapter is told.
        BaseStorage.UpdateAllStorageVisuals();
        Control.GetPlayer().UpdateEstimatedStates();
        if (HasTraded)
        {
            Control.GetStoryteller().CurrentChapter.OnTradeFinished(Owner);
        }
    }
}
