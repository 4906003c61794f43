/*
 * Drives the credits scene. It keeps game time running and shows a fading Escape hint on the first
 * Escape press, then leaves on the second press. It also leaves by itself once 126 seconds have
 * passed since the scene loaded. On leaving, it loads the autosave if a settings key asks for it,
 * and the main menu otherwise.
 */
using UnityEngine;

public class Credits : MonoBehaviour
{
    public float ScrubTime;
    private GUIStyle textStyle;

    private bool IsShowingEscapeText = false;
    private float EscapeTextAlpha;
    private float EscapeTextShowTime;

    void Update()
    {
        // Forced to 1 every frame so deltaTime and timeSinceLevelLoad advance even if the scene is
        // entered with time paused or scaled.
        Time.timeScale = 1;

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // The first press only shows the hint and restarts its 5-second window; a press while
            // the hint is still showing leaves the credits.
            if (IsShowingEscapeText)
            {
                Quit();
            }
            else
            {
                IsShowingEscapeText = true;
                EscapeTextShowTime = 0;
            }
        }

        if (IsShowingEscapeText)
        {
            // Fades in at one alpha unit per second, so it is fully opaque after one second; after
            // 5 seconds the flag drops and the else branch fades it out over one second.
            EscapeTextAlpha = Mathf.Clamp01(EscapeTextAlpha + Time.deltaTime);

            EscapeTextShowTime += Time.deltaTime;
            if (EscapeTextShowTime > 5)
            {
                IsShowingEscapeText = false;
            }
        }
        else
        {
            EscapeTextAlpha = Mathf.Clamp01(EscapeTextAlpha - Time.deltaTime);
        }

        // LENGTH=2:06
        if (Time.timeSinceLevelLoad > 126)
        {
            Quit();
        }
    }

    void Quit()
    {
        enabled = false; // once: Update would quit again each frame until the next scene is loaded
        // If user decided to restart immediately when gameover happened he gets here with key set.
        if (Settings.HasKey("GotoGameAfterCredits"))
        {
            // The key is removed before loading, so later credits runs go to the main menu unless
            // the key is set again.
            Settings.DeleteKey("GotoGameAfterCredits");
            LevelLoader.LoadSavegame("Autosave");
        }
        else
        {
            LevelLoader.LoadLevel("MainMenu");
        }
    }

    void OnGUI()
    {
        if (textStyle == null)
        {
            textStyle = new GUIStyle(Styles.IngameTextMiddleCenter);
            textStyle.normal.textColor = new Color(1, 1, 1);
        }

        // A full-width strip 60 pixels tall at the bottom of the screen; GUI.color carries the
        // fade alpha computed in Update.
        Rect r = new Rect(0, Screen.height - 60, Screen.width, 60);
        GUI.color = new Color(1, 1, 1, EscapeTextAlpha);
        GUI.Label(r, Language.Get("CREDITS_ESCAPE"), textStyle);
    }
}
