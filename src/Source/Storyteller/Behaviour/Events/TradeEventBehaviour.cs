/*
 * Runs the trade screen of a dialog, where the player and the owner each move items from their
 * inventory into trade slots, and shows the balance and the buttons to offer, reset, accept or
 * decline. Start must run first, because it fetches both Inventory components that every transfer
 * and draw uses. Each change goes through the transfer helpers, which take items from an inventory
 * before they enter a slot and put them back when they leave, and then through OnOfferChanged,
 * which rewrites the player's tooltips. Draw runs on each GUI pass and advances the hold-to-repeat
 * timer, then draws the slots, buttons, scale and both inventories. The buttons call back into the
 * feeder, which every cast here assumes to be a TradeFeeder.
 */
using System.Collections.Generic;
using UnityEngine;

public class TradeEventBehaviour : BaseEventBehaviour
{
    /// <summary>
    /// The current offer for each side. PutItemIntoTradeSlot merges equal types, so a side normally
    /// has one entry per type, but ResetOffer appends entries without merging.
    /// </summary>
    private List<InventoryItem> PlayerItems = new List<InventoryItem>();
    private List<InventoryItem> OwnerItems = new List<InventoryItem>();

    private GUIStyle TextStyle;
    private BaseCharacter DrawInventoryOfCharacter;

    /// <summary>
    /// The previous offer, filled from outside through AddLastOffer*. IsOfferModified compares the
    /// current lists against these, and ResetOffer restores them.
    /// </summary>
    private List<InventoryItem> LastOfferPlayerItems = new List<InventoryItem>();
    private List<InventoryItem> LastOfferOwnerItems = new List<InventoryItem>();

    /// <summary>
    /// Both inventories stay null until Start runs, and every transfer and draw dereferences them.
    /// </summary>
    private Inventory PlayerInventory;

    private Inventory OwnerInventory;

    public TradeEventBehaviour(DialogEvent dialogEvent, BaseFeeder feeder)
        : base(dialogEvent, feeder)
    {
        Background = (Texture2D)Resources.Load("UI/Backgrounds/Trade");

        BaseCharacter owner = feeder.GetOwner();

        // Merchant status comes from the feeder's owner, while Start takes the owner's inventory
        // from DialogEvent.Character. A merchant gets offer and leave buttons with no accept or
        // reset, and may receive a single crafting item straight into the hand.
        if (owner.GetComponent<Merchant>() != null)
        {
            IsMerchant = true;
        }
    }

    private bool isFinished = false;

    /// <summary>
    /// Starts true and turns false for good the first time Draw gets a positive height offset.
    /// After that, GetGuiHeight reserves space only while EventPosition is 0 or 1.
    /// </summary>
    private bool isBottomEvent = true;

    private int EventPosition;

    private int TopMargin = 50;

    private int InventoryHeight = 350;

    private bool IsMerchant = false;

    private Texture2D Background;

    /// <summary>
    /// Hold-to-repeat state. StartHoldingMouseButton fills these on a click, and
    /// UpdateHoldMouseButton moves one more item each time the countdown reaches zero, until a
    /// MouseUp event arrives.
    /// </summary>
    private float HoldMouseButtonAddItemTime = -1f;
    private bool IsHoldingMouseButton = false;
    private Inventory HoldMouseButtonInventory = null;
    private ItemType HoldMouseButtonAddItemType;

    /// <summary>
    /// The current repeat interval in seconds, which shrinks on every repeat so that holding speeds
    /// up.
    /// </summary>
    private float HoldMouseButtonAddItemTotalTime;

    private bool HoldMouseButtonTransferToInventory = false;

