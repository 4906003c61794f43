/*
 * Freezes time on every frame until the player holds the hatchet, or is planned to hold it. It
 * then restores a time scale of 1 and removes its own object. Meanwhile it draws a speech bubble
 * with the axe instruction.
 */
using UnityEngine;

public class TutorialEventSelectTool : MonoBehaviour
{
    private void Update()
    {
        if (Control.GetPlayer().GetObjectInHandType() == ItemType.Hatchet || Control.GetPlayer().EstimatedObjectInHand == ItemType.Hatchet)
        {
            Time.timeScale = 1;
            GameState.SetTimeScale(1);
            GameObject.Destroy(gameObject);
        }
        else
        {
            Time.timeScale = 0;
            GameState.SetTimeScale(0);
        }
    }

    private void OnGUI()
    {

        GUI.depth = -200;
        float minWidth;
        float maxWidth;
        GUIContent content = new GUIContent(Language.Get("TUTORIAL_SELECT_AXE"));
        Styles.IngameText.CalcMinMaxWidth(content, out minWidth, out maxWidth);

        // The width is the text's natural width, capped at 550.
        float width = Mathf.Min(maxWidth, 550); // make sure the text isn't to wide
        float height = Styles.IngameText.CalcHeight(content, width);

        if (height == 45 && maxWidth > width) // test if the text is larger than one line
        {
            width = maxWidth;
        }

        float hackX = -190;
        float hackY = -60;
        // The fixed offsets move the bubble 190 to the left of centre, with its bottom edge 60
        // above the bottom of the screen.
        Rect visibleRect = new Rect((Screen.width - width) * 0.5f + hackX,
            Screen.height - height + hackY, width, height);
        GuiHelper.DrawSpeechBackground(visibleRect, Styles.TutorialColor, DialogEventTextDirection.Down);

        GUI.color = Color.black;
        GUI.Label(visibleRect, content, Styles.IngameText);
    }
}
