/*
 * Keeps a count of items for each ItemType and draws them as a grid of slots. PutItem and TakeItem
 * change the counts in Items. Each DrawGui call rebuilds OrderedItems from those counts, drops
 * empty and player-hidden entries, sorts as SortItems asks and lays the result out row by row. A
 * click on a filled slot records its type and mouse button, which stay readable until the next
 * LateUpdate clears them. Saving writes one element per entry, and loading rebuilds the counts
 * from those elements.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class InventoryItem
{
    public ItemType ItemType;
    public int Count;
}

public class Inventory : Serializable
{
    public enum SortItemsType
    {
        DontSort,
        ByValue,
        ByType,
    }

    public static int DefaultWidth = GuiHelper.HalfBackgroundWidth;
    public static int DefaultHeight = 320;

    // Sort items at draw time because of possible increase in monery value.
    public SortItemsType SortItems;

    private Texture2D Slot;
    
    // Items are grouped by their ItemType
    private Dictionary<ItemType, int> Items = new Dictionary<ItemType, int>();

    // Items sorted by either type or value
    private List<KeyValuePair<ItemType, int>> OrderedItems = new List<KeyValuePair<ItemType, int>>();
    
    // Whether or not the mouse was pressed this frame.
    // GetMouseDownItemType is only valid in the frame when IsMouseDown return true, it is reset in LateUpdate() 
    protected ItemType MouseDownItemType = ItemType.None;
    protected int MouseDownButton = -1;

    private GUIStyle TextStyle;
    private Dictionary<ItemType, string> TooltipOverrides = new Dictionary<ItemType, string>();

    void Start()
    {
        Slot = Control.GetItemManager().SlotTexture;
    }

    private void SortItemsByValue()
    {
        // Ascending by money value, priced with zero items bought.
        OrderedItems.Sort
        (
            delegate(KeyValuePair<ItemType, int> pair1, KeyValuePair<ItemType, int> pair2)
            {
                return Control.GetItemManager().GetValue(pair1.Key, 0).CompareTo(Control.GetItemManager().GetValue(pair2.Key, 0));
            }
        );
    }

    private void SortItemsByType()
    {
        OrderedItems.Sort
        (
            delegate(KeyValuePair<ItemType, int> pair1, KeyValuePair<ItemType, int> pair2)
            {
                // Entries whose type values differ by more than 90 are ordered by type value, and
                // closer ones by money value. For example, types 10 and 200 sort by type, while
                // types 10 and 50 sort by value.
                if (Mathf.Abs(pair2.Key - pair1.Key) > 90)
                {
                    return pair1.Key.CompareTo(pair2.Key);
                }

                return Control.GetItemManager().GetValue(pair1.Key, 0).CompareTo(Control.GetItemManager().GetValue(pair2.Key, 0));
            }
        );
    }

    public void PutItem(ItemType type, int amount = 1, bool popupIcon = false)
    {
        // An unknown type starts at 0, so the first PutItem for a type simply sets its count.
        if (!Items.ContainsKey(type))
        {
            Items.Add(type, 0);
        }
        
        Items[type] += amount;

        if (popupIcon)
        {
            ItemPopup.Show(type, amount, GetComponent<BaseCharacter>());
        }
    }

    // Returns amount of type taken from inventory
    public int TakeItem(ItemType type, int amount = 1)
    {
        if (!Items.ContainsKey(type))
        {
            return 0;
        }

        // Asking for more than is held takes all of it. With 3 held, TakeItem(type, 5) returns 3
        // and leaves the entry at 0. The entry stays in Items, so it is still saved but no longer
        // drawn.
        if (Items[type] < amount)
        {
            amount = Items[type];
            Items[type] = 0;
        }
        else
        {
            Items[type] -= amount;
        }

        return amount;
    }

    public int GetAmount(ItemType type)
    {
        if (!Items.ContainsKey(type))
        {
            return 0;
        }

        return Items[type];
    }

    public Dictionary<ItemType, int> GetItems()
    {
        // This is the live dictionary, so a caller that changes it changes the inventory itself.
        return Items;
    }

    public void AddTooltipOverride(ItemType type, string text)
    {
        if (TooltipOverrides.ContainsKey(type))
        {
            TooltipOverrides[type] = text;
        }
        else
        {
            TooltipOverrides.Add(type, text);
        }
    }

    public void ClearTooltipOverrides()
    {
        TooltipOverrides.Clear();
    }

    private void UpdateOrderedItems()
    {
        OrderedItems.Clear();

        // Items flagged as hidden are left out when this is the player's inventory
        foreach (KeyValuePair<ItemType, int> keyValuePair in Items)
        {
            if (keyValuePair.Value > 0)
            {
                // An entry is kept unless this is the player's inventory and the item is marked
                // hidden. ItemManager also reports types with no database entry or no name as
                // hidden.
                if ((Control.GetPlayer().GetInventory() == this && Control.GetItemManager().GetHideInPlayerInventory(keyValuePair.Key) == false) || Control.GetPlayer().GetInventory() != this)
                {
                    OrderedItems.Add(keyValuePair);
                }
            }
        }

        // With DontSort, entries keep the dictionary's enumeration order.
        switch (SortItems)
        {
            case SortItemsType.ByValue:
                SortItemsByValue();
                break;

            case SortItemsType.ByType:
                SortItemsByType();
                break;
        }
    }
    
    private void LateUpdate()
    {
        // Clearing every frame keeps a click from one frame from being reported again later.
        MouseDownItemType = ItemType.None;
        MouseDownButton = -1;
    }

    public void DrawGui(Rect rect, string headline = "Your Inventory", int guiPadding = 6, int slotMargin = 6, int headlineHeight = 30)
    {
        UpdateOrderedItems();

        // Draw header then draw gui padding and then draw items
        Rect headlineRectangle = new Rect(rect.xMin + 8, rect.yMin + 4, rect.width, headlineHeight);
        GUI.Label(headlineRectangle, headline, Styles.Headline);
              
        // For example, a 300×320 rect with 64-pixel slots, a margin of 6 and a headline of 30
        // gives floor(290/70) = 4 rows and floor(300/70) = 4 columns. That is 16 slots, and any
        // entries past 16 are not drawn.
        int rows    = Mathf.FloorToInt((rect.height - headlineHeight) / (Slot.height + slotMargin));
        int columns = Mathf.FloorToInt(rect.width / (Slot.width + slotMargin));

        for (int y = 0; y < rows; ++y)
        {
            // Columns are visited right to left, but the index still runs left to right: slot
            // (x=2, y=1) with 4 columns shows entry 6.
            for (int x = columns - 1; x >= 0; --x)
            {
                int         index       = x + y * columns;
                // Slots past the last entry draw ItemType.Brick with amount 0 as an empty
                // placeholder.
                ItemType    itemType    = ItemType.Brick;
                int         amount      = 0;

                if (index < OrderedItems.Count)
                {
                    itemType = OrderedItems[index].Key;
                    amount   = OrderedItems[index].Value;
                }

                string tooltip = string.Empty;
                if (TooltipOverrides.ContainsKey(itemType))
                { 
                    tooltip = TooltipOverrides[itemType];
                }

                // Draw recipe for dishes
                string recipeText = string.Empty;
                ItemType[] recipeIcons = null;
                int[] recipeIconStates = null;

                // Item types from NormalDishOne through MoneyDish1 show a recipe, with one icon
                // for each ingredient state of the matching dish.
                if (itemType >= ItemType.NormalDishOne && itemType <= ItemType.MoneyDish1)
                {
                    recipeText = Language.Get("ITEM_RECIPE");
                    Dish dish = Control.GetDishManager().GetDish(itemType - 2999);
                    recipeIcons = new ItemType[dish.Data.States.Length];
                    for (int i = 0; i < recipeIcons.Length; i++)
                    {
                        recipeIcons[i] = dish.Data.States[i].Ingredient;
                    }
                }
                
                bool mouseDown = GuiHelper.DrawItemSlot(rect.xMin + guiPadding + (Slot.width + slotMargin) * x, rect.yMin + guiPadding + (Slot.height + slotMargin) * y + headlineHeight, itemType, amount, itemType != ItemType.Brick, true, tooltip,
                    false, -1, recipeText, recipeIcons, null, recipeIconStates);

                if (mouseDown)
                {
                    if (index < OrderedItems.Count)
                    {
                        MouseDownItemType = OrderedItems[index].Key;
                        GameState.MouseDownUsed();

                        if (Input.GetMouseButtonDown(1))
                        {
                            MouseDownButton = 1;
                        }

                        // This is checked after the right button, so if both go down in the same
                        // event, 0 is recorded.
                        if (Input.GetMouseButtonDown(0))
                        {
                            MouseDownButton = 0;
                        }
                    }
                }
            }
        }
    }

    public bool IsMouseDown()
    {
        // This is true only while the current GUI event is a mouse press, so it must be called
        // from GUI code.
        return MouseDownButton != -1 && Event.current.type == EventType.MouseDown;
    }

    public ItemType GetMouseDownItemType()
    {
        return MouseDownItemType;
    }

    public int GetMouseDownButton()
    {
        return MouseDownButton;
    }

    // Total money value of all items
    public float GetTotalItemValue()
    {
        float totalValue = 0.0f;

        foreach (KeyValuePair<ItemType, int> keyValuePair in Items)
        {
            // Each entry adds its unit value, with zero items bought, times its count; entries at
            // 0 add nothing.
            totalValue += Control.GetItemManager().GetValue(keyValuePair.Key, 0) * keyValuePair.Value;
        }

        return totalValue;
    }
    
    public override string GetSerializationName()
    {
        return "Inventory";
    }

    public override int GetSerializationVersion()
    {
        return 1;
    }

    protected override void OnSerialize(SerializerBaseWriter writer)
    {
        foreach (KeyValuePair<ItemType, int> keyValuePair in Items)
        {
            writer.WriteStartElement("InventoryItem");
            writer.Write("ItemId", (int)(keyValuePair.Key));
            writer.Write("Amount", keyValuePair.Value);
            writer.WriteEndElement();
        }
    }

    protected override void OnDeserialize(SerializerBaseReader reader, int id, int version)
    {
        Items.Clear();

        // Walks the XML nodes until the closing Inventory tag, or until a self-closing empty
        // Inventory element, which is read past first. Each InventoryItem element found on the way
        // is read as an ItemId and Amount pair.
        do
        {
            if ((reader as SerializerXmlReader).GetReader().Name == "Inventory")
            {
                if ((reader as SerializerXmlReader).GetReader().NodeType == XmlNodeType.EndElement)
                {
                    break;
                }
                else if ((reader as SerializerXmlReader).GetReader().NodeType == XmlNodeType.Element && (reader as SerializerXmlReader).GetReader().IsEmptyElement)
                {
                    (reader as SerializerXmlReader).GetReader().Read();
                    break;
                }
            }

            if ((reader as SerializerXmlReader).GetReader().Name == "InventoryItem" && (reader as SerializerXmlReader).GetReader().NodeType == XmlNodeType.Element)
            {
                if (version >= 1)
                {
                    ItemType itemType = (ItemType)reader.ReadInt("ItemId");
                    int amount = reader.ReadInt("Amount");

                    // PutItem adds to any existing count, so repeated entries for one type are
                    // summed.
                    PutItem(itemType, amount);
                }
            }
        }
        while ((reader as SerializerXmlReader).GetReader().Read());
    }
}
