/*
 * A tutorial area that reacts to a double click by queuing a dig task for the player at its
 * position and then removing itself.
 */
using UnityEngine;

public class TutorialEventDoubleclickArea : TutorialEventBase
{
    private float LastMouseDown;

    private void OnMouseDown()
    {
        if (!IsDestroyed && GameState.Time - LastMouseDown < 1)
        {
            Control.GetPlayer().AddTask(new DigTask(transform.position, Control.GetPlayer(), true));
            Destroy();
            GameObject.Destroy(gameObject);
        }
        // Stored on every click, so the next click measures the gap from this one.
        LastMouseDown = GameState.Time;
    }
}
