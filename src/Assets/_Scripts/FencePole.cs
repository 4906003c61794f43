/*
 * Handles clicks on a fence pole. Clicks are allowed only if the current chapter permits picking
 * up fences, or if there is no storyteller or chapter. A pole whose parent fence is destructed is
 * chopped, with an axe or pickaxe put in hand first if needed. A pole on an intact fence is
 * chopped when an axe is in hand and picked up otherwise.
 */
using UnityEngine;

public class FencePole : AllowableFeature
{
	public override bool IsAllowed ()
	{
		bool allow = true;
		if(Control.GetStoryteller() == null || Control.GetStoryteller().CurrentChapter == null)
		{
			return true;
		}
		return Control.GetStoryteller().CurrentChapter.IsFeatureAllowed(BaseChapter.AllowableFeatures.PickupFences) == allow;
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
		
		if(!IsAllowed())
		{
			return;
		}		
		
		if(transform.parent.GetComponent<Fence>().IsDestructed())
		{
			if(Control.GetPlayer().EstimatedObjectInHand != ItemType.Axe && Control.GetPlayer().EstimatedObjectInHand != ItemType.Pickaxe)
			{
				// The pickaxe is preferred when owned; otherwise an axe is requested.
				ItemType itemType = ItemType.Axe;
				if(Control.GetPlayer().HasTool(ItemType.Pickaxe))
				{
					itemType = ItemType.Pickaxe;
				}
				
				Control.GetPlayer().AddTask(new CreateObjectInHandTask(itemType, Control.GetPlayer(), false), false);
			}
			
			Control.GetPlayer().AddTask(new AxePoleTask(this, Control.GetPlayer(), true), false);
		}
		else if(Control.GetPlayer().EstimatedObjectInHand == ItemType.Axe)
		{
			Control.GetPlayer().AddTask(new AxePoleTask(this, Control.GetPlayer(), true), false);
		}
		else
		{
			Control.GetPlayer().AddTask(new PickupPoleTask(this, Control.GetPlayer(), true), false);
		}
		
		GameState.MouseDownUsed();
	}
}
