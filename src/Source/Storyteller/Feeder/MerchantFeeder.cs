using System.Collections.Generic;
using UnityEngine;

// Trading with a merchant: after his dialog (if any) the player puts together an offer from both
// inventories; the merchant takes it when it does not give him too little, and trading goes on
// until the player leaves.
public class MerchantFeeder : TradeFeeder
{
    private Merchant Merchant;
    private DialogObject Dialog;

    public MerchantFeeder(Merchant owner, DialogObject dialog = null)
    {
        Owner = Merchant = owner;
        AddMoveInEvents();
        if (dialog != null)
        {
            Dialog = dialog;
            AddDialogTextEvents(Dialog);
        }
        // The table starts empty, and the player builds the offer.
        AddTradeEvent(new List<InventoryItem>(), new List<InventoryItem>());
    }

    public Merchant GetMerchant()
    {
        return Merchant;
    }

    public override void OnCounterOffer()
    {
        TradeEventBehaviour trade = GetTradeBehaviour();

        // With an empty table a new trade event is queued and nothing is valued, so trading goes
        // on.
        if (IsCurrentOfferEmpty())
        {
            AddTradeEvent(CopyItems(trade.GetPlayerItems()), CopyItems(trade.GetOwnerItems()));
            return;
        }

        if (IsCurrentOfferAcceptable())
        {
            CompleteTrade();
            // After a trade the table starts empty again, and trading continues until the player
            // leaves.
            AddTradeEvent(new List<InventoryItem>(), new List<InventoryItem>());
            return;
        }

        // refused: the same offer comes back so that the player can improve it
        Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.Cross, Owner.gameObject);
        // The offer is copied before the items go back, so the new event gets it as it stood.
        List<InventoryItem> playerOffer = CopyItems(trade.GetPlayerItems());
        List<InventoryItem> ownerOffer = CopyItems(trade.GetOwnerItems());
        trade.PutTradeItemsBackToInventory(true);
        AddTradeEvent(playerOffer, ownerOffer);
    }

    public override void OnOfferAccepted()
    {
        // Leaving with an empty table just moves out. A non-empty one is traded only if
        // acceptable.
        if (!IsCurrentOfferEmpty())
        {
            if (!IsCurrentOfferAcceptable())
            {
                // an unfair offer is refused as in OnCounterOffer: it comes back
                OnCounterOffer();
                return;
            }
            CompleteTrade();
        }
        AddMoveOutEvents();
    }

    public override void OnOfferDeclined()
    {
        AddMoveOutEvents();
    }
}
