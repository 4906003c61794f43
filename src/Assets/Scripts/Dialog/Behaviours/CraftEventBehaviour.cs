/*
 * Runs a dialog event that shows an upgrade menu: a background texture, a close button, lines
 * linking each upgrade to the one it requires, and a clickable slot for each upgrade the current
 * chapter allows. Start loads the background and sorts the upgrade database, so it must run before
 * GetGuiHeight or Draw, which read the texture's size. Clicking a slot that is affordable and
 * whose requirement is met applies the upgrade, removes its cost from the inventory and sets
 * isFinished. IsEventFinished reports that flag, or true when Escape is pressed.
 */
using UnityEngine;
using System.Collections.Generic;

public class CraftEventBehaviour : BaseEventBehaviour {
	private bool isFinished;
	private Texture2D BackgroundTexture;
	private List<UpgradeData> SortedEntries = new List<UpgradeData>();

	public CraftEventBehaviour(DialogEvent dialogEvent, BaseFeeder feeder) : base(dialogEvent, feeder) {
	}
	
	public override void Start() {
		BackgroundTexture = (Texture2D)Resources.Load("UI/Backgrounds/UpgradeMenu");

		SortedEntries.AddRange(Control.GetUpgradeDatabase().Data);
		
		// Sorts rows top to bottom by y, and within a row right to left by x: (10,0), (50,0) and
		// (0,40) become (50,0), (10,0), (0,40).
		SortedEntries.Sort(delegate(UpgradeData data1, UpgradeData data2) {
			if(data1.MenuPosition.y == data2.MenuPosition.y) {
				return data2.MenuPosition.x.CompareTo(data1.MenuPosition.x);
			}
			
			return data1.MenuPosition.y.CompareTo(data2.MenuPosition.y);
		});
	}
	
	public override float GetGuiHeight() {
		// The extra 10 pixels leave a gap below the background, because DrawBackground places its
		// top at Screen.height minus this height minus heightOffset.
		return BackgroundTexture.height + 10;
	}

	public override void Draw(float heightOffset, int eventPosition) {
		// Nothing is drawn when eventPosition is greater than 1.
		if(eventPosition > 1) {
			return;
		}

		DrawBackground(heightOffset);
		DrawCloseButton(heightOffset);
		DrawEntries(heightOffset);
		
		// Re-enables GUI input for anything drawn after this event.
		GUI.enabled = true;
	}
	
	private void DrawBackground(float heightOffset) {
		int offset = GetInterfaceOffset();
		Rect rect = new Rect(offset, Screen.height - GetGuiHeight() - heightOffset, BackgroundTexture.width, BackgroundTexture.height);
	
		GUI.DrawTexture(rect, BackgroundTexture);
	}
	
	private void DrawCloseButton(float heightOffset) {
		// Puts the button near the right edge of a horizontally centred background; with screen
		// width 1024 and texture width 600, x is 512 + 300 - 30 = 782.
		Rect closeButtonRect = new Rect(Screen.width/2 + BackgroundTexture.width/2 - 30, Screen.height - BackgroundTexture.height - heightOffset, 40, 40);

		if(GUI.Button(closeButtonRect, string.Empty, Styles.GetCloseButtonStyle())) {
			Dialog.Finish();
			GameState.MouseDownUsed();
		}
	}
	
	/// <summary>
	/// Uses the entry's own texture first, then the texture of the item it sells, then the texture
	/// for ItemType.Nothing.
	/// </summary>
	private Texture2D GetUpgradeTexture(UpgradeData data) {
		if (data.UpgradeTexture != null) {
			return data.UpgradeTexture;
		}
			
		if(data.BuyableItem != ItemType.Nothing) {
			return Control.GetItemManager().GetTexture(data.BuyableItem);
		}
		
		return Control.GetItemManager().GetTexture(ItemType.Nothing);
	}
	
	private void DrawEntryConnections(float heightOffset) {
		int offset = GetInterfaceOffset();
		
		foreach(UpgradeData data in SortedEntries) {
			// Uses the same chapter filter as DrawEntries, so hidden upgrades get no lines.
			if(!Control.GetStoryteller().CurrentChapter.IsUpgradeAllowed(data.UniqueId)) {
				continue;
			}
			
			UpgradeData reqEntry = Control.GetUpgradeDatabase().GetEntry(data.RequiresUpgrade);
			
			// MenuPosition is measured from the top-left corner of the background.
			Vector2 origin = new Vector2(offset + data.MenuPosition.x, Screen.height - GetGuiHeight() - heightOffset + data.MenuPosition.y);
			
			if(reqEntry != null) {
				// The extra 40 moves the target to the bottom edge of the 40x40 prerequisite slot.
				Vector2 target = new Vector2(offset + reqEntry.MenuPosition.x, Screen.height - GetGuiHeight() - heightOffset + reqEntry.MenuPosition.y + 40);
				Color color = new Color(30.0f/255.0f, 12.0f/255.0f, 3f/255.0f);
				
				// Dark brown means the prerequisite is already built; the lighter grey-brown means
				// it is not.
				if(reqEntry.Upgrade == null || !reqEntry.Upgrade.GetWasUpgraded()) {
					color = new Color(128.0f/255.0f, 107.0f/255.0f, 90.0f/255.0f, 1.0f);
				}
				
				// Draw Children Connection
				if(data.MenuPosition.y == reqEntry.MenuPosition.y && data.MenuPosition.x > reqEntry.MenuPosition.x) {
					// Runs from the middle of this slot's left edge to the centre of the
					// prerequisite slot to its left in the same row.
					Drawing.DrawLine(origin + new Vector2(-20, 20), target + new Vector2(20, -20), color, 7);
				}
				// Draw Parent Connection
				else if(origin != target ) {
					Drawing.DrawLine(origin + new Vector2(20, 5), target + new Vector2(20, -5), color, 7);
				}
			}
		}
	}

