/*
 * Startup logic loads settings, keeps the language at EN or DE, then applies the saved or system
 * resolution along with volume and quality. If the size passes the 1024x768 check, the main menu
 * loads two frames later. Otherwise the window drops to 640x480 windowed and OnGUI shows a warning
 * with a button into the inherited resolution menu, whose apply callback runs the same check
 * again.
 */
using UnityEngine;
using System.Collections;

public class ResolutionChanger : LanguageMenu {
	
	private bool IsResolutionTooLow;
	
	private int SystemWidth;
	private int SystemHeight;
	
	GUIStyle style;
	
	void Start () {
		Settings.Load();
		Settings.SetBool("PellaRaSplashShown", false);
		
		// fallback when no language is chosen yet
		if(Settings.HasKey("Language"))
		{
			Language.SwitchLanguage(Settings.GetString("Language", string.Empty));
		}
		
		// Any other language, including one restored from settings, is replaced by EN and the
		// choice is saved.
		if(Language.CurrentLanguage() != LanguageCode.EN && Language.CurrentLanguage() != LanguageCode.DE)
		{
			Settings.SetString("Language", "EN");
			Language.SwitchLanguage("EN");
		}
		
		SystemWidth = Screen.currentResolution.width;
		SystemHeight = Screen.currentResolution.height;
		// Saved values win; on first run the monitor's current resolution is used.
		int width = Settings.GetInt("Width", SystemWidth);
		int height = Settings.GetInt("Height", SystemHeight);
		SetResolution(width, height);
	}
	
	void SetResolution(int width, int height)
	{
		bool isFullScreen = Settings.GetInt("Fullscreen", 1) == 1;
		int qualityLevel = Settings.GetInt("QualityLevel",0);
		var masterVolume = Settings.GetFloat("MasterVolume", 1.0f);
		AudioListener.volume = masterVolume;
		QualitySettings.SetQualityLevel (qualityLevel);
		FarmMouse.UpdateClippingRect(width, height, isFullScreen, true);
		GameState.SetResolution(width, height, isFullScreen);
		Application.runInBackground = false;
		GameState.DeveloperMode = false;
		
		// Example: 1280x720 fails because 720 is below 768, so no level loads and the warning
		// stays.
		if(!IsResolutionValid(width, height))
		{
			// reset resolution
			FarmMouse.UpdateClippingRect(640, 480, false, true);
			GameState.SetResolution(640, 480, false);
			IsResolutionTooLow = true;
		}
		else
		{
			StartCoroutine(LoadLevelRoutine());
		}
	}
	
	private bool IsResolutionValid(int width, int height)
	{
		return width >= 1024 && height >= 768;
	}
	
	private IEnumerator LoadLevelRoutine()
	{
		yield return null;
		yield return null;
		LevelLoader.LoadLevel("MainMenu");
	}
	
	protected override void OnResolutionApply ()
	{
		base.OnResolutionApply ();
		// A valid choice starts the menu load, but IsResolutionTooLow stays true, so OnGUI keeps
		// drawing until the scene changes.
		SetResolution(ApplyWidth, ApplyHeight);
	}
	
	void OnGUI()
	{
		if(IsResolutionTooLow)
		{
			// Built once on the first warning frame, then reused.
			if(style == null)
			{
				style = new GUIStyle(Styles.WhiteLabelCentered);
				style.alignment = TextAnchor.MiddleCenter;
			}
			
			if(DrawResolutionMenu)
			{
				// Centers the resolution background on screen.
				DrawResolution(Mathf.RoundToInt((Screen.width - ResolutionBackground.width) * 0.5f), Mathf.RoundToInt((Screen.height - ResolutionBackground.height) * 0.5f));
			}
			else
			{
				
				GUI.Label(new Rect(0,0,Screen.width, Screen.height),Language.Get("RESOLUTION_TOO_LOW"), style);
				if(FarmGui.BigButton((Screen.width - 140) * 0.5f, Screen.height * 0.5f + 40, Language.Get("OPTIONS_RESOLUTION")))
				{
					OpenResolutionMenu();
				}
			}
		}
	}
}
