using UnityEngine;

public class Storage : BaseStorage {
	public override bool CanTakeItemType(ItemType type)
	{
		return true;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(Input.GetKeyDown(KeyCode.I) || Input.GetKeyDown(KeyCode.C)) {
			GetComponent<InventoryMenu>().Toggle();
		}
		
		
		RaycastHit hit;
		if(Input.GetMouseButtonDown(1) && collider.Raycast(Control.GetCurrentCamera().ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity)) {
			OnMouseDown();
		}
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
		
		// The click is consumed before branching, so every path below counts as handled.
		GameState.MouseDownUsed();
		
		if(Control.GetPlayer().EstimatedObjectInHand != ItemType.Empty && !Control.GetPlayer().HasTool(Control.GetPlayer().EstimatedObjectInHand))
		{			
			if(Item.IsCollectable(Control.GetPlayer().EstimatedObjectInHand) || Control.GetPlayer().EstimatedObjectInHand == ItemType.Crate)
			{	
				// An empty crate with no pending tasks has nothing to store, so the menu opens
				// instead.
				if(Control.GetPlayer().GetObjectInHandType() == ItemType.Crate && Control.GetPlayer().ObjectInHand.GetComponent<Crate>().IsEmpty() 
                   && Control.GetPlayer().GetTaskQueue().IsEmpty())
				{
					GetComponent<InventoryMenu>().Open();
				}
				else
				{
					Control.GetPlayer().AddTask(new StoreTask(this, Control.GetPlayer()));
				}
			}
			else
			{
				GetComponent<InventoryMenu>().Open();
			}
		}
		else
		{
			GetComponent<InventoryMenu>().Open();
		}
	}
}
