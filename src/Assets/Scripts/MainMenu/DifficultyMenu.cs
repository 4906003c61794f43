/*
 * Shows a full-screen pre-game options overlay that stays hidden until Open is called. Once open,
 * Update fades ShowAlpha toward 1, and OnGUI draws a darkened backdrop and a framed panel at that
 * alpha. In story mode (LoadChapter unset or "CHAPTER_000_SETUP") it asks about the tutorial;
 * otherwise that question is hidden, the intro moves down 70 px and the peaceful block moves up 70
 * px. Choices are written straight to GameState, and OK loads the Game level.
 */
using UnityEngine;

public class DifficultyMenu : MonoBehaviour {
    private Texture2D Background;
    
    private float ShowAlpha;
    private bool IsOpen;
    
    private void Start () 
    {
        this.Background = (Texture2D)Resources.Load("UI/Backgrounds/CookingGame");    
    }

    private void Update () 
    {
        if (this.IsOpen)
        {
            // Moves at 1 per second, so the overlay reaches full opacity about a second after
            // Open. Nothing in this class sets IsOpen back to false.
            this.ShowAlpha = Mathf.MoveTowards(this.ShowAlpha, 1, Time.deltaTime);        
        }
    }
    
    public void Open()
    {
        this.IsOpen = true;
    }
    
    private void OnGUI()
    {
        if (!this.IsOpen)
            return;

        // The lower depth draws this overlay above GUI scripts left at the default depth of 0.
        GUI.depth = -20;
        
        GUI.color = new Color(0,0,0,this.ShowAlpha);
        GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),Helper.GetSolidTexture());
        
        GUI.color = new Color(1,1,1,this.ShowAlpha);
        Rect rectFrame = new Rect((Screen.width - Background.width) * 0.5f,(Screen.height - Background.height) * 0.5f,Background.width,Background.height);
        float x = rectFrame.xMin;
        float y = rectFrame.yMin;        
        int shiftTutorialDown = 0;
        int shiftPeacefulDown = 0;
        
        // These offsets swap the vertical places of the intro text and the peaceful block when the
        // tutorial question is not shown.
        if (!IsPlayingStoryMode())
        {
            shiftTutorialDown = 70;
            shiftPeacefulDown = -70;
        }
        
        GUI.DrawTexture(rectFrame,this.Background);
        GUI.Label(new Rect(x + 90,y + 70 + shiftTutorialDown,Background.width,80),Language.Get(IsPlayingStoryMode() ? "DIFFICULTY_MENU_INTRO" : "DIFFICULTY_MENU_INTRO_ENDLESS"), Styles.Label);
        if (IsPlayingStoryMode())
        {
            GUI.Label(new Rect(x + 90,y + 140,Background.width,80),Language.Get("DIFFICULTY_MENU_QUESTION_TURORIAL"), Styles.Label);
            if (FarmGui.Checkbox(x + 90,y + 170,new GUIContent(Language.Get("DIFFICULTY_MENU_ANSWER_TUTORIAL_YES")),GameState.TutorialMode == TutorialMode.Advanced))
            {
                GameState.TutorialMode = TutorialMode.Advanced;
            }
            
            if (FarmGui.Checkbox(x + 90,y + 220,new GUIContent(Language.Get("DIFFICULTY_MENU_ANSWER_TUTORIAL_NO")),GameState.TutorialMode == TutorialMode.Off))
            {
                GameState.TutorialMode = TutorialMode.Off;
            }
        }
        
        GUI.Label(new Rect(x+90,y+280 + shiftPeacefulDown,Background.width,80),Language.Get("DIFFICULTY_MENU_QUESTION_PEACEFUL"), Styles.Label);
        
        // The two boxes act as a pair of radio buttons: each is shown checked for one PeacefulMode
        // value, and a true return from either call sets PeacefulMode to that value.
        if (FarmGui.Checkbox(x + 90,y + 310 + shiftPeacefulDown,new GUIContent(Language.Get("DIFFICULTY_MENU_ANSWER_PEACEFUL_YES")), !GameState.PeacefulMode))
        {
            GameState.PeacefulMode = false;
        }
        
        if (FarmGui.Checkbox(x + 90,y + 360 + shiftPeacefulDown,new GUIContent(Language.Get("DIFFICULTY_MENU_ANSWER_PEACEFUL_NO")), GameState.PeacefulMode))
        {
            GameState.PeacefulMode = true;
        }
        
        if (FarmGui.BigButton(x + 90,y + 420 + shiftPeacefulDown,Language.Get("DIFFICULTY_MENU_OK")))
        {
            Debug.Log("Starting Game: " + Settings.GetString("LoadChapter","CHAPTER_000_SETUP") + "\nPeaceful = " + GameState.PeacefulMode + "\nTutorial = " + GameState.TutorialMode);
            LevelLoader.LoadLevel("Game");        
        }
    }
    
    private bool IsPlayingStoryMode()
    {
        return Settings.GetString("LoadChapter","CHAPTER_000_SETUP") == "CHAPTER_000_SETUP";
    }
}