    public void AddOfferPlayerItem(ItemType type, int count)
    {
        // Collectable types come out of the player's inventory, only as many as TakeItem yields.
        // Other types go into the slot at the full count, and nothing is taken from the inventory.
        if (Item.IsCollectable(type))
        {
            TransferFromInventoryToTradeSlot(PlayerInventory, PlayerItems, type, count);
        }
        else
        {
            PutItemIntoTradeSlot(PlayerItems, type, count);
        }
        OnOfferChanged();
    }
    public void AddOfferOwnerItem(ItemType type, int count)
    {
        TransferFromInventoryToTradeSlot(OwnerInventory, OwnerItems, type, count);
        OnOfferChanged();
    }

    /// <summary>
    /// Records one entry of the last offer without touching any inventory. Repeated calls for the
    /// same type become separate entries.
    /// </summary>
    public void AddLastOfferPlayerItem(ItemType type, int count)
    {
        InventoryItem inventoryItem = new InventoryItem();
        inventoryItem.Count = count;
        inventoryItem.ItemType = type;
        LastOfferPlayerItems.Add(inventoryItem);
    }
    public void AddLastOfferOwnerItem(ItemType type, int count)
    {
        InventoryItem inventoryItem = new InventoryItem();
        inventoryItem.Count = count;
        inventoryItem.ItemType = type;
        LastOfferOwnerItems.Add(inventoryItem);
    }

    public override void Start()
    {
        // The owner's inventory comes from the dialog event's character, and the player's from
        // Control.
        OwnerInventory = DialogEvent.Character.GetComponent<Inventory>();
        PlayerInventory = Control.GetPlayer().GetComponent<Inventory>();
    }

    public List<InventoryItem> GetPlayerItems()
    {
        return PlayerItems;
    }

    public List<InventoryItem> GetOwnerItems()
    {
        return OwnerItems;
    }

    public override float GetGuiHeight()
    {
        // While this is the bottom event or sits at position 0 or 1, the height is 140 + 350 + 50
        // = 540 pixels; otherwise it takes no height.
        if (isBottomEvent || EventPosition <= 1)
        {
            return 140 + InventoryHeight + TopMargin;
        }

        return 0;
    }

    private void UpdateHoldMouseButton()
    {
        if (!IsHoldingMouseButton)
        {
            return;
        }
        // A mouse release stops the repeat and leaves the timer values as they are;
        // StartHoldingMouseButton resets them on the next click.
        if (Event.current.type == EventType.MouseUp)
        {
            IsHoldingMouseButton = false;
            return;
        }

        HoldMouseButtonAddItemTime -= Time.deltaTime;
        if (HoldMouseButtonAddItemTime <= 0)
        {
            // Starting from 1.2, the first repeat fires after 1.2 s. Since 1.2 exceeds 1.0 it
            // drops to 0.5, then 0.5 × 0.93 = 0.465 s until the next repeat, then 0.432, and so
            // on, never below 0.05 s.
            if(HoldMouseButtonAddItemTotalTime > 1.0f)
            {
                HoldMouseButtonAddItemTotalTime-=0.7f;
            }
            HoldMouseButtonAddItemTotalTime = Mathf.Max(0.05f, HoldMouseButtonAddItemTotalTime * 0.93f);
            HoldMouseButtonAddItemTime = HoldMouseButtonAddItemTotalTime;

            // Each repeat moves exactly one item in the direction chosen at the click, using the
            // slot list that belongs to the clicked inventory.
            if (HoldMouseButtonTransferToInventory)
            {
                TransferFromTradeSlotToInventory(HoldMouseButtonInventory, GetCurrentTradeSlotList(HoldMouseButtonInventory), HoldMouseButtonAddItemType, 1);
            }
            else
            {
                TransferFromInventoryToTradeSlot(HoldMouseButtonInventory, GetCurrentTradeSlotList(HoldMouseButtonInventory), HoldMouseButtonAddItemType, 1);
            }

            OnOfferChanged();
        }
    }