	private void DrawEntries(float heightOffset) {
		int offset = GetInterfaceOffset();
		int count = 0;

		DrawEntryConnections(heightOffset);

		foreach(UpgradeData data in SortedEntries) {
			if(!Control.GetStoryteller().CurrentChapter.IsUpgradeAllowed(data.UniqueId)) {
				continue;
			}
			
			bool notUpgraded = data.Upgrade == null || !data.Upgrade.GetWasUpgraded();

			ItemType[] upgradeCostTypes = null;
			int[] upgradeCosts = null;
			int[] upgradeCostInventoryAmounts = null;
			
			// Cost arrays are built only for upgrades not yet made; otherwise null is passed and
			// the slot gets an empty cost label.
			if(notUpgraded) {
				upgradeCosts = new int[data.Cost.Count];
				upgradeCostTypes = new ItemType[data.Cost.Count];
				upgradeCostInventoryAmounts = new int[data.Cost.Count];
				
				for(int i=0;i<data.Cost.Count;i++){
					upgradeCostTypes[i] = data.Cost[i].ItemType;
					upgradeCosts[i] = data.Cost[i].Count;
					upgradeCostInventoryAmounts[i] = Control.GetPlayer().GetInventory().GetAmount(data.Cost[i].ItemType);
				}
			}
			
			Vector2 origin = new Vector2(offset + data.MenuPosition.x, Screen.height - GetGuiHeight() - heightOffset + data.MenuPosition.y);
		
			Color noRequirementColor = Color.white;
		
			// Upgrades whose requirement is unmet get a tinted backdrop, and their slot is drawn
			// at 0.4 alpha in a faded brown.
			if(!data.IsRequirementMet()) {
				noRequirementColor.r = 178.0f/255.0f;
				noRequirementColor.g = 150.0f/255.0f;
				noRequirementColor.b = 127.0f/255.0f;
				noRequirementColor.a = 0.4f;
				
				GUI.color = new Color(147.0f/255.0f, 126.0f/255.0f, 107.0f/255.0f);
				GUI.DrawTexture(new Rect(origin.x, origin.y, 40, 40), Control.GetItemManager().SlotWhiteTexture);
			}
				
			if(GuiHelper.DrawItemSlot(origin.x, origin.y, GetUpgradeTexture(data), -1, notUpgraded && data.IsRequirementMet(), true, Language.Get(data.UniqueId), false, -1, notUpgraded ? Language.Get("UPGRADE_MENU_COST") : string.Empty, upgradeCostTypes, upgradeCosts, upgradeCostInventoryAmounts, data.Upgrade != null && data.Upgrade.GetWasUpgraded(), noRequirementColor.a, null, null, 0, 0, 0, 0, noRequirementColor.r, noRequirementColor.g, noRequirementColor.b)) {
				// Affordability and the requirement are checked again at click time, so a click on
				// a slot the player cannot pay for does nothing.
				if(notUpgraded && CanPlayerAffordUpgrade(data) && data.IsRequirementMet()){
					OnUpgrade(data);
					isFinished = true;
				}
			}
			
			count++;
		}
	}

	/// <summary>
	/// Applies the upgrade effect, notifies the storyteller, gives any bought item to the player,
	/// and only then takes each cost from the inventory.
	/// </summary>
	private void OnUpgrade(UpgradeData data) {
		if(data.Upgrade != null) {
	    	data.Upgrade.OnUpgrade();
	    }	
	    
	    Control.GetStoryteller().OnUpgradeBuilt(data.UniqueId);
		    
	    if(data.BuyableItem != ItemType.Nothing){	    	
	    	GameObject createdItem = Control.GetItemManager().CreateItem(data.BuyableItem);
			Control.GetPlayer().PickUpObject(createdItem.GetComponent<HandHeldObject>(), true);
	    }
	    
	    foreach(ItemAmountPair entry in data.Cost) {
	    	Control.GetPlayer().GetInventory().TakeItem(entry.ItemType, entry.Count);
	    }
	}
	
	private bool CanPlayerAffordUpgrade(UpgradeData data) {
		// Returns true when the cost list is empty.
		foreach(ItemAmountPair entry in data.Cost) {
			if(Control.GetPlayer().GetInventory().GetAmount(entry.ItemType) < entry.Count) {
				return false;
			}
		}

		return true;
	}
	
	private Rect GetLabelRect(Rect backgroundRect, int textPadding, int drawNumberOfSlotsPerPlayer, int distanceToNextSlot, int offset) {
		return new Rect(backgroundRect.xMin + offset + 5, backgroundRect.yMin + textPadding, drawNumberOfSlotsPerPlayer * distanceToNextSlot, 20);
	}

	public override bool IsEventFinished(float currentEventTime) {
		// Escape ends the event whether or not an upgrade was bought.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			return true;
		}

		return isFinished;
	}

	public override void DrawInspector(DialogObject dialog) {
	}
}
