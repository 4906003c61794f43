/*
 * Runs a timed juicing station. StartJuicing spends one glass and one ResourceTypeNeeded from the
 * player's inventory and shows a placeholder empty glass. Update moves the EggTimer until Duration
 * has passed, then swaps in a juice glass item. Clicks queue tasks that either start juicing or
 * pick up the finished glass, which OnJuicePickedUp hands to the character. Save and load keep the
 * juicing flag, start time and juice glass reference.
 */
using System;
using UnityEngine;

public class Juicer : Serializable
{
    public ItemType ResourceTypeNeeded;
    public ItemType GlasTypeCreated;
    public float Duration;

    private GameObject GlasOfJuice;
    private Vector3 GlasPosition;
    private GameObject EmptyGlassObject;
    private bool isJuicing;
    private EggTimer Timer;
    private float StartJuicingTime;
    private int DeserializeGlasOfJuiceId = -1;

    private void Start()
    {
        // The "Glass" child only marks where glasses appear; its position is kept and the child is
        // destroyed.
        Transform glas = transform.Find("Glass");
        GlasPosition = glas.position;
        Destroy(glas.gameObject);
        Timer = GetComponent<EggTimer>();
    }

    private void Update()
    {
        if (isJuicing)
        {
            // Progress is elapsed time over Duration, clamped to 0..1. With Duration 10 and 5
            // seconds elapsed, it is 0.5 and the timer gets 1.0.
            float progress = Mathf.Clamp01((GameState.Time - StartJuicingTime)/Duration);
            Timer.SetProgress(progress*2);

            // Clamping lets progress reach exactly 1 once the time has run out, which ends
            // juicing.
            if (progress == 1)
            {
                if(EmptyGlassObject != null)
                    Destroy(EmptyGlassObject);
                isJuicing = false;
                Timer.StartPulsing(2f);
                GlasOfJuice = Control.GetItemManager().CreateItem(GlasTypeCreated, GlasPosition);
            }
        }
    }

    private void OnMouseDown()
    {
        if (GameState.Mode != GameMode.Normal)
        {
            return;
        }
        if (GameState.IsMouseDownUsed || GameState.IsMouseOverGui)
        {
            return;
        }

        if (!enabled)
            return;


        // The click is marked used even while juicing, when no task is queued.
        if (GlasOfJuice != null)
        {
            Control.GetPlayer().AddTask(new PickUpFinishedGlasTask(this, Control.GetPlayer(), true),false,false);
        }
        else if(!isJuicing)
        {
            Control.GetPlayer().AddTask(new StartJuicingTask(this, Control.GetPlayer(), true),false,false);
        }
        GameState.MouseDownUsed();
    }

    public void StartJuicing()
    {
        if (isJuicing)
        {
            return;
        }
        
        // Needs at least one Glas and one ResourceTypeNeeded; otherwise nothing changes.
        if(Control.GetPlayer().GetInventory().GetAmount(ItemType.Glas) > 0 && Control.GetPlayer().GetInventory().GetAmount(ResourceTypeNeeded) > 0)
        {
            isJuicing = true;
            StartJuicingTime = GameState.Time;
            Timer.enabled = true;
            Control.GetPlayer().GetInventory().TakeItem(ItemType.Glas, 1);
            Control.GetPlayer().GetInventory().TakeItem(ResourceTypeNeeded, 1);
            EmptyGlassObject = Control.GetItemManager().CreateItem(ItemType.Glas, GlasPosition);
            // The empty glass is only for show and cannot be picked up; Update destroys it when
            // juicing ends.
            EmptyGlassObject.GetComponent<HandHeldObject>().SetCanBePickedUp(false);

            // Storage visuals are refreshed because the inventory counts just dropped.
            BaseStorage.UpdateAllStorageVisuals();
        }
    }

    public void OnJuicePickedUp(BaseCharacter owner)
    {
        if (GlasOfJuice != null)
        {
            owner.PickUpObject(GlasOfJuice.GetComponent<HandHeldObject>(), true);
            // Clearing the reference makes HasFinishedGlass false, so the next click can start
            // juicing again.
            GlasOfJuice = null;
        }
    }

    public bool IsJuicing()
    {
        return isJuicing;
    }

    public bool HasGlass()
    {
        return HasFinishedGlass() || isJuicing == true;
    }

    public bool HasFinishedGlass()
    {
        return GlasOfJuice != null;
    }

    #region Serialization
    public override string GetSerializationName()
    {
        return "Juicer";
    }

    public override int GetSerializationVersion()
    {
        return 1;
    }

    protected override void OnSerialize(SerializerBaseWriter writer)
    {
        writer.Write("IsJuicing", isJuicing);
        writer.Write("StartJuicingTime", StartJuicingTime);
        writer.Write("GlasOfJuice", GlasOfJuice);
    }

    protected override void OnDeserialize(SerializerBaseReader reader, int id, int version)
    {
        // Versions below 1 read nothing and keep default values.
        if(version >= 1)
        {
            isJuicing = reader.ReadBool("IsJuicing");
            StartJuicingTime = reader.ReadFloat("StartJuicingTime");
            // The glass is read as an id and resolved only in OnDeserializationComplete.
            DeserializeGlasOfJuiceId = reader.ReadSerializable("GlasOfJuice");
        }
    }

    public override void OnDeserializationComplete()
    {
        // Start may not have run yet, so the timer is looked up here if needed.
        if(Timer == null)
        {
            Timer = GetComponent<EggTimer>();
        }

        if (isJuicing)
        {
            Timer.enabled = true;
        }

        // Looks up the object registered under the saved id. If none is found, GlasOfJuice is left
        // unchanged.
        SerializableBase glasBase = StandardControl.GetSerializeManager().GetRegisteredObject(DeserializeGlasOfJuiceId);
        if(glasBase != null)
        {
            GlasOfJuice = glasBase.gameObject;
        }
    }

    public override bool IsMainSerializable()
    {
        return true;
    }
    #endregion
}
