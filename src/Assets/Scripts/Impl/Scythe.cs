using System.Xml.Serialization;
using UnityEngine;

public class Scythe : MonoBehaviour {
	
	public void OnPickedUp(BaseCharacter owner)
	{
		if(GetComponent<HandHeldObject>().ItemType == ItemType.Scythe
		   && owner == Control.GetPlayer())
		{
			
			if(!Control.GetPlayer().HasTool(ItemType.Scythe))
			{
				Control.GetPlayer().RemoveTool(ItemType.SeedBag);
				Control.GetPlayer().AddTool(ItemType.Scythe);
			}
			
		}	
		
		if(GetComponent<HandHeldObject>().ItemType == ItemType.SeedBag
		   && owner == Control.GetPlayer())
		{
			
			if(!Control.GetPlayer().HasTool(ItemType.SeedBag))
			{
				Control.GetPlayer().AddTool(ItemType.SeedBag);
			}
			
		}
	}
}
