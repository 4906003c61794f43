/*
 * A trading character whose inventory is seeded from one of two stock lists and topped up each day
 * toward per-item target amounts. Clicking it in normal mode queues a trade talk task, or, when
 * trading is off and the storyteller has a dialog for it, a plain talk task. The type, trade flag
 * and target table are saved, and older save versions skip the parts they lack.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Merchant : BaseCharacter
{
    public enum MerchantType
    {
        ScrapMerchant, MarketMerchant
    }
    public MerchantType Type;
    public bool WantsToTrade = true;
    /// <summary>
    /// Desired stock level per item type, filled by AddItem, read by RestockInventory and written
    /// to saves.
    /// </summary>
    private Dictionary<ItemType, int> TargetCount = new Dictionary<ItemType, int>();

    // Use this for initialization
    void Start()
    {
        base.Start();
        Inventory.SortItems = global::Inventory.SortItemsType.ByType;
        InitiateAnimations();
    }

    public void OnDayFinished()
    {
        RestockInventory();
    }

    private void RestockInventory()
    {
        foreach (KeyValuePair<ItemType, int> kv in TargetCount)
        {
            int missingAmount = kv.Value - Inventory.GetAmount(kv.Key);
            var count = 0;
            // The top-up is stepped rather than a full refill: a target of 30 with 12 in stock
            // leaves 18 missing, which falls in the over-15 band and adds 3. A shortfall of 4 or
            // less, or a surplus, adds 0.
            if (missingAmount > 60)
                count = 10;
            else if (missingAmount > 30)
                count = 5;
            else if (missingAmount > 20)
                count = 4;
            else if (missingAmount > 15)
                count = 3;
            else if (missingAmount > 10)
                count = 2;
            else if (missingAmount > 4)
                count = 1;
            Inventory.PutItem(kv.Key, count);
        }
    }

    public void SetMerchantType(MerchantType type)
    {
        Type = type;
    }

    public MerchantType GetMerchantType()
    {
        return Type;
    }

    public void AddScrapMerchantItems()
    {
        // Fetches the Inventory component if the field is still null, so the stock lists can be
        // added before it is assigned.
        if (Inventory == null)
            Inventory = GetComponent<Inventory>();
        AddItem(ItemType.MazeSeed, 1);
        AddItem(ItemType.Apple, 50, 30);
        AddItem(ItemType.Cucumber, 50, 30);
        AddItem(ItemType.Arrow, 500, 200);
        AddItem(ItemType.Surveillance, 2);
    }

    public void AddItem(ItemType type, int count, int targetCount = 0)
    {
        Inventory.PutItem(type, count);
        // Both branches end with the type mapped to targetCount, because the indexer assignment
        // also adds a missing key.
        if (!TargetCount.ContainsKey(type) && targetCount > 0)
            TargetCount.Add(type, targetCount);
        else
            TargetCount[type] = targetCount;
    }

    public void AddMarketMerchantItems()
    {
        if (Inventory == null)
            Inventory = GetComponent<Inventory>();
        AddItem(ItemType.SpriteSheet, 1);
        AddItem(ItemType.ExplosiveArrow, 1);
        AddItem(ItemType.ConfusionsPotion, 1);
    }

    public override float GetOthersObjectValueModifier(ItemType type)
    {
        // Returns a modifier of 0 for wood at a scrap merchant.
        if (Type == MerchantType.ScrapMerchant && type == ItemType.Wood)
            return 0;
        // Also returns 0 for every ItemType from Salad up to but not including UsedGlass; this
        // check depends on the order in which the enum is declared.
        if (type >= ItemType.Salad && type < ItemType.UsedGlass)
            return 0;
        return 1;
    }

    private void OnMouseDown()
    {
        if (GameState.Mode != GameMode.Normal)
            return;
        if (GameState.IsMouseDownUsed || GameState.IsMouseOverGui)
            return;
        if (WantsToTrade)
        {
            Control.GetPlayer().AddTask(new TalkToMerchantTask(this, Control.GetPlayer()), false);
            GameState.MouseDownUsed();
        }
        else
        {
            // With trading off, the click is ignored unless the storyteller returns a dialog for
            // this merchant.
            if (Control.GetStoryteller().RequestDialog(this) == null)
                return;
            Control.GetPlayer().AddTask(new TalkToTask(this, Control.GetPlayer()), false);
            GameState.MouseDownUsed();
        }
    }

    public override string GetSerializationName()
    {
        return "Merchant";
    }

    protected override void OnSerialize(SerializerBaseWriter writer)
    {
        base.OnSerialize(writer);
        writer.Write("MerchantType", (int)Type);
        writer.Write("WantsToTrade", WantsToTrade);
        // The entry count is written first so OnDeserialize knows how many type and count pairs
        // follow.
        writer.Write("NumTargetCounts", TargetCount.Count);
        foreach (KeyValuePair<ItemType, int> kv in TargetCount)
        {
            writer.Write("Type", kv.Key);
            writer.Write("Count", kv.Value);
        }
    }

    protected override void OnDeserialize(SerializerBaseReader reader, int id, int version)
    {
        base.OnDeserialize(reader, id, version);
        // Version 1 added the type and trade flag, and version 3 added the target table; saves
        // older than that keep the current values of those fields.
        if (version >= 1)
        {
            Type = (MerchantType)reader.ReadInt("MerchantType");
            WantsToTrade = reader.ReadBool("WantsToTrade");
        }
        if (version >= 3)
        {
            // Cleared first because Dictionary.Add throws on a key that is already present.
            TargetCount.Clear();
            int count=reader.ReadInt("NumTargetCounts");
            for(int i=0;i<count;i++)
            {
                ItemType type = reader.ReadItem("Type");
                int c = reader.ReadInt("Count");
                TargetCount.Add(type, c);
            }
        }
    }
}
