/*
 * Static entry points that add tutorial prompts to the scene, each doing nothing unless the
 * tutorial mode is Active. Area prompts instantiate a prefab from Resources at a position and pass
 * it their text. Object prompts add a click component to an existing object. The trade and axe
 * helpers add components that guide those steps.
 */
using UnityEngine;

public class Tutorial
{
    public static void ClickOnArea(Vector3 position, string text)
    {
        if (GameState.TutorialMode != TutorialMode.Active) return;

        // The prefab loaded from Resources must exist and carry the double-click component for the
        // text to be set.
        GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("HighlightArea"), position, Quaternion.identity);
        go.GetComponent<TutorialEventDoubleclickArea>().Text = text;
    }

    public static void RightClickOnArea(Vector3 position, string text)
    {
        if (GameState.TutorialMode != TutorialMode.Active) return;

        GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("HighlightAreaRightClick"), position, Quaternion.identity);
        go.GetComponent<TutorialEventRightclickArea>().Text = text;
    }

    public static void TradeTutorial(GameObject trader)
    {
        if (GameState.TutorialMode != TutorialMode.Active) return;

        trader.AddComponent<TutorialEventTrade>();
    }

    public static void SelectAxeEvent()
    {
        if (GameState.TutorialMode != TutorialMode.Active) return;

        // A fresh object hosts the select-tool component, which destroys this object once the
        // hatchet is chosen.
        GameObject go = new GameObject("Axe Event Tutorial");
        go.AddComponent<TutorialEventSelectTool>();
    }

    /// <summary>
    /// Every overload ends in the Vector3 form. A float offset becomes a purely vertical shift; for
    /// example, 2 gives (0, 2, 0).
    /// </summary>
    public static void ClickOnObjectEvent(GameObject target, string text, bool freezeTime = true)
    {
        ClickOnObjectEvent(target, text, Vector3.zero, freezeTime);
    }

    public static void ClickOnObjectEvent(GameObject target, string text, float offset, bool freezeTime = true)
    {
        ClickOnObjectEvent(target, text, new Vector3(0, offset, 0), freezeTime);
    }

    public static void ClickOnObjectEvent(GameObject target, string text, Vector3 offset, bool freezeTime = true)
    {
        if (GameState.TutorialMode != TutorialMode.Active) return;
        // A null target only logs the text as an error, and no prompt is added.
        if (target == null)
        {
            Debug.LogError("Unable to create tutorial event on empty gameObject: " + text);
            return;
        }
        TutorialEventClickOnObject subject = target.AddComponent<TutorialEventClickOnObject>();
        subject.Text = text;
        subject.Offset = offset;
        subject.FreezeTime = freezeTime;
    }
}
