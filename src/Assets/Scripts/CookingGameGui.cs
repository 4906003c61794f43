/*
 * Draws the in-round overlay for the cooking game. This covers the countdown, the elapsed-time
 * clock, the progress bar, a skip button, and the recipe row with ticks for finished ingredients.
 * Elapsed time from CookingGame is negative during the countdown before the round starts, and the
 * draw methods switch on its sign. Before zero, the recipe is shown large in the middle of the
 * screen and slides down. From zero on, it sits in a fixed row at the bottom. Wrong ingredients
 * reported through OnWrongFruitAdded are appended after the recipe icons with a cross, until
 * ClearWrongFruints empties the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class CookingGameGui : MonoBehaviour {

    public Texture2D ProgressBar, ProgressBarFull;
    public Texture2D CrossImage, DoneTick;
    private CookingGame Game;
    private DishData DishData;
    /// <summary>
    /// These are icons of the recipe ingredients, in DishData.States order. The index i here
    /// matches the index passed to Game.IsFruitFinished.
    /// </summary>
    private List<Texture2D> IngredientTextures = new List<Texture2D>();
    private List<Texture2D> WrongFruitTextures = new List<Texture2D>();

    void Start()
    {
        Game = GameObject.Find("CookingGame").GetComponent<CookingGame>();
        DishData = Control.GetDishManager().GetDishData(Game.CurrentLevel.Dish);

        for (int i = 0; i < DishData.States.Length; i++)
        {
            IngredientTextures.Add(Control.GetItemManager().GetTexture(DishData.States[i].Ingredient));
        }
    }

    public void ClearWrongFruints()
    {
        WrongFruitTextures.Clear();
    }

    public void OnWrongFruitAdded(ItemType type)
    {
        WrongFruitTextures.Add(Control.GetItemManager().GetTexture(type));
    }

    void OnGUI()
    {
        // Nothing is drawn until the game reports that it has started.
        if (!Game.HasStarted()) return;

        DrawStartTimer();
        DrawTimer();
        DrawProgressBar();
        DrawSkipButton();
        DrawRecipe();
        DrawInitialRecipe();
    }

    private void DrawSkipButton()
    {
        if (FarmGui.SmallButton(Screen.width * 0.5f + 190, Screen.height - 110 + 48, Language.Get("COOKING_GAME_SKIP")))
        {
            // Before loading the savegame, the skip button stores the one-star cooking time under
            // "CookingGameTime".
            Settings.SetFloat("CookingGameTime", Game.GetCookingTimeForStars(1));
            GameState.Mode = GameMode.Loading;
            LevelLoader.LoadSavegame("Autosave");
        }
    }

    void DrawStartTimer()
    {
        if (Game.GetTimePassed() > 0) return;

        // Counts down while elapsed time is negative, and shows "Go" during the last second. For
        // example, at -2.5 s, ceil(2.5) - 1 = 2. At -0.3 s, ceil(0.3) - 1 = 0, which is displayed
        // as "Go".
        float displayTime = Mathf.Ceil(Mathf.Abs(Game.GetTimePassed() )) - 1;
        
        Rect drawRect = new Rect(0, 0, Screen.width, Screen.height);
        string text = displayTime.ToString("0");
        if (displayTime == 0)
            text = "Go";
        GUI.Label(drawRect, text, Styles.HeadlineCentered);
    }

    void DrawTimer()
    {
        Rect drawRect = new Rect(0, 0, Screen.width, 80);
        // Clamping at zero keeps the clock at 0.00 during the countdown instead of showing
        // negative time.
        GUI.Label(drawRect, Mathf.Clamp(Game.GetTimePassed(), 0, float.PositiveInfinity).ToString("0.00"), Styles.HeadlineCentered);
    }

    void DrawProgressBar()
    {
        Rect drawRect = new Rect((Screen.width - ProgressBar.width) / 2, Screen.height - ProgressBar.height + 20, ProgressBar.width, ProgressBar.height);
        Helper.DrawProgressBar(drawRect, ProgressBar, ProgressBarFull, Game.GetProgress(), 16 * 4 + 2, 59);
    }

    void DrawInitialRecipe()
    {
        // The initial recipe is drawn only while time is negative. DrawRecipe takes over from
        // zero, so the two never draw in the same frame.
        if (Game.GetTimePassed() >= 0) return;

        float movePercentage = 0;
        if (Game.GetTimePassed() >= -2)
        {
            // The slide runs between -2 s and -1 s, with a cubic ease-in. For example, at -1.5 s
            // the value is 0.5, and cubed it becomes 0.125. The recipe is then an eighth of the
            // way down, and its heading is at alpha 0.875. Earlier than -2 s the value stays 0.
            // After -1 s it is clamped to 1, so the row rests at the bottom position used by
            // DrawRecipe.
            movePercentage = 2 + Game.GetTimePassed();
            movePercentage = Mathf.Clamp01(movePercentage);
            movePercentage = movePercentage * movePercentage * movePercentage;   
        }

        float itemYStart = Mathf.Lerp(Screen.height / 2 +30, Screen.height - 140, movePercentage);

        Rect textRect = new Rect((Screen.width - ProgressBar.width) / 2 - 200 + 34, itemYStart, 200, 60);
        GUIStyle transparentStyle = new GUIStyle(Styles.HeadlineCentered);
        transparentStyle.normal.textColor = new Color(transparentStyle.normal.textColor.r, transparentStyle.normal.textColor.g, transparentStyle.normal.textColor.b, 1f - movePercentage);
        GUI.Label(textRect, Language.Get("COOKING_GAME_RECIPE"), transparentStyle);

        for (int i = 0; i < IngredientTextures.Count; i++)
        {
            Texture2D texture = IngredientTextures[i];
            // Icons are laid out left to right, each texture's width plus a 5-pixel gap, starting
            // 32 pixels in from the progress bar's left edge.
            Rect drawRect = new Rect((Screen.width - ProgressBar.width) / 2 + (i * (texture.width + 5)) + 32, itemYStart, texture.width, texture.height);
            GUI.DrawTexture(drawRect, Control.GetItemManager().SlotHoverTexture);
            GUI.DrawTexture(drawRect, texture);
        }

    }

    void DrawRecipe()
    {
        if (Game.GetTimePassed() < 0) return;

        for (int i = 0; i < IngredientTextures.Count; i++)
        {
            Texture2D texture = IngredientTextures[i];
            Rect drawRect = new Rect((Screen.width - ProgressBar.width) / 2 + (i * (texture.width + 5)) + 32, Screen.height - 140, texture.width, texture.height);
            GUI.DrawTexture(drawRect, Control.GetItemManager().SlotHoverTexture);
            GUI.DrawTexture(drawRect, texture);

            if (Game.IsFruitFinished(i))
            {
                // The tick is offset 5 pixels right and down from the icon it marks.
                Rect tickRect = new Rect(drawRect.xMin + 5, drawRect.yMin + 5, drawRect.width, drawRect.height);
                GUI.DrawTexture(tickRect, DoneTick);
            }
        }

        for (int i = 0; i < WrongFruitTextures.Count; i++)
        {
            Texture2D texture = WrongFruitTextures[i];
            // Wrong ingredients continue the same row after the recipe icons, because their index
            // is shifted by the number of recipe ingredients.
            Rect drawRect = new Rect((Screen.width - ProgressBar.width) / 2 + ((i + IngredientTextures.Count) * (texture.width + 5)) + 32, Screen.height - 140, texture.width, texture.height);
            GUI.DrawTexture(drawRect, Control.GetItemManager().SlotHoverTexture);
            GUI.DrawTexture(drawRect, texture);
            GUI.DrawTexture(drawRect, CrossImage);
        }
    }
}
