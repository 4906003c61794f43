/*
 * Grants the player a tool when this object is picked up by them. A shovel replaces the rake in
 * their tool set, while a rake is only added if it is missing.
 */
using System.Xml.Serialization;
using UnityEngine;

public class Shovel : MonoBehaviour {

	public float TimeNeededToDig;

	public void OnPickedUp(BaseCharacter owner)
	{
		if(GetComponent<HandHeldObject>().ItemType == ItemType.Shovel
		    && owner == Control.GetPlayer())
		{

			if(!Control.GetPlayer().HasTool(ItemType.Shovel))
			{
				// The rake is removed only the first time the shovel is gained; later pickups
				// leave the tools unchanged.
				Control.GetPlayer().RemoveTool(ItemType.Rake);
				Control.GetPlayer().AddTool(ItemType.Shovel);
			}
			
		}	

		if(GetComponent<HandHeldObject>().ItemType == ItemType.Rake
		    && owner == Control.GetPlayer())
		{
			
			if(!Control.GetPlayer().HasTool(ItemType.Rake))
			{
				Control.GetPlayer().AddTool(ItemType.Rake);
			}		
			
		}
	}
}
