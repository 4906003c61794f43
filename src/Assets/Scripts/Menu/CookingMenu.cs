/*
 * Runs a modal cooking menu for one oven that lists every dish available to the player with its
 * ingredients, cooking time and star rating. Open switches the game into UI mode, enables the
 * component so OnGUI draws, and pauses the player's task queue; Close reverses all three. From a
 * row the player can start cooking in the target oven, or leave for the "CookingGame" level to
 * learn or train that dish after an autosave. Screen positions are offsets from the screen centre,
 * so the layout stays centred at any resolution.
 */
using UnityEngine;
using System.Collections.Generic;

public class CookingMenu : MonoBehaviour
{
	private Texture2D BackgroundTexture = null;
	private Texture2D Star1Texture = null;
	private Texture2D Star2Texture = null;
	private Texture2D Star3Texture = null;
	private Texture2D DoneTickTexture = null;
	
	/// <summary>
	/// Set by Open and used by the cook button, so cooking assumes Open ran first.
	/// </summary>
	private Oven TargetOven = null;

	private GUIStyle Headline = null;

	private void Start()
	{
		BackgroundTexture = (Texture2D)Resources.Load("UI/Cooking/Background");
		Star1Texture = (Texture2D)Resources.Load("UI/Cooking/Star1");
		Star2Texture = (Texture2D)Resources.Load("UI/Cooking/Star2");
		Star3Texture = (Texture2D)Resources.Load("UI/Cooking/Star3");
		DoneTickTexture = (Texture2D)Resources.Load("UI/DoneTick");
	}

	public void Open(Oven target)
	{
		// OnGUI is only called while the component is enabled, so enabling it here is what shows
		// the menu.
		GameState.Mode = GameMode.UI;
		enabled = true;
		TargetOven = target;
		Control.GetPlayer().GetTaskQueue().SetIsPerforming(false);
	}

	public void Close()
	{
		GameState.Mode = GameMode.Normal;
		enabled = false;
		Control.GetPlayer().GetTaskQueue().SetIsPerforming(true);
	}

	void OnGUI()
	{
		DrawBackground();
		DrawHeader();
		DrawCloseButton();
		
		List<Dish> allDishes = Control.GetDishManager().GetDishes();
		// Rows start 5 pixels down and advance 49 per drawn dish, so dishes that are not available
		// leave no gap.
		int y = 5;
		for(int i=0; i<allDishes.Count; ++i)
		{
			if(allDishes[i].IsAvailableToPlayer())
			{
				DrawMenuRow(Language.Get(allDishes[i].Data.Name), y, allDishes[i]);
				y+=49;
			}
		}
	}

	private void DrawBackground()
	{
		// Centred on the texture size and then shifted 14 pixels left.
		Rect menuRect = new Rect((Screen.width-BackgroundTexture.width)/2-14, (Screen.height-BackgroundTexture.height)/2, BackgroundTexture.width, BackgroundTexture.height);
		GUI.DrawTexture(menuRect, BackgroundTexture);
	}

	private void DrawHeader()
	{
		// The style is built once and cached, because OnGUI runs many times per frame.
		if(Headline == null) 
		{
			Headline = new GUIStyle(Styles.Label);
			Headline.fontSize = 30;
		}

		// Column positions are offsets from this base, for example the time column sits at
		// -251+221 = -30, matching the time text in each row.
		const int textXMax = -251;
		const int textYMax = -60;
		DrawText(Language.Get("COOKING_DISH"), textXMax-2, textYMax, Headline);
		DrawText(Language.Get("COOKING_TIME"), textXMax+221, textYMax, Headline);
		DrawText(Language.Get("COOKING_INGREDIENTS"), textXMax+420, textYMax, Headline);
	}

	private void DrawCloseButton()
	{
		Rect close = new Rect((Screen.width - 40)/2 + BackgroundTexture.width/2 - 50, (Screen.height - 40)/2 - BackgroundTexture.height/2 + 60, 40, 40);
		if(GUI.Button(close, "", Styles.GetCloseButtonStyle()))
		{
			Close();
			GameState.MouseDownUsed();
		}
	}

	private void DrawStarTexture(int y, Dish dish)
	{
		Texture2D texture = null;
		// A time of zero or less means the dish is not learned yet, so no star is drawn.
		if(dish.CookingTime > 0f)
		{
			// Stars come from exact equality: the 3-star time gives three stars, the 2-star time
			// gives two, and any other positive time gives one.
			if(dish.CookingTime == dish.Data.CookingTime3Stars)
			{
				texture = Star3Texture;
			}
			else if(dish.CookingTime == dish.Data.CookingTime2Stars)
			{
				texture = Star2Texture;
			}
			else
			{
				texture = Star1Texture;
			}
		}
		
		if(texture != null)
		{
			GUI.DrawTexture(new Rect((Screen.width-220)/2, (Screen.height-40)/2-180+y, 40, 40), texture);
		}
	}

