/*
 * Draws the main menu with Unity's immediate-mode GUI and routes each button to a level load, a
 * submenu flag or a confirmation dialog. Start looks for the newest valid savegame once to decide
 * whether a resume button appears. OnGUI redraws every frame, choosing between the options panel
 * and the main menu, then layering the logo, language, save-game and credits panels on top. Update
 * polls the endless-mode dialog that DrawMainMenu opens and either starts the game or discards the
 * dialog. Submenu flags from the base menu choose which panels draw, and some of them also disable
 * the main buttons.
 */
using UnityEngine;

public class MainMenuGui : LanguageMenu {
	
	public Texture2D LogoTexture;
	Texture2D Background;
	Texture2D BackgroundBig;
	
	bool DrawCreditsMenu;
	GUIStyle CreditsHeadline;
	GUIStyle CreditsText;
	
	ModalDialog ConfirmEndlessModeDialog;
	
	bool ShowResumeButton;
	
	void Start () {
		
		BackgroundBig = Resources.Load("UI/Backgrounds/MainMenuBig") as Texture2D;
		Background = Resources.Load("UI/Backgrounds/MainMenu") as Texture2D;
		
		// check whether most recent entry can be loaded
		var saveData = GetMostRescentValidSavegame();
		ShowResumeButton = saveData != null && SavegameManager.DoesSavegameExist(saveData.Filename);
	}
	
	/// <summary>
	/// Returns the first entry of the preview list whose IsValid is set, in the list's own order,
	/// or null when the list is empty or holds no valid entry.
	/// </summary>
	SavegamePreviewData GetMostRescentValidSavegame()
	{
		//find most recent valid savegame
		var saves = GetSavegamePreviewData(true);
		for(int i=0; i<saves.Count; i++)
		{
			if(saves[i].IsValid)
			{
				return saves[i];
			}
		}
		return null;
	}
	
	void Update () {
		// The dialog reference stays set while it waits for an answer, so this check runs each
		// frame until Yes or No arrives; any other response leaves it untouched.
		if(ConfirmEndlessModeDialog != null)
		{
			if(ConfirmEndlessModeDialog.GetResponse() == ModalDialog.Response.Yes)
			{
				ConfirmEndlessModeDialog.OnResponseHandeled();
				GameObject.Destroy(ConfirmEndlessModeDialog.gameObject);
				StartEndlessGame();
			}
			else if(ConfirmEndlessModeDialog.GetResponse() == ModalDialog.Response.No)
			{
				ConfirmEndlessModeDialog.OnResponseHandeled();
				GameObject.Destroy(ConfirmEndlessModeDialog.gameObject);
				// Clearing the field stops the polling above, and the player stays in the menu.
				ConfirmEndlessModeDialog = null;
			}
		}
	}
	
	void OnGUI () {
		
		int screenThird = Mathf.RoundToInt(Screen.width / 3) ;
		
		// Centers a 740-pixel-tall layout vertically: at a height of 1080 the offset is (1080 -
		// 740) / 2 = 170, and at 720 it becomes -10, pushing the top off screen.
		int offset = (Screen.height - 740) / 2;
		
		if(DrawOptionsMenu)
		{
			DrawOptions(screenThird + (Screen.width - screenThird - 285)/2 - 90, offset + 320);
		}
		else
		{
			DrawMainMenu(screenThird, offset);	
		}
		// The pattern screenThird + (Screen.width - screenThird - w) / 2 centers an item of width
		// w in the area right of the first third; at a width of 1920 and a 500-pixel logo that is
		// 640 + (1280 - 500) / 2 = 1030.
		GUI.DrawTexture(new Rect(screenThird + (Screen.width - screenThird - LogoTexture.width)/2, offset, LogoTexture.width, LogoTexture.height), LogoTexture);
		
		// Overlays are drawn after the menu and logo so they appear on top of them.
		if(DrawLanguageMenu)
		{
			DrawChooseLanguage(screenThird + (Screen.width - screenThird - 734)/2 + 217, offset + 540);
		}
		
		if(DrawSerializationMenu)
		{
			DrawSaveGameMenu((Screen.width - 742)/2, (Screen.height - 517)/2);
		}
		
		if(DrawCreditsMenu)
		{
			DrawCredits();
		}
	}
	
