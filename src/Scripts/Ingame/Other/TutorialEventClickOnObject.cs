/*
 * Closes the tutorial prompt when its object is clicked.
 */
using UnityEngine;

public class TutorialEventClickOnObject : TutorialEventBase
{

    private void OnMouseDown()
    {
        Destroy();
    }
}
