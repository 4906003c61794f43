/*
 * Handles player clicks on an item storage and draws its stock from the player's inventory. A
 * click picks a task for the player: store the item in hand here or at the nearest storage that
 * takes it, store gold, or take this storage's item type. UpdateVisuals turns child models on to
 * match the inventory count of ItemType, and GetPutItemPosition uses the same count to pick where
 * the next item goes.
 */
using UnityEngine;

[RequireComponent(typeof(MouseOverHighlight))]
public class ItemStorage : BaseStorage
{
    public ItemType ItemType;
    public float GotoPositionOffsetX;
    public float GotoPositionOffsetZ = -1;
    public ItemType[] AdditionalAllowedTypes;
    public bool IsUsable = true;
    public int ItemAmountMultiply = 1;

    private void Start()
    {
    }

    /// <summary>
    /// Accepts the primary ItemType first, then any entry in AdditionalAllowedTypes; anything else
    /// returns false.
    /// </summary>
    public override bool CanTakeItemType(ItemType type)
    {
        if (type == ItemType)
        {
            return true;
        }
        foreach (ItemType t in AdditionalAllowedTypes)
        {
            if (type == t)
            {
                return true;
            }
        }
        return false;
    }

    private void OnMouseDown()
    {
        if (!IsUsable)
        {
            return;
        }
        if (GameState.Mode != GameMode.Normal)
        {
            return;
        }
        if (GameState.IsMouseDownUsed || GameState.IsMouseOverGui)
        {
            return;
        }

        if (GameState.IsMouseDown(0))
        {
            GameState.MouseDownUsed();

            // If the hand holds a collectable item, it is stored here when allowed, otherwise at
            // the nearest fitting storage. Gold is stored here. Anything else means the player
            // takes this storage's ItemType.
            if (Item.IsCollectable(Control.GetPlayer().EstimatedObjectInHand))
            {
                BaseStorage targetStorage = this;

                if (!CanTakeItemType(Control.GetPlayer().EstimatedObjectInHand))
                {
                    // A tool that this storage won't accept is not stored; the click takes this
                    // storage's item instead.
                    if (Item.IsTool(Control.GetPlayer().EstimatedObjectInHand))
                    {
                        Control.GetPlayer().AddTask(new TakeFromStorageTask(this, ItemType, Control.GetPlayer(),
                                                                            new Vector3(0, 0.3f, -0.1f)), false, false);
                        return;
                    }
                    
                    targetStorage = null;

                    float closestDistance = Mathf.Infinity;
                    GameObject playerStorage = GameObject.FindGameObjectWithTag("PlayerStorage");
                    object[] itemStorages = FindObjectsOfType(typeof(ItemStorage));
                    // Only a storage's primary ItemType is matched here; AdditionalAllowedTypes is
                    // not checked in this search.
                    foreach (ItemStorage t in itemStorages)
                    {
                        if (t.ItemType == Control.GetPlayer().EstimatedObjectInHand)
                        {
                            float newDistance = Vector3.Distance(Control.GetPlayer().transform.position, t.transform.position);
                            if (newDistance < closestDistance)
                            {
                                targetStorage = t;
                                closestDistance = newDistance;
                            }
                        }
                    }
                    // The tagged player storage is used if it is nearer than the best match. When
                    // no ItemStorage matched, closestDistance is still Infinity, so any finite
                    // distance picks the player storage.
                    float newPlayerStorageDistance = Vector3.Distance(playerStorage.transform.position, Control.GetPlayer().transform.position);
                    if (newPlayerStorageDistance < closestDistance)
                    {
                        targetStorage = playerStorage.GetComponent<Storage>();
                    }

                }

                // Null means no storage was found to take the held item, so a cross popup is shown
                // over the player.
                if (targetStorage == null)
                {
                    Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.Cross,
                                                 Control.GetPlayer().EstimatedObjectInHand,
                                                 Control.GetPlayer().gameObject);
                }
                else
                {
                    Control.GetPlayer().AddTask(new StoreTask(targetStorage, Control.GetPlayer(), new Vector3(0, 0.3f, -0.1f)), false, false);    
                }
            }
            else if (Control.GetPlayer().EstimatedObjectInHand == ItemType.Gold)
            {
                Control.GetPlayer().AddTask(new StoreTask(this, Control.GetPlayer(), true), false, false);
            }
            else
            {
                Control.GetPlayer().AddTask(new TakeFromStorageTask(this, ItemType, Control.GetPlayer(), new Vector3(0, 0.3f, -0.1f)), false, false);
            }
        }
    }

    public void UpdateVisuals()
    {
        int amount = Control.GetPlayer().GetInventory().GetAmount(ItemType);

        // Child j is shown while j < amount * ItemAmountMultiply. For example, amount 2 with
        // multiplier 3 shows children 0 to 5. If this component or its renderer is disabled, every
        // child is hidden.
        for (int j = 0; j < transform.GetChildCount(); j++)
        {
            if ((renderer != null && !renderer.enabled) || !enabled)
            {
                transform.GetChild(j).renderer.enabled = false;
            }
            else
            {
                transform.GetChild(j).renderer.enabled = j < amount * ItemAmountMultiply;
            }
        }
    }

    public override void OnTakeItem()
    {
        UpdateVisuals();
    }

    public override Vector3 GotoPositionOffset()
    {
        return new Vector3(GotoPositionOffsetX, 0, GotoPositionOffsetZ);
    }

    public override Vector3 GetPutItemPosition()
    {
        int amount = Control.GetPlayer().GetInventory().GetAmount(ItemType) * ItemAmountMultiply;
        // Returns the position of the first hidden child, nudged -0.15 on z. When the scaled
        // amount passes the last child index, it returns a point 0.05 above the storage instead.
        // With 4 children, amount 2 gives child 2, and amount 4 gives the point above.
        return amount > transform.GetChildCount() - 1 ? transform.position + new Vector3(0, 0.05f, 0) : transform.GetChild(amount).position + new Vector3(0, 0, -0.15f);
    }
}