	private void DrawMenuRow(string menuText, int y, Dish dish)
	{
		float time = dish.CookingTime;

		// A positive time shows train, time and stars; zero or negative shows the learn button
		// instead.
		if(time > 0f)
		{
			DrawTrainButton(y, dish);
			DrawText(Mathf.RoundToInt(time).ToString() + "s", -30, y+4, Styles.Label);
			DrawStarTexture(y, dish);
		}
		else
		{
			DrawLearnButton(y, dish);
		}
		DrawCookButton(y, dish);
		DrawText(menuText, -253, y+4, Styles.Label);
		DrawSlot(-480, y, dish.Data.ItemType);
		
		// Up to four ingredients are shown from the first four recipe states; unused slots show
		// the Empty item type.
		ItemType type1 = ItemType.Empty;
		ItemType type2 = ItemType.Empty;
		ItemType type3 = ItemType.Empty;
		ItemType type4 = ItemType.Empty;
		
		if(dish.Data.States.Length >= 1) type1 = dish.Data.States[0].Ingredient;
		if(dish.Data.States.Length >= 2) type2 = dish.Data.States[1].Ingredient;
		if(dish.Data.States.Length >= 3) type3 = dish.Data.States[2].Ingredient;
		if(dish.Data.States.Length >= 4) type4 = dish.Data.States[3].Ingredient;
		
		DrawSlot(0, y, type1);
		DrawSlot(50, y, type2);
		DrawSlot(100, y, type3);
		DrawSlot(150, y, type4);
	}

	private void DrawText(string text, int x, int y, GUIStyle style)
	{
		Rect area = new Rect((Screen.width-80)/2-70+x, (Screen.height-40)/2-170-5+y, 300, 40);
		
		// The colour is set back to white afterwards so that later GUI draws are not tinted black.
		GUI.color = Color.black;
		GUI.Label(area, text, style);
		GUI.color = Color.white;
	}

	private void DrawCookButton(int y, Dish dish)
	{
		// Cooking is disabled only for negative times; a time of exactly zero still allows it.
		if(dish.CookingTime < 0f)
		{
			GUI.enabled = false;
		}

		if(FarmGui.BigButton((Screen.width-140)/2+355, (Screen.height-40)/2-180+y, Language.Get("COOKING_COOK")))
		{
			// The menu closes before the check, so a failed attempt also leaves the menu.
			Close();
			GameState.MouseDownUsed();
			// Cooking needs at least one peppermint; otherwise a speech popup with a cross and the
			// peppermint icon appears over the player.
			if(Control.GetPlayer().GetInventory().GetAmount(ItemType.Peppermint) > 0)
			{
				TargetOven.StartCooking(dish);
			}
			else
			{
				Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.Cross, ItemType.Peppermint, Control.GetPlayer().gameObject);
			}
		}
		// Re-enabled so the disable above does not grey out the controls drawn after it.
		GUI.enabled = true;
	}

	private void DrawLearnButton(int y, Dish dish)
	{
		if(FarmGui.BigButton(Screen.width/2-130, (Screen.height-40)/2-180+y, Language.Get("COOKING_LEARN")))
		{
			// The autosave lets the farm state be restored after the cooking game level, and the
			// dish type passes to that level through Settings.
			GameState.Mode = GameMode.Normal;
			Control.GetSavegameManager().SaveGame("Autosave");
			Settings.SetInt("CookingGameDish", (int)dish.Data.ItemType);
			// The tutorial flag is set to 1 only for baked corn in chapter 040 while the
			// cooking-game tutorial mode is active, and to 0 in every other case.
			if(Control.GetStoryteller().CurrentChapter.GetName() == "CHAPTER_040_BAKED_CORN" && GameState.TutorialMode == TutorialMode.CookingGame && dish.Data.ItemType == ItemType.BakedCorn)
			{
				Settings.SetInt("CookingGameTutorial", 1);
			}
			else
			{
				Settings.SetInt("CookingGameTutorial", 0);
			}
			LevelLoader.LoadLevel("CookingGame");
		}
	}

	private void DrawTrainButton(int y, Dish dish)
	{
		if(FarmGui.SmallButton((Screen.width-130)/2, (Screen.height-40)/2-180+y, Language.Get("COOKING_TRAIN")))
		{
			GameState.Mode = GameMode.Normal;
			Control.GetSavegameManager().SaveGame("Autosave");
			Settings.SetInt("CookingGameDish", (int)dish.Data.ItemType);
			LevelLoader.LoadLevel("CookingGame");
		}
	}

	private void DrawSlot(int x, int y, ItemType slotType)
	{
		Rect slotArea = new Rect((Screen.width-40)/2+80+x, (Screen.height-40)/2-180+y, 40, 40);
		GUI.DrawTexture(slotArea, Control.GetItemManager().SlotTexture);
		GUI.DrawTexture(slotArea, Control.GetItemManager().GetTexture(slotType));
		
		// A tick marks the slot whose item type matches the collectable object the player holds.
		if(Control.GetPlayer().ObjectInHand != null && Control.GetPlayer().ObjectInHand.GetComponent<Collectable>() != null && Control.GetPlayer().ObjectInHand.GetComponent<HandHeldObject>().ItemType == slotType)
		{
			Rect tickArea = new Rect((Screen.width-40)/2+100+x, (Screen.height-40)/2-170+y, 32, 27);
			GUI.DrawTexture(tickArea, DoneTickTexture);
		}
	}
}