    public override void Draw(float heightOffset, int eventPosition)
    {
        // Only positions 0 and 1 draw; any later position returns at once.
        if (eventPosition > 1)
        {
            return;
        }
        // Created once on the first draw and reused afterwards.
        if (TextStyle == null)
        {
            TextStyle = new GUIStyle(Styles.IngameTextMiddleCenter);
            TextStyle.normal.textColor = Color.black;
            TextStyle.alignment = TextAnchor.UpperCenter;
        }

        // Advances the hold-to-repeat timer once per Draw call, using Time.deltaTime.
        UpdateHoldMouseButton();

        EventPosition = eventPosition;

        if (heightOffset > 0)
        {
            isBottomEvent = false;
        }

        int leftOffset = GetInterfaceOffset();

        int labelPadding = 5;

        // The strip below the two inventories. With the 540-pixel height it starts at
        // Screen.height - 140 - heightOffset and is 540 - 10 - 350 - 50 = 130 pixels tall.
        Rect backgroundRect = new Rect(
            leftOffset,
            Screen.height - GetGuiHeight() - heightOffset + InventoryHeight + TopMargin,
            Screen.width - leftOffset * 2,
            GetGuiHeight() - 10 - InventoryHeight - TopMargin
            );
        // The background texture is drawn at its own size, 35 pixels left of the strip and 35
        // pixels above the top margin line.
        GUI.DrawTexture(new Rect(leftOffset - 35, Screen.height - GetGuiHeight() - heightOffset - 35 + TopMargin, Background.width, Background.height), Background);

        int textPadding = 10;

        int distanceToNextSlot = Control.GetItemManager().SlotTexture.width + textPadding;
        // With a 64-pixel slot texture the step is 74. For a 1000-pixel strip each half fits
        // floor((500 - 10) / 74) = 6 slots, and margin = floor(500 - 6 × 74) - 10 = 46, which
        // places the owner's column at an offset of 546.
        int drawNumberOfSlotsPerPlayer = Mathf.FloorToInt((backgroundRect.width / 2 - 10) / distanceToNextSlot);
        int margin = Mathf.FloorToInt(backgroundRect.width / 2 - (drawNumberOfSlotsPerPlayer) * distanceToNextSlot) - textPadding;

        Rect playerLabelRect = GetLabelRect(backgroundRect, labelPadding, drawNumberOfSlotsPerPlayer, distanceToNextSlot, 0);
        Rect ownerLabelRect = GetLabelRect(backgroundRect, labelPadding, drawNumberOfSlotsPerPlayer, distanceToNextSlot, Mathf.FloorToInt(backgroundRect.width / 2 + margin));

        GUI.Label(playerLabelRect, Language.Get("TRADE_MY_OFFER"), TextStyle);
        GUI.Label(ownerLabelRect, Language.Get("TRADE_NPC_OFFER"), TextStyle);

        // Slots and buttons stop reacting once the event has finished. The scale and the
        // inventories are drawn after GUI.enabled is restored.
        GUI.enabled = !isFinished;

        DrawTradeSlots(drawNumberOfSlotsPerPlayer, backgroundRect, textPadding, distanceToNextSlot, 0, PlayerInventory);
        DrawTradeSlots(drawNumberOfSlotsPerPlayer, backgroundRect, textPadding, distanceToNextSlot, Mathf.FloorToInt(backgroundRect.width / 2 + margin), OwnerInventory);

        if (eventPosition <= 1 || isBottomEvent)
        {
            DrawButtons(backgroundRect);
        }

        GUI.enabled = true;

        DrawScale(heightOffset);

        DrawTraderInventories(backgroundRect);
    }

    private List<InventoryItem> GetCurrentTradeSlotList(Inventory showInventory)
    {
        // Any inventory other than OwnerInventory, null included, maps to the player's list.
        List<InventoryItem> inventory = PlayerItems;
        if (showInventory == OwnerInventory)
        {
            inventory = OwnerItems;
        }
        return inventory;
    }

    private int TransferFromInventoryToTradeSlot(Inventory inventory, List<InventoryItem> tradeSlotList, ItemType itemType, int count)
    {
        // Only what TakeItem reports as taken enters the slot. Asking for more than the inventory
        // holds moves just the available amount, and a result of zero adds no entry.
        int cnt = inventory.TakeItem(itemType, count);
        if (cnt > 0)
        {
            PutItemIntoTradeSlot(tradeSlotList, itemType, cnt);
        }
        return cnt;
    }

