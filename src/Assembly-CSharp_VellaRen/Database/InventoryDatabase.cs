/*
 * Item definitions whose value rises with the number of items bought, up to a cap, kept as a list
 * in a ScriptableObject asset.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class InventoryData
{
    public ItemType ItemType;
    public string Name;
    public Texture2D Texture;
    public GameObject Prefab;
    public float MinValue;
    public float MaxValue;
    public float ValueStep;
    public bool IsThrowable;
    public bool HideInPlayerInventory = false;

    public float GetValue(int itemsBought)
    {
        // Example: MinValue 10, ValueStep 2, MaxValue 15, 4 bought gives 10 + 8 = 18, clamped to
        // 15.
        return Mathf.Clamp(MinValue + ValueStep * itemsBought, MinValue, MaxValue);
    }
}

public class ItemDatabase : ScriptableObject
{
	public List<InventoryData> Data;
}