	void DrawCredits()
	{
		// Both styles are built together on the first credits draw, so checking one of them is
		// enough, and later frames reuse them.
		if(CreditsHeadline == null)
		{
			CreditsHeadline= new GUIStyle(Styles.IngameTextMiddleCenter);
			CreditsHeadline.normal.textColor = Color.black;
			CreditsHeadline.fontSize = 40;
			
			CreditsText = new GUIStyle(Styles.IngameTextMiddleCenter);
			CreditsText.normal.textColor = Color.black;
			CreditsText.fontSize = 20;
		}
		
		// The credits reuse the save-game panel's background texture and are centered on screen at
		// its size.
		var boundingBox = new Rect( (Screen.width - SerializationBackground.width)/2,  (Screen.height - SerializationBackground.height)/2,SerializationBackground.width, SerializationBackground.height);
		 // draw background
		GUI.DrawTexture(boundingBox, SerializationBackground);

		GUI.Label(new Rect(boundingBox.xMin, boundingBox.yMin + 40, boundingBox.width,100), "Developed by", CreditsHeadline);
		GUI.Label(new Rect(boundingBox.xMin, boundingBox.yMin + 40, boundingBox.width,200), "Alex Sample (Art)\nChris Sample (Code)", CreditsText);
		
		GUI.Label(new Rect(boundingBox.xMin, boundingBox.yMin + 150, boundingBox.width,100), "Thank you for your support", CreditsHeadline);
		GUI.Label(new Rect(boundingBox.xMin + 50, boundingBox.yMin + 220, boundingBox.width-100,210), "Dana Sample, Eric Sample, Frank Sample, Gina Sample\n\nHelen Doe, Ian Roe, Jack Poe, Kim Moe,\nLeo Noe, Mia Joe, Ned Loe, Olga Koe,\nPete Hoe, Quinn Goe, Rita Foe, Sam Foe,\nTina Boe, Uma Zoe, Vic Yoe, Wendy Xoe,\nXena Woe, Yann and Zora Voe, Abby Toe\n\nBen Foe, Cara Soe, Drew Qoe", CreditsText);
		
		// Ok only clears the flag, so the panel stops drawing from the next OnGUI pass.
		if(FarmGui.BigButton(boundingBox.xMin + (boundingBox.width-140)/2, boundingBox.yMax-90, "Ok"))
		{
			DrawCreditsMenu = false;
		}
	}

	void DrawMainMenu(int screenThird, int offset)
	{
		int subOffset = 370 + offset;
		
		Texture2D bg = Background;
		if(ShowResumeButton)
		{
			// With a resume button the larger background moves up 50 pixels; the += 50 after the
			// resume button moves the rest back, so story mode sits at offset + 410 either way.
			subOffset -= 50;
			bg = BackgroundBig;
		}
			
		GUI.DrawTexture(new Rect(screenThird + (Screen.width - screenThird - 170)/2 - 18, subOffset, bg.width, bg.height), bg);
		
		// Disables the buttons below while another panel is open or a level loads; GUI.enabled is
		// set back to true at the end so overlays drawn later in OnGUI still respond.
		if(DrawLanguageMenu || DrawSerializationMenu || GameState.IsLoadingLevel || DrawCreditsMenu)
		{
			GUI.enabled = false;
		}
		
		if(ShowResumeButton)
		{
			if(FarmGui.BigButton(screenThird + (Screen.width - screenThird - 140)/2, subOffset + 40, Language.Get("MEIN_MENU_RESUME")))
			{
				// The savegame is looked up again on click instead of reusing the result from
				// Start; if it is no longer found, the button is hidden instead of loading.
				var savegame = GetMostRescentValidSavegame();
				if(savegame != null && SavegameManager.DoesSavegameExist(savegame.Filename))
				{
					LevelLoader.LoadSavegame(savegame.Filename);
				}
				else
				{
					ShowResumeButton = false;
				}
			}	
			subOffset += 50;		
		}
		
		if(FarmGui.BigButton(screenThird + (Screen.width - screenThird - 140)/2, subOffset + 40, Language.Get("MAIN_MENU_START_STORYMODE")))
		{
			StartStoryGame();
		}
		
		if(FarmGui.BigButton(screenThird + (Screen.width - screenThird - 140)/2, subOffset + 90, Language.Get("MAIN_MENU_START_ENDLESS_GAME")))
		{
			// Players without this settings key get a confirmation dialog first, and Update acts
			// on the answer in a later frame.
			if(Settings.HasKey("HasPlayedTutorialOnce"))
			{
				StartEndlessGame();
			}
			else
			{	
				ConfirmEndlessModeDialog = ModalDialog.Show(Language.Get("MAIN_MENU_CONFIRM_ENDLESS_MODE"),Language.Get("MAIN_MENU_CONFIRM_ENDLESS_MODE_OK"), Language.Get("MAIN_MENU_CONFIRM_ENDLESS_MODE_CANCEL"));
			}
			
		}
		
		if(FarmGui.BigButton(screenThird + (Screen.width - screenThird - 140)/2, subOffset + 140, Language.Get("MAIN_MENU_LOAD_GAME")))
		{
			OpenSerializationMenu(true);
		}
		
		if(FarmGui.BigButton(screenThird + (Screen.width - screenThird - 140)/2, subOffset + 190, Language.Get("MAIN_MENU_OPTIONS")))
		{
			DrawOptionsMenu = true;
		}
		
		if(FarmGui.BigButton(screenThird + (Screen.width - screenThird - 140)/2, subOffset + 240, Language.Get("MAIN_MENU_CREDITS")))
		{
			LevelLoader.LoadLevel("Credits");
		}
		
		if(FarmGui.BigButton(screenThird + (Screen.width - screenThird - 140)/2, subOffset + 290, Language.Get("MAIN_MENU_EXIT")))
		{
			FarmMouse.UpdateClippingRect(10, 10, false, false);
			GameState.Quit();
		}
		
		GUI.enabled = true;
		
	}
	
	void StartStoryGame()
	{
		// no save game loaded, so tell the character designer
		Settings.SetString("LoadChapter", "CHAPTER_000_SETUP");
		LevelLoader.LoadLevel("CharacterDesigner");
		GameState.OnStartNewGame();
		
	}
	
	/// <summary>
	/// Identical to StartStoryGame except for the chapter stored under LoadChapter.
	/// </summary>
	void StartEndlessGame()
	{
		Settings.SetString("LoadChapter", "CHAPTER_ENDLESS");
		LevelLoader.LoadLevel("CharacterDesigner");
		GameState.OnStartNewGame();
	}
}
