/*
 * An on-screen attack marker whose progress climbs from 0 by deltaTime/Duration on each Update
 * while alive. Draw fades it in and out near the ends of its progress, swaps to a hover texture
 * under the mouse and latches a left click. OnDie stops progress and starts a short fade.
 * Subclasses supply the textures and the offset.
 */
using System;
using UnityEngine;

public abstract class BaseAttack
{
    protected float Radius = 150f;
    protected float Progress;
    protected float Duration;

    protected BaseCharacter Target;
    protected Fight Fight;

    private bool WasClicked;

    private bool IsAlive = true;
    private float DieTime;

    public BaseAttack(float duration, Fight fight, BaseCharacter target)
    {
        Duration = duration;
        Fight = fight;
        Target = target;
    }

    public void Update()
    {
        if (IsAlive)
        {
            // Progress reaches 1 after Duration seconds; e.g. Duration 2 and deltaTime 0.5 adds
            // 0.25. It is not clamped, so it can pass 1.
            Progress += GameState.deltaTime / Duration;
        }
    }

    public bool GetWasClicked()
    {
        return WasClicked;
    }

    public float GetProgress()
    {
        return Progress;
    }

    public BaseCharacter GetTarget()
    {
        return Target;
    }

    public void OnDie()
    {
        DieTime = GameState.Time;
        IsAlive = false;
    }

    public bool GetIsAlive()
    {
        return IsAlive;
    }

    public float GetDyingAlpha()
    {
        if (!IsAlive)
        {
            // Fades from 1 to 0 over 0.25 seconds after OnDie; 0.1 seconds later gives 0.6.
            return 1 - Mathf.Clamp01((GameState.Time - DieTime) * 4f);
        }
        else
        {
            return 1f;
        }
    }

    // Shared functionality between player and enemy attack
    public void Draw(Vector3 center)
    {
        center += GetOffsetFromCenter();
        // A 60x60 square centred horizontally on the offset point, extending downward from it.
        var rect = new Rect(center.x - 30, center.y, 60, 60);

        float alpha = 1;
        if (GetProgress() < 0.05f)
        {
            // Fades in over the first 5% of progress: 0.025 gives 0.5.
            alpha = Mathf.Lerp(0, 1, GetProgress() * 20f);
        }
        else if (GetProgress() > 0.975f)
        {
            // Fades out over the last 2.5% of progress: 0.9875 gives 0.5. Lerp clamps, so past 1
            // the alpha stays 0.
            alpha = Mathf.Lerp(1, 0, (GetProgress() - 0.975f) * 40f);
        }

        GUI.color = new Color(1, 1, 1, alpha * GetDyingAlpha());
        if (rect.Contains(GuiHelper.GetMousePosition()))
        {
            GUI.DrawTexture(rect, GetHoverTexture());
            if (Input.GetMouseButtonDown(0))
            {
                GameState.MouseDownUsed();
                // Nothing here resets WasClicked, so once set it stays true.
                WasClicked = true;
            }
        }
        else
        {
            GUI.DrawTexture(rect, GetTexture());
        }
    }

    public abstract Texture2D GetTexture();
    public abstract Texture2D GetHoverTexture();
    public abstract Vector3 GetOffsetFromCenter();
}
