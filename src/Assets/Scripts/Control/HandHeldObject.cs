using UnityEngine;

// If a HandHeldObject has a collider it should be on this prefab,
// OnMouseEnter/OnMouseExit also requires a collider.
[RequireComponent (typeof (MouseOverHighlight))]
public class HandHeldObject : Serializable
{
    public enum HandPositionType
    {
        Right,
        Left,
        Both,
        BothNoAttach,
    }

    public ItemType ItemType;
    public Vector3 LocalPosition;
    public Vector3 LocalRotation;
    public HandPositionType HandPosition;
    public string CarryAnimationOverride;

    // True it object should be dropped from the nearest neighbour.
    // False dropped from the character centre.
    public bool DropFromNearestNeighbour = false;

    public bool UpdatePositionOnDrop = true;

    /// <summary>
    /// A held object is never available for pickup, whoever asks.
    /// </summary>
    protected bool isPickedUp = false;

    protected bool canBePickedUp = true;
    protected BaseCharacter markedForPickupBy;

    /// <summary>
    /// Holds the serialized id of the marking character until OnDeserializationComplete turns it
    /// back into a reference. -1 means no character.
    /// </summary>
    protected int DeserializeMarkedForPickupBy = -1;

    void OnMouseDown()
    {
        if(GameState.Mode != GameMode.Controling || !enabled)
        {
            return;
        }

        // Note: OnMouseDown() is sent to the MouseOverHighlight script if available
        // If it gets moved to this script test that the above code works. 
        // This checks if an object in front have captured the mouse input already
        if(GameState.IsMouseDownUsed == true || GameState.IsMouseOverGui)
        {
            return;
        }

        if (!enabled)
        {
            return;
        }

        Control.GetPlayer().AddTask(new PickUpObjectTask(this, Control.GetPlayer(), true), false, false);

        GameState.MouseDownUsed();
    }

    /// <summary>
    /// Overwrites any earlier mark without telling the previous character.
    /// </summary>
    public void MarkForPickup(BaseCharacter character)
    {
        markedForPickupBy = character;
        BroadcastMessage("OnMarkedForPickup", SendMessageOptions.DontRequireReceiver);
    }

    public void AbortPickup(BaseCharacter character)
    {
        // Only the character that made the mark can clear it, so a stale abort from someone else
        // leaves the current mark in place.
        if (markedForPickupBy == character)
        {
            markedForPickupBy = null;
            BroadcastMessage("OnPickupAborted", SendMessageOptions.DontRequireReceiver);
        }
    }

    protected void OnPickedUp(BaseCharacter owner)
    {
        markedForPickupBy = null;
        isPickedUp = true;
    }

    protected void OnDropped()
    {
        isPickedUp = false;
    }

    public bool IsPickedUp()
    {
        return isPickedUp;
    }

    public bool IsMarkedForPickup()
    {
        return markedForPickupBy != null;
    }

    public BaseCharacter IsMarkedForPickupBy()
    {
        return markedForPickupBy;
    }

    public void SetCanBePickedUp(bool value)
    {
        canBePickedUp = value;
    }

    public bool CanBePickedUpBy(BaseCharacter character)
    {
        if (!canBePickedUp)
        {
            return false;
        }

        // Pickup is allowed when nobody has marked the object, or when the asker is the one who
        // marked it.
        return !isPickedUp && (markedForPickupBy == null || markedForPickupBy == character);
    }

    public override string GetSerializationName()
    {
        return "HandHeldObject";
    }

    public override int GetSerializationVersion()
    {
        return 1;
    }

    protected override void OnSerialize(SerializerBaseWriter writer)
    {
        SerializerXmlWriter xmlWriter = writer as SerializerXmlWriter;

        // ItemType goes out as an XML attribute rather than an element, so OnDeserialize reads it
        // with GetAttribute before moving through the elements.
        xmlWriter.GetWriter().WriteAttributeString("ItemType", ((int)ItemType).ToString());
        writer.Write("Position", transform.position);
        writer.Write("IsPickedUp", isPickedUp);
        writer.Write("MarkedForPickupBy", markedForPickupBy);

        if (GetComponent<Collectable>() != null)
        {
            writer.Write("Amount", GetComponent<Collectable>().Amount);
        }
    }

    protected override void OnDeserialize(SerializerBaseReader reader, int id, int version)
    {
        ItemType = (ItemType)System.Convert.ToInt32(reader.GetAttribute("ItemType"));

        if (version >= 1)
        {
            // Elements are read in the order OnSerialize writes them. If Position is missing, the
            // rest is skipped and the fields keep their defaults.
            if (reader.ReadToFollowing("Position") == false)
            {
                return;
            }

            transform.position = reader.ReadVector();
            isPickedUp = reader.ReadBool("IsPickedUp");
            DeserializeMarkedForPickupBy = reader.ReadSerializable("MarkedForPickupBy");

            // Amount is only read when a Collectable is present, matching the write side. Adding
            // or removing the component between save and load shifts the reads.
            if (GetComponent<Collectable>() != null)
            {
                GetComponent<Collectable>().Amount = reader.ReadInt("Amount");
            }
        }
    }

    public override bool IsMainSerializable()
    {
        return true;
    }

    public override void OnDeserializationComplete()
    {
        // The id is resolved here, after loading, so the character it points to can be looked up
        // among the registered objects.
        if (DeserializeMarkedForPickupBy != -1)
        {
            SerializableAgent agent = (SerializableAgent)StandardControl.GetSerializeManager().GetRegisteredObject(DeserializeMarkedForPickupBy);
            if (agent != null)
            {
                markedForPickupBy = agent.GetComponent<BaseCharacter>();
            }
            else
            {
                Debug.LogError("'" + name + "' was supposed to be marked for pickup by id " + DeserializeMarkedForPickupBy + " but a character with that id does not exist");
            }
        }

        // This is awful hax but at least it ensures that no HandHeldObject is loaded at 0,0,0 due to XML errors.
        // It still doesn't fix the XML errors. Optimally it should know which objects belong together.
        if (transform.position == Vector3.zero)
        {
            Debug.LogWarning("Loaded HandHeldObject at 0,0,0. Destroying.");
            Destroy(gameObject);
        }
    }
}
