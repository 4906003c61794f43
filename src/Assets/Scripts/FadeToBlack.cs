/*
 * Fades a full-screen black overlay. FadeOut and FadeIn schedule a transition, Update moves Fade
 * along it using GameState.Time, and OnGUI draws the overlay at that opacity.
 */
using UnityEngine;

public class FadeToBlack : MonoBehaviour
{
    public float Fade;

    private float StartFade;

    private float TargetFade;

    private float Duration;

    private float StartTime = -1f;

    private void Update()
    {
        // A StartTime of -1 means no fade is running. A StartTime in the future, set by a delay,
        // leaves Fade unchanged until that time arrives.
        if (this.StartTime == -1f || GameState.Time < this.StartTime)
        {
            return;
        }
        // Mathf.Lerp clamps its factor to 0..1. For example, a duration of 2 with 1s elapsed gives
        // 0.5. Once the elapsed time reaches Duration, Fade equals TargetFade exactly, so the
        // check below ends the fade.
        this.Fade = Mathf.Lerp(this.StartFade, this.TargetFade, (GameState.Time - this.StartTime) / this.Duration);
        if (this.Fade == this.TargetFade)
        {
            this.StartTime = -1f;
        }
    }

    public void FadeOut(float duration, float delay = 0f)
    {
        this.StartFade = 0f;
        this.TargetFade = 1f;
        this.Duration = duration;
        this.StartTime = GameState.Time + delay;
    }

    public void FadeIn(float duration, float delay = 0f)
    {
        this.StartFade = 1f;
        this.TargetFade = 0f;
        this.Duration = duration;
        this.StartTime = GameState.Time + delay;
    }

    private void OnGUI()
    {
        if (this.Fade == 0f)
        {
            return;
        }
        // Depth -999 draws the overlay in front of other OnGUI content. The color is reset
        // afterwards so that later GUI draws are not tinted.
        GUI.depth = -999;
        GUI.color = new Color(0f, 0f, 0f, this.Fade);
        GUI.DrawTexture(new Rect(0f, 0f, (float)Screen.width, (float)Screen.height), Helper.GetSolidTexture());
        GUI.color = Color.white;
    }
}