    private int TransferFromTradeSlotToInventory(Inventory inventory, List<InventoryItem> tradeSlotList, ItemType itemType, int count)
    {
        // The slot gives up at most what it holds, and the inventory gets back exactly that
        // amount.
        int cnt = TakeItemFromTradeSlot(tradeSlotList, itemType, count);
        if (cnt > 0)
        {
            inventory.PutItem(itemType, cnt, false);
        }
        return cnt;
    }

    private void PutItemIntoTradeSlot(List<InventoryItem> tradeSlotList, ItemType itemType, int count)
    {
        // Merges into the first entry of the same type. A new type goes to the end of the list,
        // which is the next free slot on screen.
        for (int i = 0; i < tradeSlotList.Count; i++)
        {
            if (tradeSlotList[i].ItemType == itemType)
            {
                tradeSlotList[i].Count += count;
                return;
            }
        }

        InventoryItem toInsertItem = new InventoryItem();
        toInsertItem.Count = count;
        toInsertItem.ItemType = itemType;
        tradeSlotList.Add(toInsertItem);
    }


    private bool IsItemTypeInTradeSlot(List<InventoryItem> tradeSlotList, ItemType itemType)
    {
        for (int i = 0; i < tradeSlotList.Count; i++)
        {
            if (tradeSlotList[i].ItemType == itemType)
            {
                return true;
            }
        }
        return false;
    }

    private int TakeItemFromTradeSlot(List<InventoryItem> tradeSlotList, ItemType itemType, int count)
    {
        for (int i = 0; i < tradeSlotList.Count; i++)
        {
            if (tradeSlotList[i].ItemType == itemType)
            {
                int takenCount = count;
                // Clamps to what the slot holds: taking 5 from a slot of 3 returns 3 and empties
                // it.
                if (tradeSlotList[i].Count < count)
                {
                    takenCount = tradeSlotList[i].Count;
                }
                tradeSlotList[i].Count -= takenCount;

                // An emptied entry is removed, which shifts every later entry one slot to the
                // left.
                if (tradeSlotList[i].Count == 0)
                {
                    tradeSlotList.RemoveAt(i);
                }
                return takenCount;
            }
        }
        return 0;
    }

    private Rect GetLabelRect(Rect backgroundRect, int textPadding, int drawNumberOfSlotsPerPlayer, int distanceToNextSlot, int offset)
    {
        // The label spans the slot row of its side and sits 8 pixels above the given padding.
        return new Rect(
            backgroundRect.xMin + offset + 5,
            backgroundRect.yMin + textPadding - 8,
            drawNumberOfSlotsPerPlayer * distanceToNextSlot,
            50
        );
    }

    private void OnOfferChanged()
    {
        // TradeFeeder takes the giver first and the receiver second. With the names as written,
        // missingFarmMoney is the value of the owner's side minus the value of the player's side.
        float ownerItemValue = ((TradeFeeder)Feeder).GetTotalItemValue(PlayerItems, Control.GetPlayer(), Feeder.GetOwner()); // Multiply with our item value where the other doesnt have value
        float playerItemValue = ((TradeFeeder)Feeder).GetTotalItemValue(OwnerItems, Feeder.GetOwner(), Control.GetPlayer()); // Multiply with other item value where we dont have value
        float missingFarmMoney = playerItemValue - ownerItemValue;

        foreach (KeyValuePair<ItemType, int> entry in Control.GetPlayer().GetInventory().GetItems())
        {
            InventoryData item = Control.GetItemManager().GetEntry(entry.Key);
            // The owner's modifier only decides whether an item gets a hint; the count divides by
            // the base value. For example, 25 missing at a base value of 10 gives ceil(2.5) = 3,
            // and a player side already ahead gives a negative number, shown as 0.
            float itemValue = item.GetValue(0) * Feeder.GetOwner().GetOthersObjectValueModifier(entry.Key);
            if (itemValue > 0)
            {
                float missing = missingFarmMoney / item.GetValue(0);
                int missingCount = Mathf.CeilToInt(missing);
                if (missingCount < 0)
                {
                    missingCount = 0;
                }
                Control.GetPlayer().GetInventory().AddTooltipOverride(entry.Key,
                    Language.Get(item.Name) + "\n" + missingCount + " " + Language.Get("TRADE_NEEDED_TO_MATCH_VALUE"));
            }
        }
    }

