/*
 * Shows a full-screen splash image once, only when GameState.IsPellaRaBuild is set, choosing one
 * of five textures by screen width. Awake picks the texture and stores the shown flag in Settings.
 * Update fades the image out after three seconds or a left click. OnGUI draws it centred with
 * solid bars around it at the current alpha.
 */
using UnityEngine;

public class PellaRaSplashScreen : MonoBehaviour {

	public Texture2D Splash1024;
	public Texture2D Splash1280;
	public Texture2D Splash1366;
	public Texture2D Splash1920;
	public Texture2D Splash2560;
	private float ShowTime = 0;
	private float ShowAlpha = 1;
	private bool MouseWasClicked = false;
	private Texture2D UseTexture;

	void Awake () {
		if (!GameState.IsPellaRaBuild || Settings.GetBool("PellaRaSplashShown", false)) {
			Destroy(gameObject);
		}
		// Each threshold overrides the last, so the widest match wins: a 1600-pixel screen passes
		// 1280 and 1366 but not 1920 and gets Splash1366.
		UseTexture = Splash1024;
		if (Screen.width >= 1280) {
			UseTexture = Splash1280;
		}
		if (Screen.width >= 1366) {
			UseTexture = Splash1366;
		}
		if (Screen.width >= 1920) {
			UseTexture = Splash1920;
		}
		if (Screen.width >= 2560) {
			UseTexture = Splash2560;
		}
		Settings.SetBool("PellaRaSplashShown", true);
	}
	
	void Update () {
		if (Input.GetMouseButtonDown(0)) {
			MouseWasClicked = true;
		}
		ShowTime += Time.deltaTime;
		if (ShowTime > 3 || MouseWasClicked) {
			// MoveTowards stops at exactly 0, so the equality check below is reached; at one alpha
			// unit per second the fade takes one second.
			ShowAlpha = Mathf.MoveTowards(ShowAlpha, 0, Time.deltaTime);
			if (ShowAlpha == 0) {
				Destroy (gameObject);
			}
		}
		GameState.MouseDownUsed();
		GameState.IsMouseOverGui = true;
	}

	void OnGUI() {
		// A low depth draws this GUI above OnGUI calls that use higher depth values.
		GUI.depth = -80;
		int x = Mathf.RoundToInt((Screen.width - UseTexture.width) * 0.5f);
		int y = Mathf.RoundToInt((Screen.height - UseTexture.height) * 0.5f);
		Rect usageRectangle = new Rect(x, y, UseTexture.width, UseTexture.height);
		GUI.color = new Color(0, 53/255f, 101/255f, ShowAlpha);
		if (Screen.width > UseTexture.width) {
			GUI.DrawTexture(new Rect(0, 0, x, Screen.height), Helper.GetSolidTexture());
			GUI.DrawTexture(new Rect(x + UseTexture.width, 0, x, Screen.height), Helper.GetSolidTexture());
		}
		if (Screen.height > UseTexture.height) {
			GUI.DrawTexture(new Rect(x, 0, UseTexture.width, y), Helper.GetSolidTexture());
			GUI.DrawTexture(new Rect(x, y + UseTexture.height, UseTexture.width, y), Helper.GetSolidTexture());
		}
		GUI.color = new Color(1, 1, 1, ShowAlpha);
		GUI.DrawTexture(usageRectangle, UseTexture, ScaleMode.ScaleToFit);
	}
}
