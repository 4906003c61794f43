/*
 * Looks up item data in the ItemDatabase by ItemType and creates item objects from prefabs. Every
 * lookup scans Database.Data in order and uses the first entry with a matching type. Missing
 * entries give fallbacks instead of errors: the None texture, a value of 0, a placeholder name, or
 * hidden.
 */
using UnityEngine;
using System;
using System.Xml;

[Serializable]
public class ItemAmountPair
{
    public ItemType ItemType;
    public int      Count;
}

public class ItemManager : MonoBehaviour
{
    public ItemDatabase Database;

    public Texture2D SlotTexture;
    public Texture2D SlotHoverTexture;
    public Texture2D SlotPlusTexture;
    public Texture2D SlotMinusTexture;
    public Texture2D SlotCheckTexture;

    public Texture2D SlotWhiteTexture;

    public Texture2D GetTexture(ItemType type)
    {
        InventoryData data = Database.Data.Find(delegate(InventoryData item) { return item.ItemType == type; });

        if (data == null || data.Texture == null)
        {
            // A missing texture falls back to ItemType.None's texture. If None has none either,
            // the call returns null instead of recursing again.
            return type == ItemType.None ? null : GetTexture(ItemType.None);
        }

        return data.Texture;
    }

    public float GetValue(ItemType type, int itemsBought = 0)
    {
        InventoryData data = Database.Data.Find(delegate(InventoryData item) { return item.ItemType == type; });

        if (data == null)
        {
            return 0.0f;
        }

        return data.GetValue(itemsBought);
    }

    public string GetName(ItemType type)
    {
        InventoryData data = Database.Data.Find(delegate(InventoryData item) { return item.ItemType == type; });

        if (data == null || data.Name == string.Empty)
        {
            // The fallback name includes the enum name, so an unnamed item can still be identified
            // on screen.
            return "The one who shall not be named: " + type.ToString();
        }

        return Language.Get(data.Name);
    }

    public bool GetHideInPlayerInventory(ItemType type)
    {
        InventoryData data = Database.Data.Find(delegate(InventoryData item) { return item.ItemType == type; });

        // Types with no entry or an empty name count as hidden, so Inventory leaves them out of
        // the player's grid.
        if (data == null || data.Name == string.Empty)
        {
            return true;
        }

        return data.HideInPlayerInventory;
    }

    public InventoryData GetEntry(ItemType type)
    {
        return Database.Data.Find(delegate(InventoryData item) { return item.ItemType == type; });
    }

    public bool HasPrefab(ItemType type)
    {
        InventoryData data = Database.Data.Find(delegate(InventoryData item) { return item.ItemType == type; });
        return data != null && data.Prefab != null;
    }

    public GameObject CreateItem(ItemType type)
    {
        return CreateItem(type, Vector3.zero);
    }

    public GameObject CreateItem(ItemType type, float x, float z)
    {
        return CreateItem(type, new Vector3(x, 0.0f, z));
    }

    public GameObject CreateItem(ItemType type, Vector3 position)
    {
        // A matching entry without a prefab logs an error and the scan goes on, so a later
        // duplicate entry with a prefab can still be used; null is returned if none is found.
        foreach (InventoryData data in Database.Data)
        {
            if (data.ItemType ==  type)
            {
                if (data.Prefab != null)
                {
                    DebugUtil.Log(DebugType.ItemCreation);
                    GameObject item = (GameObject)Instantiate(data.Prefab, position, Quaternion.identity);   

                    return item;
                }
                else
                {
                    Debug.LogError("Prefab for '" + type + "' does not exist");
                }
            }
        }

        return null;
    }

    public SerializableAgent LoadItem(System.Xml.XmlReader reader)
    {
        // The object is created at the origin. Its position is left to the returned agent's own
        // loading.
        ItemType itemType = (ItemType)Convert.ToInt32(reader.GetAttribute("ItemType"));
        GameObject itemGameObject = CreateItem(itemType);

        return itemGameObject.GetComponent<SerializableAgent>();
    }

    // Spawns items in the world through a loot dropper.
    public void SpawnItem(ItemType type, Vector3 position, int amount = 1, float minDistance = 1.5f, float maxDistance = 1.5f)
    {
        // Each of the amount items is created at the given position and then handed to one shared
        // LootDropper, set up with the given minimum and maximum distances.
        GameObject lootDropper = new GameObject("Loot Dropper");
        lootDropper.transform.position = position;
        LootDropper drop = lootDropper.AddComponent<LootDropper>();
        drop.MinimumDistance = minDistance;
        drop.MaximumDistance = maxDistance;

        for (int i = 0; i < amount; i++)
        {
            drop.Drop(CreateItem(type, position));
        }

        drop.DestroyWhenFinished(false);
    }
}