    private void DrawTradeSlots(int drawNumberOfSlotsPerPlayer, Rect backgroundRect, int margin, int distanceToNextSlot, int offset, Inventory ownersInventory)
    {
        // Slots are drawn from last to first. Any index past the end of the list draws an empty
        // slot of type Individual with a count of 0.
        for (int i = drawNumberOfSlotsPerPlayer - 1; i >= 0; i--)
        {

            ItemType type = ItemType.Individual;

            int cnt = 0;

            if (ownersInventory == PlayerInventory)
            {
                if (i < PlayerItems.Count)
                {
                    type = PlayerItems[i].ItemType;
                    cnt = PlayerItems[i].Count;
                }
            }
            else
            {
                if (i < OwnerItems.Count)
                {
                    type = OwnerItems[i].ItemType;
                    cnt = OwnerItems[i].Count;
                }
            }
            // Types in these fixed ranges cannot be taken back out of a slot, and DrawItemSlot's
            // last argument is false for them.
            bool isUpgradeShield = type >= (ItemType)3001 && type <= (ItemType)3010 || type >= (ItemType)3500 && type <= (ItemType)3502;
            if (GuiHelper.DrawItemSlot(backgroundRect.xMin + margin + distanceToNextSlot * i + offset, backgroundRect.yMin + 30, type, cnt, !isUpgradeShield))
            {
                // The click is marked as used before the code decides whether anything moves.
                GameState.MouseDownUsed();

                if (type == ItemType.Individual || isUpgradeShield)
                {
                    continue;
                }
                // Arms the repeat and moves one item back at once; the repeat keeps returning that
                // type while the button is held.
                StartHoldingMouseButton(ownersInventory, type, true);
                TransferFromTradeSlotToInventory(ownersInventory, GetCurrentTradeSlotList(ownersInventory), type, 1);

                OnOfferChanged();
            }
        }
    }

    private void DrawButtons(Rect backgroundRect)
    {
        // A merchant has no accept or reset button, so its offer always goes through CounterOffer.
        if (IsMerchant)
        {
            if (FarmGui.BigButton(backgroundRect.xMax - 300, backgroundRect.yMax - 50, Language.Get("TRADE_MAKE_OFFER")))
            {
                CounterOffer();
            }
            if (FarmGui.BigButton(backgroundRect.xMax - 150, backgroundRect.yMax - 50, Language.Get("TRADE_LEAVE")))
            {
                DeclineOffer();
            }
        } else
        {
            // Any difference from the last offer replaces Accept with Make offer plus Reset.
            if (IsOfferModified()) // Active changes, make new offer
            {
                if (FarmGui.BigButton(backgroundRect.xMax - 300, backgroundRect.yMax - 50, Language.Get("TRADE_MAKE_OFFER")))
                {
                    CounterOffer();
                }
                if (FarmGui.BigButton(backgroundRect.xMax - 450, backgroundRect.yMax - 50, Language.Get("TRADE_RESET")))
                {
                    ResetOffer();
                }
                if (FarmGui.BigButton(backgroundRect.xMax - 150, backgroundRect.yMax - 50, Language.Get("TRADE_DECLINE")))
                {
                    DeclineOffer();
                }
            }
            else // Didnt change a thing, accept or decline
            {
                if (FarmGui.BigButton(backgroundRect.xMax - 300, backgroundRect.yMax - 50, Language.Get("TRADE_ACCEPT")))
                {
                    AcceptOffer();
                }
                if (FarmGui.BigButton(backgroundRect.xMax - 150, backgroundRect.yMax - 50, Language.Get("TRADE_DECLINE")))
                {
                    DeclineOffer();
                }
            }
        }
    }

