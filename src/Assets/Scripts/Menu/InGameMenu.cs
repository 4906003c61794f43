using UnityEngine;
using System.Collections;

public class InGameMenu : LanguageMenu
{
	private GameMode PreEscapeMode;
	private float PreEscapeTimeScale;

	private Texture2D Background;

	private Vector3 LastMousePosition;
	private float TimeTillAutoPause = 60;

	private bool IsSkippingCutscene;

	void Start()
	{
		if(Application.loadedLevelName == "Woods")
		{
			Background = (Texture2D)Resources.Load("UI/Backgrounds/IngameMenuWoods");
		}
		else if(Application.loadedLevelName == "CookingGame")
		{
			Background = (Texture2D)Resources.Load("UI/Backgrounds/IngameMenu");
		}
		else
		{
			Background = (Texture2D)Resources.Load("UI/Backgrounds/IngameMenu");
		}
	}

	void Update()
	{
		if(GameState.Mode == GameMode.Normal)
		{
			if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.anyKeyDown || Input.mousePosition != LastMousePosition)
			{
				TimeTillAutoPause = 60;
			}
			if(Application.loadedLevelName == "Game" || Application.loadedLevelName == "Woods")
			{
				TimeTillAutoPause -= GameState.deltaTime;
			}
			if(TimeTillAutoPause <= 0)
			{
				TimeTillAutoPause = 60;
				ToggleMenu();
			}
		}

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if(TutorialEventBase.WasEscapeUsed == true)
			{
				TutorialEventBase.WasEscapeUsed = false;
			}
			else
			{
				OnEscapePressed();
			}
		}
		LastMousePosition = Input.mousePosition;
	}

	public void OnEscapePressed()
	{
		if(GameState.Mode == GameMode.InCutscene || GameState.Mode == GameMode.CutscenePaused)
		{
			ToggleCutscenePause();
		}
		else if(GameState.Mode == GameMode.Normal || GameState.Mode == GameMode.Paused)
		{
			ToggleMenu();
		}
	}

	private void ToggleCutscenePause()
	{
		if(GameState.Mode == GameMode.CutscenePaused)
		{
			OnClose();
			ResumeGame();
		}
		else
		{
			GameState.SetTimeScale(0);
			PreEscapeMode = GameState.Mode;
			GameState.Mode = GameMode.CutscenePaused;
			OnOpen();
		}
	}

	private void ToggleMenu()
	{
		if(GameState.Mode == GameMode.Paused)
		{
			ResumeGame();
			OnClose();
		}
		else
		{
			GameState.SetTimeScale(0);
			PreEscapeMode = GameState.Mode;
			GameState.Mode = GameMode.Paused;
			OnOpen();
		}
	}

	private void ResumeGame()
	{
		GameState.SetTimeScale(1);
		
		GameState.MouseDownUsed();
		GameState.Mode = PreEscapeMode;
	}

	private void RestartCookingGame()
	{
		GameState.SetTimeScale(1);
		GameState.Mode = PreEscapeMode;
		OnClose();
		LevelLoader.LoadLevel("CookingGame");
	}

	private void AbortCookingGame()
	{
		GameState.Mode = GameMode.UI;
		OnClose();
		LevelLoader.LoadSavegame("Autosave");
	}

	private void SaveGame()
	{
		OpenSerializationMenu(false);
	}

	private void LoadGame()
	{
		OpenSerializationMenu(true);
	}

	private void QuitGame()
	{
		GameState.MouseDownUsed();
		FarmMouse.UpdateClippingRect(10, 10, false, false);
		GameState.Quit();
	}

	private void BackToMainMenu()
	{
		if(Control.GetSavegameManager() != null)
		{
			Control.GetSavegameManager().SaveGame("Autosave");
		}
		GameState.UseInstantiate = false;
		GameState.MouseDownUsed();
		LevelLoader.LoadLevel("MainMenu");
		GameState.Mode = PreEscapeMode;
	}

	void OnGUI()
	{
		if(GameState.Mode == GameMode.CutscenePaused)
		{
			DrawCutscenePause();
		}
		else if(GameState.Mode == GameMode.Paused)
		{
			if(DrawOptionsMenu)
				DrawOptions(Mathf.RoundToInt((Screen.width - OptionsBackground.width) * 0.5f), Mathf.RoundToInt((Screen.height - OptionsBackground.height) * 0.5f));
			else
				DrawIngameMenu();
			
			if(DrawLanguageMenu)
			{
				DrawChooseLanguage((Screen.width-150)/2-75, Screen.height/2);
			}
			if(DrawSerializationMenu)
			{
				DrawSaveGameMenu((Screen.width-742)/2, (Screen.height-517)/2);
			}
		}
	}

	private void DrawCutscenePause()
	{
		if(IsSkippingCutscene == true)
			return;

		const float width = 600;
		const float height_without_skip = 45;

		float height = height_without_skip;
		if(GameState.SkipCutsceneFunction != null)
		{
			height = 85;
		}

		Rect area = new Rect((Screen.width - width) / 2.0f, Screen.height - 100 - height, width, height);
		GuiHelper.DrawSpeechBackground(area, Color.white);

		GUI.color = Color.black;

		if(GameState.SkipCutsceneFunction != null)
		{
			GUI.Label(area, Language.Get("INGAME_MENU_CUTSCENE_SKIPABLE_PAUSE"), Styles.IngameTextCenter);
			GUI.color = Color.white;

			if(FarmGui.SmallButton(area.xMin + area.width * 0.5f - 100, area.yMax - 50, Language.Get("INGAME_MENU_CUTSCENE_RESUME")))
			{
				ToggleCutscenePause();
			}

			if(FarmGui.SmallButton(area.xMin + area.width * 0.5f + 10, area.yMax - 50, Language.Get("INGAME_MENU_CUTSCENE_SKIP")))
			{
				CM.Start(SkipCutsceneRoutine());
			}
		}
		else
		{
			GUI.Label(area, Language.Get("INGAME_MENU_CUTSCENE_PAUSE"), Styles.IngameTextMiddleCenter);
		}
	}

	private IEnumerable SkipCutsceneRoutine()
	{
		ToggleCutscenePause();

		IsSkippingCutscene = true;

		Control.GetStoryteller().GetComponent<FadeToBlack>().FadeOut(1, 0);
		yield return new CM.WaitForSeconds(1);
		IsSkippingCutscene = false;

		SkipCutscene skipFunction = GameState.SkipCutsceneFunction;
		GameState.SkipCutsceneFunction = null;

		bool shouldFadeIn = skipFunction();
		
		if(shouldFadeIn)
		{
			Control.GetStoryteller().GetComponent<FadeToBlack>().FadeIn(1, 0);
		}
	}

	private void DrawIngameMenu()
	{
		int height = 440;
		int width = 180;

		height = Background.height;
		width = Background.width;

		Rect menuRect = new Rect((Screen.width-width)/2-3, (Screen.height-height)/2-35, width, height);
		GUI.DrawTexture(menuRect, Background);
		
		if(DrawLanguageMenu || DrawSerializationMenu)
		{
			GUI.enabled = false;
		}

		int currentY = 0;
		currentY += 20;
		
		if(FarmGui.BigButton((Screen.width-140)/2, (Screen.height-height)/2 + currentY, Language.Get("INGAME_MENU_CONTINUE")))
		{
			OnClose();
			ResumeGame();
		}
		
		if(Application.loadedLevelName == "CookingGame")
		{
			currentY += 80;
			if(FarmGui.BigButton((Screen.width-140)/2, (Screen.height-height)/2 + currentY, Language.Get("INGAME_MENU_RESTART")))
			{
				RestartCookingGame();
			}
			currentY += 60;
			if(FarmGui.BigButton((Screen.width-140)/2, (Screen.height-height)/2 + currentY, Language.Get("INGAME_MENU_ABORT_COOKING")))
			{
				AbortCookingGame();
			}
		}
		
		if(Application.loadedLevelName == "Game")
		{
			currentY += 80;
			if(FarmGui.BigButton((Screen.width-140)/2, (Screen.height-height)/2 + currentY, Language.Get("INGAME_MENU_SAVE")))
			{
				SaveGame();
			}
			currentY += 60;
			if(FarmGui.BigButton((Screen.width-140)/2, (Screen.height-height)/2 + currentY, Language.Get("INGAME_MENU_LOAD")))
			{
				LoadGame();
			}
		}
		
		currentY += 80;
		if(FarmGui.BigButton((Screen.width-140)/2, (Screen.height-height)/2 + currentY, Language.Get("INGAME_MENU_OPTIONS")))
		{
			DrawOptionsMenu = true;
		}
		
		currentY += 80;
		if(FarmGui.BigButton((Screen.width-140)/2, (Screen.height-height)/2 + currentY, Language.Get("INGAME_MENU_BACK")))
		{
			OnClose();
			BackToMainMenu();
		}
		
		currentY += 60;
		if(FarmGui.BigButton((Screen.width-140)/2, (Screen.height-height)/2 + currentY, Language.Get("INGAME_MENU_QUIT")))
		{
			OnClose();
			QuitGame();
		}	

		GUI.enabled = true;
	}

	public override void OnOpen()
	{
		PreEscapeTimeScale = Time.timeScale;
		Time.timeScale = 0;
		
		DrawLanguageMenu = false;
		DrawSerializationMenu = false;
		DrawOptionsMenu = false;
		DrawResolutionMenu = false;
	}
	
	public override void OnClose()
	{
		Time.timeScale = PreEscapeTimeScale;
	}
}
