/*
 * Closes an area prompt on a right-click made while the cursor is over it. It queues a drop task
 * at the area for the player, ends the prompt and destroys the area object.
 */
using UnityEngine;

public class TutorialEventRightclickArea : TutorialEventBase
{
    private bool IsMouseOver;

    private void Update()
    {
        base.Update();

        if (IsMouseOver && Input.GetMouseButtonDown(1))
        {
            Control.GetPlayer().AddTask(new DropObjectTask(transform.position, Control.GetPlayer(), true));
            Destroy();
            GameObject.Destroy(gameObject);
        }
    }

    private void OnMouseEnter()
    {
        IsMouseOver = true;
    }

    private void OnMouseExit()
    {
        IsMouseOver = false;
    }
}
