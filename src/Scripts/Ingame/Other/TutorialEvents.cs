/*
 * Shared base for tutorial prompts. It draws Text as a popup at the object's position plus Offset,
 * outlines the object and, when FreezeTime is set, pauses the game while the object is well inside
 * the screen. Prompts stay inactive for 2 seconds after level load and while a fade is running.
 * Destroy, called by subclasses or on Escape, restores time, broadcasts OnMouseDown and removes
 * only this component. WasEscapeUsed is a static flag that each prompt's Update sets when Escape
 * closed it and clears otherwise.
 */
using UnityEngine;

public class TutorialEventBase : MonoBehaviour
{
    public string Text;
    public Vector3 Offset;
    public bool FreezeTime;

    protected MouseOverHighlight Highlight;
    protected bool IsDestroyed;
    protected bool IsAlwaysVisible;
    private FadeToBlack FadeToBlack;

    public static bool WasEscapeUsed = false;

    private void Awake()
    {
        Highlight = GetComponent<MouseOverHighlight>();
        FadeToBlack = Control.GetStoryteller().GetComponent<FadeToBlack>();
    }

    protected void Update()
    {
        if (FadeToBlack.Fade != 0) return;
        if (Time.timeSinceLevelLoad < 2f) return;
        // Freezing also switches the game mode to TutorialPause, which Destroy reverts to
        // GameRunning.
        if (FreezeTime && IsVisibleOnScreen())
        {
            Time.timeScale = 0;
            GameState.SetTimeScale(0);
            GameState.Mode = GameMode.TutorialPause;
        }
        if (Highlight != null)
        {
            Helper.SetShaderOutlinesRecursively(gameObject, true, MouseOverHighlight.GetColorFromType(MouseOverHighlightType.ClickOn, false, Highlight.HideSilhouetteOnMouseOut));
        }
        if (Input.GetKeyDown(KeyCode.Escape) && !IsDestroyed)
        {
            Destroy();
            WasEscapeUsed = true;
        }
        else
        {
            WasEscapeUsed = false;
        }
    }

    private bool IsVisibleOnScreen()
    {
        if (IsAlwaysVisible) return true;

        Vector3 viewport = Control.GetMainCamera().WorldToViewportPoint(transform.position);
        // Only the inner 80% of the viewport counts as visible. For example, an x of 0.95 keeps
        // time running.
        return viewport.x > 0.1f && viewport.x < 0.9f && viewport.y > 0.1f && viewport.y < 0.9f;
    }

    protected void Destroy()
    {
        // This guard makes repeated calls do nothing, which matters because the OnMouseDown
        // broadcast can re-enter Destroy through a click subclass.
        if (IsDestroyed) return;
        IsDestroyed = true;

        if (FreezeTime)
        {
            Time.timeScale = 1;
            GameState.SetTimeScale(1);
            GameState.Mode = GameMode.GameRunning;
        }

        // BroadcastMessage reaches this object and its children, and the receiver option avoids
        // errors where no handler exists.
        BroadcastMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);

        // The highlight stays while the cursor is still over the object.
        if (Highlight != null && !Highlight.IsMouseOver())
        {
            Highlight.UnHighlight();
        }
        // Only this component is removed, and the GameObject stays.
        Destroy(this);
    }

    private void OnGUI()
    {
        if (Time.timeSinceLevelLoad < 2f || IsDestroyed) return;
        GuiHelper.DrawTextPopup(transform.position + Offset, Text, Styles.TutorialColor, false, true);
    }
}
