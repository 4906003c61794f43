/*
 * Shows a black fullscreen overlay with a localized loading label while a scene loads
 * asynchronously, then fades the overlay out and destroys itself. The static LoadLevel and
 * LoadSavegame calls record the current scene, clear the pathfinding lists, spawn the loader
 * prefab and start the loading coroutine. The loader survives the scene change, restores a
 * savegame if a name was given, and notifies GameState before the fade-out starts. OnGUI reads
 * Async on every call, so the coroutine must already be running.
 */
using UnityEngine;
using System.Collections;
 
public class LevelLoader : MonoBehaviour
{
	private float FadeOutAlpha = 0.0f;
	
	/// <summary>
	/// Starts at -3 and Update adds one per second, so the label stays hidden for three seconds and
	/// reaches full opacity after four.
	/// </summary>
	private float TextAlpha = -3.0f;
	
	private bool HasSwitchedLevel = false;
	
	private AsyncOperation Async;
	
	private GUIStyle LoadingStyle;
	
	private float LoadingPercentage = 0.0f;
	
	private void Awake() {
		// Keeps the loader alive through the scene switch it triggers; OnFadeInComplete is what
		// removes it.
		DontDestroyOnLoad(gameObject);
	}
	
	private void Update() {
		TextAlpha += Time.deltaTime;
	}
	
	public void DoLoadLevel(string level) {
		// StartCoroutine runs the routine up to its first yield right away, so Async is set before
		// OnGUI reads it.
		StartCoroutine(LoadLevelRoutine(level));
		TextAlpha = -3.0f;
		LoadingPercentage = 0.0f;
	}
	
	public void DoLoadSavegame(string name) {
		// Raised before the Game scene starts loading, ahead of the savegame restore in
		// LoadLevelRoutine.
		GameState.IsDeserializing = true;
		StartCoroutine(LoadLevelRoutine("Game", name));
		TextAlpha = -3.0f;
		LoadingPercentage = 0.0f;
	}
	
	private IEnumerator LoadLevelRoutine(string levelToLoad, string loadSavegame = "") {
		Async = Application.LoadLevelAsync(levelToLoad);
		
		while (!Async.isDone) {
			// Not updated once isDone is true, so the label keeps the last in-progress value.
			LoadingPercentage = Async.progress;
			yield return null;
		}
		
		// Load savegame if one was requested		
		if(loadSavegame != string.Empty) {
			Control.GetSavegameManager().LoadGame(loadSavegame);
		}
		
		OnLevelLoaded();
	}
	
	private void OnGUI() {
		if (LoadingStyle == null) {
			LoadingStyle = new GUIStyle(Styles.IngameTextMiddleCenter);
			LoadingStyle.normal.textColor = Color.white;
			LoadingStyle.fontSize = 50;
		}
		
		// Lower GUI depth draws on top of other OnGUI output, keeping the overlay above the game
		// UI.
		GUI.depth = -99;
		
		float alpha = 0.0f;
		// Level switched, show area loaded
		if(HasSwitchedLevel) {
			// OnGUI can run several times per frame, and each call moves the fade by at most
			// 0.016, so a long frame does not skip the fade.
			float fadeTime = Mathf.Min(Time.deltaTime, 0.016f);
			FadeOutAlpha = Mathf.MoveTowards(FadeOutAlpha, 0.0f, fadeTime * 1.0f);
			// Squaring eases the curve; FadeOutAlpha starts at 1.2, so after clamping the overlay
			// stays fully black until the value drops below 1, and at 0.5 the alpha is 0.25.
			alpha = Mathf.Clamp01(FadeOutAlpha) * Mathf.Clamp01(FadeOutAlpha);
			
			if(FadeOutAlpha == 0.0f) {
				OnFadeInComplete();
			}
		}
		// Still loading, draw progress
		else {
			float fadeTime = Mathf.Min(Time.deltaTime, 0.016f);
			FadeOutAlpha = Mathf.MoveTowards(FadeOutAlpha, 1.0f, fadeTime * 1.0f);
			// The overlay is never lighter than the load progress: at progress 0.6, FadeOutAlpha
			// is at least 0.6, which gives an alpha of 0.36.
			FadeOutAlpha = Mathf.Max(FadeOutAlpha, Async.progress);
			alpha = Mathf.Clamp01(FadeOutAlpha) * Mathf.Clamp01(FadeOutAlpha);
		}
		
		// Fading in
		GUI.color = new Color(0.0f, 0.0f, 0.0f, alpha);
		GUI.DrawTexture(new Rect(0.0f, 0.0f, Screen.width, Screen.height), Helper.GetSolidTexture());
		GUI.color = Color.white;
		
		// The label is never more opaque than the overlay behind it, so it fades out together with
		// it.
		float textAlpha = Mathf.Min(Mathf.Clamp01(TextAlpha), alpha);
		GUI.color = new Color(1.0f, 1.0f, 1.0f, textAlpha);
		// A LoadingPercentage of 0.5 shows as "(50%)" below the loading text.
		GUI.Label(new Rect(0.0f, 0.0f, Screen.width, Screen.height), Language.Get("LOADING") + "\n(" + (LoadingPercentage * 100.0f).ToString("0") + "%)", LoadingStyle);
	}
	
	private void OnLevelLoaded() {
		// Set above 1 so the clamped overlay stays fully opaque for the first 0.2 of the fade.
		FadeOutAlpha = 1.2f;
		
		GameState.OnLevelWasLoaded();
		
		HasSwitchedLevel = true;
	}
	
	private void OnFadeInComplete() {
		Destroy(gameObject);
	}
	
	public static void LoadLevel(string name) {
		// Stores the name of the scene being left.
		Settings.SetString("LastScene", Application.loadedLevelName);
		GameState.IsLoadingLevel = true;
		
		// Cleared so that cells from the old scene do not carry over into the new one.
		AStar.Instance.ClearBlockingList();
		AStar.Instance.ClearNoDiggingList();
	
		DebugUtil.Log(DebugType.Special);
		GameObject levelLoader = (GameObject) Instantiate(Resources.Load("Prefabs/LevelLoader"));
		levelLoader.GetComponent<LevelLoader>().DoLoadLevel(name);
	}
	
	public static void LoadSavegame(string name) {
		// Same preparation as LoadLevel, but the loader restores the named savegame once the Game
		// scene has loaded.
		Settings.SetString("LastScene", Application.loadedLevelName);
		GameState.IsLoadingLevel = true;
		
		AStar.Instance.ClearBlockingList();
		AStar.Instance.ClearNoDiggingList();
	
		DebugUtil.Log(DebugType.Special);
		GameObject levelLoader = (GameObject) Instantiate(Resources.Load("Prefabs/LevelLoader"));
		levelLoader.GetComponent<LevelLoader>().DoLoadSavegame(name);
	}
}
