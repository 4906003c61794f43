/*
 * Base for timed credits items: each frame it turns time since the scene loaded into a progress
 * fraction and a fade alpha for subclasses to apply, and it moves the object off screen outside
 * its time window.
 */
using UnityEngine;

public class CreditsEventBase : MonoBehaviour
{
    public float StartTime;
    public float Duration;
    public float FadeInTime;
    public float FadeOutTime;

    void Update()
    {
        Draw(Time.timeSinceLevelLoad);
    }

    protected virtual void Draw(float progress, float alpha)
    {
    }

    protected virtual void Hide()
    {
        transform.localPosition = new Vector3(-1000, 0, 0);
    }

    public void Draw(float time)
    {
        // Outside the window the item is parked at x = -1000 rather than disabled, so Update keeps
        // running and can bring it back.
        if (time < StartTime || time > StartTime + Duration)
        {
            Hide();
            return;
        }

        float elapsed = time - StartTime;
        float progress = elapsed/Duration;

        // Example: StartTime 10, Duration 4, both fades 1, time 13.5 gives elapsed 3.5, progress
        // 0.875, and alpha 1 - 0.5 = 0.5 in the fade-out.
        float alpha = Mathf.Clamp01(elapsed/FadeInTime);
        if (elapsed > Duration - FadeOutTime)
        {
            alpha = 1 - Mathf.Clamp01((elapsed - (Duration - FadeOutTime))/FadeOutTime);
        }

        Draw (progress, alpha);
    }
}
