/*
 * Holds a fixed number of item slots (MaximumContent, default 4), each either ItemType.Empty or a
 * produce type, and shows them by toggling renderers on children of Contents named "<Name> <slot
 * number>". HarvestPlant fills the first empty slot, RemoveFromCrate clears the first matching one
 * and EmptyCrate clears them all. Start builds empty slots unless a load is in progress; in that
 * case OnDeserialize rebuilds the slots from saved data and refreshes the visuals.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class Crate : Serializable {

	public int MaximumContent = 4;

	public Transform Contents;


	/// <summary>
	/// Methods index this list from 0 to MaximumContent - 1, so its length must keep pace with
	/// MaximumContent.
	/// </summary>
	List<ItemType> Items = new List<ItemType>();


	void Start() {
		// Skipped during a load because OnDeserialize sets up the slots itself.
		if(!GameState.IsDeserializing)
		{
			InitiateItemsArray();
		}
	}

	void InitiateItemsArray() {
		Items.Clear();

		for(int i=0; i<MaximumContent; i++)
		{
			Items.Add(ItemType.Empty);
		}
	}

	/// <summary>
	/// Types without a case here get string.Empty, which HarvestPlant treats as not storable.
	/// </summary>
	string GetNameFromType(ItemType type)
	{
		switch(type)
		{
			case ItemType.Corn: return "Corn";
			case ItemType.Carrot: return "Carrot";
			case ItemType.Grape: return "Grape";
			case ItemType.Pumpkin: return "Pumpkin";
			case ItemType.Sugarbeet: return "Sugarbeet";
			case ItemType.Tomato: return "Tomato";
			case ItemType.Wheat: return "Wheat";
			case ItemType.Salad: return "Salad";
			case ItemType.Potato: return "Potato";
			case ItemType.Apple: return "Apple";
				case ItemType.Egg: return "Egg";

		}
		return string.Empty;
	}
	public List<ItemType> GetItems() {
		return Items;
	}
	// returns true if successful
	public bool HarvestPlant(ItemType type) {

		string name = GetNameFromType(type);

		if(name == string.Empty)
		{
			return false;
		}

		for(int i=0; i<MaximumContent; i++)
		{
			if(Items[i] == ItemType.Empty)
			{
				Items[i] = type;

				// Child names are 1-based: a Carrot placed at index 2 shows the child "Carrot 3".
				Contents.Find(name + " " + (i+1)).renderer.enabled = true;

				return true;
			}
		}

		return false;
	}

	void UpdateVisuals()
	{

		// disable all
		foreach(Transform transform in Contents)
		{
			transform.renderer.enabled = false;
		}

		// enable the ones which are there
		for(int i=0; i<MaximumContent; i++)
		{
			if(Items[i] != ItemType.Empty)
			{
				string name = GetNameFromType(Items[i]);

				Contents.Find(name + " " + (i+1)).renderer.enabled = true;
			}
		}

	}

	public void RemoveFromCrate(ItemType type)
	{
		for(int i=0; i<MaximumContent; i++)
		{
			// Only the first match is cleared, so removing one Corn from a crate holding two
			// leaves the other in place. Asking to remove Empty does nothing.
			if(Items[i] == type && type != ItemType.Empty)
			{
				Items[i] = ItemType.Empty;
				Contents.Find(GetNameFromType(type) + " " + (i+1)).renderer.enabled = false;
				return;
			}
		}
	}

	public bool IsEmpty()
	{
		for(int i=0; i<MaximumContent; i++)
		{
			if(Items[i] != ItemType.Empty)
			{
				return false;
			}
		}

		return true;
	}

	public bool IsFull()
	{
		for(int i=0; i<MaximumContent; i++)
		{
			if(Items[i] == ItemType.Empty)
			{
				return false;
			}
		}
		
		return true;
	}

	public void EmptyCrate()
	{
		for(int i=0; i<MaximumContent; i++)
		{
			Items[i] = ItemType.Empty;
		}

		UpdateVisuals();
	}

	void OnMouseDown()
	{
		if(GameState.Mode != GameMode.Ingame) 
		{
			return;
		}

		if(GameState.IsMouseDownUsed || GameState.IsMouseOverGui) // if the mouse down event was already used or a click on a gui elem happened, return  
		{
			return;
		}
				
		
		// The task is queued, and the click consumed, only when the hand item's enum value lies
		// among the 99 values starting at Corn.
		if(Control.GetPlayer().EstimatedObjectInHand >= ItemType.Corn && Control.GetPlayer().EstimatedObjectInHand < ItemType.Corn+99)
		{
			Control.GetPlayer().AddTask(new PutIntoCrateTask(this, Control.GetPlayer()));

			GameState.MouseDownUsed();

		}
	}

	#region serialization
	
	public override string GetSerializationName()
	{
		return "Crate";
	}
	
	public override int GetSerializationVersion()
	{
		return 1;
	}

	protected override void OnSerialize(SerializerBaseWriter writer)
	{
		// The size is written first so the reader knows how many Item entries follow.
		writer.Write("MaximumContent", MaximumContent);
		
		for(int i=0; i<MaximumContent; i++)
		{
			writer.Write("Item", Items[i]);
		}
	}

	protected override void OnDeserialize(SerializerBaseReader reader, int id, int version)
	{
		InitiateItemsArray();
		
		MaximumContent = reader.ReadInt("MaximumContent");
		
		for(int i=0; i<MaximumContent; i++)
		{
			Items[i] = reader.ReadItem("Item");
		}
		
		
		UpdateVisuals();
	}
	#endregion
}