    private void CounterOffer()
    {
        // Only marks the event as finished; the items stay in the slot lists for the feeder to
        // handle.
        isFinished = true;
        ((TradeFeeder)Feeder).OnCounterOffer();
    }
    
    private void ResetOffer()
    {
        // The current slot items return to their inventories first, then the last offer is rebuilt
        // by taking its items again. Each slot gets the recorded count rather than the value
        // TakeItem returns, and entries are appended without merging.
        PutTradeItemsBackToInventory(true);
        for (int i = 0; i < LastOfferPlayerItems.Count; i++)
        {
            InventoryItem inventoryItem = new InventoryItem();
            inventoryItem.ItemType = LastOfferPlayerItems[i].ItemType;
            inventoryItem.Count = LastOfferPlayerItems[i].Count;

            PlayerInventory.TakeItem(LastOfferPlayerItems[i].ItemType, LastOfferPlayerItems[i].Count);

            PlayerItems.Add(inventoryItem);
        }
        for (int i = 0; i < LastOfferOwnerItems.Count; i++)
        {
            InventoryItem inventoryItem = new InventoryItem();
            inventoryItem.ItemType = LastOfferOwnerItems[i].ItemType;
            inventoryItem.Count = LastOfferOwnerItems[i].Count;

            OwnerInventory.TakeItem(LastOfferOwnerItems[i].ItemType, LastOfferOwnerItems[i].Count);

            OwnerItems.Add(inventoryItem);
        }
    }

    private void AcceptOffer()
    {
        // Items stay in the slot lists; the public PutTradeItemsIntoOthersInventory performs the
        // exchange.
        isFinished = true;
        ((TradeFeeder)Feeder).OnOfferAccepted();
    }

    private void DeclineOffer()
    {
        isFinished = true;
        // Every offered item goes back to where it came from, and the lists are kept, not cleared.
        PutTradeItemsBackToInventory(false);
        ((TradeFeeder)Feeder).OnOfferDeclined();
    }

    public void PutTradeItemsIntoOthersInventory(bool clearItems)
    {
        // Create flying coins in UI for what owner sent (doenst change the amount they already added to their inventory.
        for (int i = 0; i < OwnerItems.Count; i++)
        {
            // Popups are staggered 0.9 s apart. Owner items come first at 0, 0.9 and so on, then
            // player items follow with negative counts.
            ItemPopup.Show(OwnerItems[i].ItemType, OwnerItems[i].Count, Control.GetPlayer(), i * 0.9f);
        }

        // create flying coins in UI
        for (int i = 0; i < PlayerItems.Count; i++)
        {
            ItemPopup.Show(PlayerItems[i].ItemType, -PlayerItems[i].Count, Control.GetPlayer(), (OwnerItems.Count + i) * 0.9f);
            // Player items already left the player's inventory when they were offered, so here
            // they only need to enter the owner's inventory.
            OwnerInventory.PutItem(PlayerItems[i].ItemType, PlayerItems[i].Count, false);
        }

        bool gotHandItem = false;
        // A single received item replaces a tool held in the hand, and that tool is destroyed.
        if (OwnerItems.Count == 1 && Control.GetPlayer().HasToolInHand())
        {
            Control.GetPlayer().DestroyObjectInHand();
        }

        if (OwnerItems.Count == 1 && Control.GetPlayer().ObjectInHand == null)
        {
            // Relies on enum order: types 5000 to 5999 and every type from CornSeed to SaladSeed
            // count as crafting objects.
            bool isCraftingObject = OwnerItems[0].ItemType >= (ItemType)5000 && OwnerItems[0].ItemType < (ItemType)6000 ||
                OwnerItems[0].ItemType >= ItemType.CornSeed && OwnerItems[0].ItemType <= ItemType.SaladSeed;
            // For a merchant, a single such item is created as a game object, given the count as
            // its Collectable amount, and picked up instead of going into the inventory.
            if (IsMerchant && isCraftingObject)
            {
                GameObject item = Control.GetItemManager().CreateItem(OwnerItems[0].ItemType);
                if (item.GetComponent<Collectable>() != null)
                {
                    item.GetComponent<Collectable>().Amount = OwnerItems[0].Count;
                }
                Control.GetPlayer().PickUpObject(item.GetComponent<HandHeldObject>());
                gotHandItem = true;
            }
        }

        // Otherwise every owner item, a single non-crafting one included, goes into the player's
        // inventory.
        if (!gotHandItem)
        {
            for (int i = 0; i < OwnerItems.Count; i++)
            {
                PlayerInventory.PutItem(OwnerItems[i].ItemType, OwnerItems[i].Count, false);
            }
        }
        // Without clearing, the lists still hold the traded items afterwards.
        if (clearItems)
        {
            PlayerItems.Clear();
            OwnerItems.Clear();
        }
    }

