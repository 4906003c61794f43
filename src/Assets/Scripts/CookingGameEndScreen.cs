/*
 * Draws the result panel after a cooking round ends. On a failed round it shows the correct
 * recipe. On a successful round it shows the stars, the time taken, and the time needed for the
 * next star. Start caches the recipe's ingredient icons, in the same order as DishData.States,
 * along with the star and background textures. OnGUI draws the panel centred on the screen. Both
 * the text layout and the button layout are offsets from that panel's corner. There are two
 * buttons. One restarts the round through CookingGame.StartGame and hides this screen. The other
 * reloads the "Autosave" savegame.
 */
using UnityEngine;
using System.Collections.Generic;

public class CookingGameEndScreen : MonoBehaviour {

    private CookingGame CookingGame;
    private Texture2D Background;
    private GUIStyle HeadlineStyle;
    private GUIStyle TextStyle;
    private DishData DishData;
    private Texture2D StarTexture;
    private List<Texture2D> IngredientTextures = new List<Texture2D>();

	void Start () {
        CookingGame = GetComponent<CookingGame>();
        DishData = Control.GetDishManager().GetDishData(CookingGame.CurrentLevel.Dish);
        for (int i = 0; i < DishData.States.Length; i++)
            IngredientTextures.Add(Control.GetItemManager().GetTexture(DishData.States[i].Ingredient));

        StarTexture = (Texture2D)Resources.Load("UI/Cooking/Star");
        Background = (Texture2D)Resources.Load("UI/Backgrounds/CookingGame");
    }

    void OnGUI()
    {
        if (!enabled) return;

        // The null check on TextStyle guards both styles, because they are built together on the
        // first OnGUI call and reused after that.
        if (TextStyle == null)
        {
            TextStyle = new GUIStyle(Styles.IngameText);
            TextStyle.alignment = TextAnchor.UpperCenter;
            TextStyle.fontSize = 30;
            TextStyle.normal.textColor = new Color(32f / 255f, 9f / 255f, 9f / 255f);

            HeadlineStyle = new GUIStyle(Styles.IngameText);
            HeadlineStyle.alignment = TextAnchor.UpperCenter;
            HeadlineStyle.fontSize = 50;
            HeadlineStyle.normal.textColor = new Color(32f / 255f, 9f / 255f, 9f / 255f);
        }

        // Centres the background on the screen. Every label, icon and button below is placed
        // relative to this rectangle.
        Rect drawRect = new Rect((Screen.width - Background.width) / 2, (Screen.height - Background.height) / 2, Background.width, Background.height);
        GUI.DrawTexture(drawRect, Background);

        if (CookingGame.IsFailed())
            DrawFailedMenu(drawRect);
        else
            DrawSuccessMenu(drawRect);

        if (FarmGui.BigButton(drawRect.xMin + 320, drawRect.yMin + 410, Language.Get("COOKING_GAME_TRY_AGAIN")))
        {
            // Disabling the component makes the early return in OnGUI stop drawing the panel once
            // the restarted round begins.
            CookingGame.StartGame();
            enabled = false;
        }

        if (FarmGui.BigButton(drawRect.xMin + 530, drawRect.yMin + 410, Language.Get("COOKING_GAME_BACK_TO_KITCHEN")))
            GotoGame();

    }

    private void DrawFailedMenu(Rect drawRect)
    {
        GUI.Label(new Rect(drawRect.xMin, drawRect.yMin + 60, drawRect.width, 80), Language.Get("COOKING_GAME_WRONG_HEADER"), HeadlineStyle);
        GUI.Label(new Rect(drawRect.xMin, drawRect.yMin + 190, drawRect.width, 70), Language.Get("COOKING_GAME_CORRECT_RECIPE"), TextStyle);
        for (int i = 0; i < IngredientTextures.Count ; i++)
        {
            // Icons are centred as a row of 50-pixel cells, each holding a 40-pixel icon inset by
            // 5 pixels. For example, with 3 ingredients on an 800-pixel panel, the row starts at
            // (800 - 150) / 2 = 325, so the icons sit at 330, 380 and 430.
            Rect itemRect = new Rect(drawRect.xMin + (drawRect.width - IngredientTextures.Count * 50) / 2 + i * 50 + 5, drawRect.yMin + 250, 40, 40);
            GUI.DrawTexture(itemRect, Control.GetItemManager().SlotHoverTexture);
            GUI.DrawTexture(itemRect, IngredientTextures[i]);
        }
    }

    private void DrawSuccessMenu(Rect drawRect)
    {
        int StarsReceived = CookingGame.CalculateStarsReceived();
        GUI.Label(new Rect(drawRect.xMin, drawRect.yMin + 60, drawRect.width, 80), GetSuccessHeadline(StarsReceived), HeadlineStyle);
        GUI.Label(new Rect(drawRect.xMin, drawRect.yMin + 190, drawRect.width, 70), Language.Get("COOKING_GAME_YOUR_TIME").Replace("%TIME%", CookingGame.GetTimePassed().ToString("0.00")), TextStyle);

        // The hint is shown only when another star can be earned. It fills in the star number
        // StarsReceived + 1 and the time required for that star.
        if (StarsReceived < 3)
            GUI.Label(new Rect(drawRect.xMin, drawRect.yMin + 310, drawRect.width, 70), Language.Get("COOKING_GAME_TIME_NEEDED").Replace("%STARS%", (StarsReceived + 1).ToString()).Replace("%TIME%", CookingGame.GetTimeForStars(StarsReceived + 1).ToString()), TextStyle);

        for (int i = 0; i < StarsReceived; i++)
        {
            // Uses the same 50-pixel centred cell layout as the failed recipe row. With 0 stars,
            // the loop draws nothing.
            Rect itemRect = new Rect(drawRect.xMin + (drawRect.width - StarsReceived * 50) / 2 + i * 50 + 5, drawRect.yMin + 250, 40, 40);
            GUI.DrawTexture(itemRect, StarTexture);
        }
    }

    private string GetSuccessHeadline(int starsReceived)
    {
        if(starsReceived == 3)
            return Language.Get("COOKING_GAME_3STAR_HEADLINE");
        if (starsReceived == 2)
            return Language.Get("COOKING_GAME_2STAR_HEADLINE");
        // Any count other than 3 or 2, including 0, gets the one-star headline.
        return Language.Get("COOKING_GAME_1STAR_HEADLINE");
    }

    private void GotoGame()
    {
        // The mode is switched to Loading before the savegame load starts.
        GameState.Mode = GameMode.Loading;
        LevelLoader.LoadSavegame("Autosave");
    }
}
