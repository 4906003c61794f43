/*
 * Updates the player's tools when this object is picked up: a hammer replaces the watering can,
 * and a watering can is added if missing.
 */
using System.Xml.Serialization;
using UnityEngine;

public class Hammer : MonoBehaviour {
	
	public void OnPickedUp(BaseCharacter owner)
	{
		if(GetComponent<HandHeldObject>().ItemType == ItemType.Hammer
		   && owner == Control.GetPlayer())
		{
			
			if(!Control.GetPlayer().HasTool(ItemType.Hammer))
			{
				// The watering can is removed before the hammer is added, so picking up the hammer
				// swaps one tool for the other.
				Control.GetPlayer().RemoveTool(ItemType.WateringCan);
				Control.GetPlayer().AddTool(ItemType.Hammer);
			}
			
		}	
		
		if(GetComponent<HandHeldObject>().ItemType == ItemType.WateringCan
		   && owner == Control.GetPlayer())
		{
			
			if(!Control.GetPlayer().HasTool(ItemType.WateringCan))
			{
				Control.GetPlayer().AddTool(ItemType.WateringCan);
			}
			
		}
	}
}
