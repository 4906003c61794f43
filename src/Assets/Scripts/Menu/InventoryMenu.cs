/*
 * Shows the player's inventory as a window over this object's required BaseStorage, drawn only in
 * Normal game mode while the component is enabled. Clicking an item closes the window and queues a
 * TakeFromStorageTask for the clicked item type on the player. Open, Close and Toggle only switch
 * the component's enabled flag.
 */
using UnityEngine;

[RequireComponent(typeof(BaseStorage))]
public class InventoryMenu : MonoBehaviour
{
	private Texture2D Background;
	
	void Start()
	{
		Background = (Texture2D)Resources.Load("UI/Backgrounds/Inventory");
	}
	
	void OnGUI()
	{
		if(GameState.Mode != GameMode.Normal) 
			return;

		Inventory playerInventory = Control.GetPlayer().GetInventory();
		
		GUI.DrawTexture(new Rect((Screen.width - Background.width) / 2, (Screen.height - Background.height) / 2, Background.width, Background.height), Background);
		playerInventory.DrawGui(new Rect((Screen.width - Inventory.DefaultWidth) / 2, (Screen.height - Inventory.DefaultHeight) / 2, Inventory.DefaultWidth, Inventory.DefaultHeight), Language.Get("INGAME_YOUR_INVENTORY"), 6, 6, 30);

		// Closing first means the click is handled once, and the task is added behind the player's
		// other tasks.
		if(playerInventory.IsMouseDown() == true)
		{
			Close();
			Control.GetPlayer().AddTask(new TakeFromStorageTask(GetComponent<BaseStorage>(), playerInventory.GetMouseDownItemType(), Control.GetPlayer(), true), false, false);
			GameState.MouseDownUsed();
		}
		DrawCloseButton();
	}
	
	public void Close()
	{
		enabled = false;
	}
	public void Open()
	{
		enabled = true;
	}
	public void Toggle()
	{
		if(enabled)
		{
			Close();
		}
		else
		{
			Open();
		}
	}

	private void DrawCloseButton()
	{
		// The button sits at the top-right corner of the inventory area.
		Rect close = new Rect((Screen.width + Inventory.DefaultWidth - 40)/2, (Screen.height - Inventory.DefaultHeight - 40)/2, 40, 40);
		if(GUI.Button(close, "", Styles.GetCloseButtonStyle()))
		{
			Close();
			GameState.MouseDownUsed();
		}
	}
}
