/*
 * Holds the upgrade tree, where each UpgradeData names its prerequisite by UniqueId and
 * UpgradeDatabase looks entries up by id or by Upgrade. An entry counts as upgraded only when it
 * has an Upgrade whose GetWasUpgraded is true, so unknown or empty ids count as not upgraded.
 * GetNotUpgradedData lists the entries still open whose prerequisite, if any, is done.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UpgradeData
{
    public string UniqueId;
    public string RequiresUpgrade;
    public Upgrade Upgrade;
    public ItemType BuyableItem;
    public List<ItemAmountPair> Cost;
    public Vector2 MenuPosition;
    public Texture2D UpgradeTexture;

    public bool IsRequirementMet()
    {
        bool requirement = true; //Requirement isn't in place, so requirement always is met.
        if (RequiresUpgrade == string.Empty)
            return true;
        return Control.GetUpgradeDatabase().WasUpgraded(RequiresUpgrade) == requirement;
    }
}

public class UpgradeDatabase : MonoBehaviour
{
    [SerializeField]
    public List<UpgradeData> Data;

    public UpgradeData GetEntry(string uniqueId)
    {
        if (uniqueId == string.Empty)
            return null;
        return Data.Find(item => item.UniqueId == uniqueId);
    }

    public UpgradeData GetEntry(Upgrade upgrade)
    {
        return Data.Find(item => item.Upgrade == upgrade);
    }

    public bool WasUpgraded(string uniqueId)
    {
        UpgradeData entry = GetEntry(uniqueId);
        if (entry == null)
            return false;
        return entry.Upgrade != null && entry.Upgrade.GetWasUpgraded();
    }

    public List<UpgradeData> GetNotUpgradedData()
    {
        List<UpgradeData> data = Data.FindAll(item => item.Upgrade == null || !item.Upgrade.GetWasUpgraded());
        for (int i = 0; i < data.Count; i++)
        {
            //Remove if upgrade requirement isn't met.
            if (data[i].RequiresUpgrade != string.Empty && !WasUpgraded(data[i].RequiresUpgrade))
            {
                // Stepping i back after RemoveAt keeps the element that shifted into slot i from
                // being skipped.
                data.RemoveAt(i);
                i--;
            }
        }
        return data;
    }
}
