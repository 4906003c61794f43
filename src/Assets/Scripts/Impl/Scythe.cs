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
		
		// the golden scythe the professor hands over (Plant2) is kept as the tool he and the healing plant look for
		if(GetComponent<HandHeldObject>().ItemType == ItemType.GoldenScythe && owner == Control.GetPlayer())
			Control.GetPlayer().AddTool(ItemType.GoldenScythe);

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
