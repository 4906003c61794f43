/*
 * Grants the player a tool when this object is picked up by them. An axe replaces the hoe in their
 * tool set, while a hoe is only added if it is missing.
 */
using System.Xml.Serialization;
using UnityEngine;

public class Axe : MonoBehaviour {

	public float TimeNeededToChop;

	public void OnPickedUp(BaseCharacter owner)
	{
		if(GetComponent<HandHeldObject>().ItemType == ItemType.Axe
		    && owner == Control.GetPlayer())
		{

			if(!Control.GetPlayer().HasTool(ItemType.Axe))
			{
				// The hoe is removed only the first time the axe is gained; picking up the axe
				// again leaves the tools unchanged.
				Control.GetPlayer().RemoveTool(ItemType.Hoe);
				Control.GetPlayer().AddTool(ItemType.Axe);
			}
			
		}	

		if(GetComponent<HandHeldObject>().ItemType == ItemType.Hoe
		    && owner == Control.GetPlayer())
		{

			if(!Control.GetPlayer().HasTool(ItemType.Hoe))
			{
				Control.GetPlayer().AddTool(ItemType.Hoe);
			}
			
		}
	}
}