    public void PutTradeItemsBackToInventory(bool clearItems)
    {
        for (int i = 0; i < PlayerItems.Count; i++)
        {
            // Player items with types from 3000 to 4999 are not put back, while every owner item
            // is.
            if (PlayerItems[i].ItemType < (ItemType)3000 ||
                PlayerItems[i].ItemType >= (ItemType)5000
            )
            {
                PlayerInventory.PutItem(PlayerItems[i].ItemType, PlayerItems[i].Count, false);
            }
        }
        for (int i = 0; i < OwnerItems.Count; i++)
        {
            OwnerInventory.PutItem(OwnerItems[i].ItemType, OwnerItems[i].Count, false);
        }

        if (clearItems)
        {
            PlayerItems.Clear();
            OwnerItems.Clear();
        }
    }

    private void ClearZeroItems(ref List<InventoryItem> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            // Stepping i back after RemoveAt keeps the element that shifted into position i from
            // being skipped.
            if (list[i].Count == 0)
            {
                list.RemoveAt(i);
                i--;
            }
        }
    }

    private bool IsOfferModified()
    {
        // Zero-count entries are dropped first so that they don't count as changes.
        ClearZeroItems(ref PlayerItems);
        ClearZeroItems(ref LastOfferPlayerItems);
        ClearZeroItems(ref OwnerItems);
        ClearZeroItems(ref LastOfferOwnerItems);

        // The comparison is positional, so the same items in a different order count as modified.
        if (PlayerItems.Count != LastOfferPlayerItems.Count || OwnerItems.Count != LastOfferOwnerItems.Count)
        {
            return true;
        }

        for (int i = 0; i < PlayerItems.Count; i++)
        {
            if (PlayerItems[i].ItemType != LastOfferPlayerItems[i].ItemType ||
                PlayerItems[i].Count != LastOfferPlayerItems[i].Count)
            {
                return true;
            }
        }
        for (int i = 0; i < OwnerItems.Count; i++)
        {
            if (OwnerItems[i].ItemType != LastOfferOwnerItems[i].ItemType ||
                OwnerItems[i].Count != LastOfferOwnerItems[i].Count)
            {
                return true;
            }
        }
        return false;
    }

    private void DrawScale(float heightOffset)
    {
        float ratio = ((TradeFeeder)Feeder).CalculateItemValueRatio(PlayerItems, OwnerItems);

        int scaleLevel = 0;
        // Below 1 the level is -1, and below GetMinTargetValueRatio it is -2. Above 1 it is 1, and
        // above GetMaxTargetValueRatio it is 2. Exactly 1 stays 0.
        if (ratio < 1)
        {
            scaleLevel = -1;
            if (ratio < ((TradeFeeder)Feeder).GetMinTargetValueRatio())
            {
                scaleLevel = -2;
            }
        }
        if (ratio > 1)
        {
            scaleLevel = 1;
            if (ratio > ((TradeFeeder)Feeder).GetMaxTargetValueRatio())
            {
                scaleLevel = 2;
            }
        }

        string resourceName = "UI/Trading/Scale" + scaleLevel;
        // Level 0 with items on both sides, and the extreme levels with one side empty, use their
        // own textures. Every texture is loaded by path on each draw.
        if (scaleLevel == 0 && (PlayerItems.Count > 0 && OwnerItems.Count > 0))
        {
            resourceName = "UI/Trading/Scale0_1";
        }
        if (scaleLevel == 2 && (PlayerItems.Count == 0))
        {
            resourceName = "UI/Trading/Scale2_empty";
        }        
        if (scaleLevel == -2 && (OwnerItems.Count == 0))
        {
            resourceName = "UI/Trading/Scale-2_empty";
        }
        Texture2D scaleTexture = (Texture2D)Resources.Load(resourceName);

        // A 96-pixel image, centred horizontally, whose top sits 17 pixels above the strip.
        GUI.DrawTexture(new Rect((Screen.width - 96) / 2, Screen.height - GetGuiHeight() - heightOffset + InventoryHeight - 17 + TopMargin, 96, 96), scaleTexture);
    }

    private void StartHoldingMouseButton(Inventory inventory, ItemType type, bool transferToInventory)
    {
        IsHoldingMouseButton = true;
        HoldMouseButtonAddItemType = type;

        // The first repeat comes after 1.2 s, and UpdateHoldMouseButton shortens the interval from
        // there.
        HoldMouseButtonAddItemTime = 1.2f;
        HoldMouseButtonAddItemTotalTime = HoldMouseButtonAddItemTime;

        HoldMouseButtonInventory = inventory;
        HoldMouseButtonTransferToInventory = transferToInventory;
    }

    private void DrawTraderInventories(Rect backgroundRect)
    {
        // Owner Inventory
        OwnerInventory.DrawGui(
            new Rect(backgroundRect.xMin + backgroundRect.width - 310, backgroundRect.yMin - 350, 310, 340),
            Language.Get("TRADE_TRADER_INVENTORY"), 10, 10, 30
        );
        if (OwnerInventory.IsMouseDown())
        {
            // A click adds one item only while the side has fewer than six entries or already
            // holds that type, and it also arms the repeat.
            if (OwnerItems.Count < 6 || IsItemTypeInTradeSlot(OwnerItems, OwnerInventory.GetMouseDownItemType()))
            {
                StartHoldingMouseButton(OwnerInventory, OwnerInventory.GetMouseDownItemType(), false);
                TransferFromInventoryToTradeSlot(OwnerInventory, OwnerItems, OwnerInventory.GetMouseDownItemType(), 1);

                OnOfferChanged();
            }
        }

        PlayerInventory.DrawGui(
            new Rect(backgroundRect.xMin, backgroundRect.yMin - 350, 310, 340),
            Language.Get("TRADE_YOUR_INVENTORY"), 10, 10, 30
        );
        if (PlayerInventory.IsMouseDown())
        {
            // The same rule applies to the player's side, and here every type goes through
            // TakeItem, collectable or not.
            if (PlayerItems.Count < 6 || IsItemTypeInTradeSlot(PlayerItems, PlayerInventory.GetMouseDownItemType()))
            {
                StartHoldingMouseButton(PlayerInventory, PlayerInventory.GetMouseDownItemType(), false);
                TransferFromInventoryToTradeSlot(PlayerInventory, PlayerItems, PlayerInventory.GetMouseDownItemType(), 1);

                OnOfferChanged();
            }
        }
    }

    public override bool IsEventFinished(float currentEventTime)
    {
        // Escape declines and returns the items, so this same check already reports the event as
        // finished.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            DeclineOffer();
        }

        return isFinished;
    }

    public override void DrawInspector(DialogObject dialog)
    {
    }

}
