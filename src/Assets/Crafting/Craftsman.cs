/*
 * A character the player can click, in normal mode when the click is not already taken or over the
 * GUI, which queues a task for the player to go talk to it.
 */
using UnityEngine;

public class Craftsman : BaseCharacter
{
    // Use this for initialization
    void Start()
    {
        base.Start();
        InitiateAnimations();
    }

    private void OnMouseDown()
    {
        if (GameState.Mode != GameMode.Normal)
            return;
        if (GameState.IsMouseDownUsed || GameState.IsMouseOverGui)
            return;

        Control.GetPlayer().AddTask(new TalkToCraftsmanTask(this, Control.GetPlayer()), false);
        // Marks the click as used so handlers that check IsMouseDownUsed skip it.
        GameState.MouseDownUsed();
    }

    public override string GetSerializationName()
    {
        return "Craftsman";
    }

    public override void OnDeserializationComplete()
    {
    }
}
