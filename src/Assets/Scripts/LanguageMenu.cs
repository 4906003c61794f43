/*
 * Draws the game's in-game menus with Unity's immediate-mode GUI: language choice, the save/load
 * list, the options panel and the resolution picker. The Draw* flags decide which panel is
 * visible, and the protected Draw methods use GUI calls, so they must run during an OnGUI pass.
 * For saving and loading, OpenSerializationMenu fills Savegames by scanning the savegame
 * directory, newest first, and reading each file's XML header. DrawExistingSavegames then lists
 * the entries: the first click selects one and a second click saves or loads it. For resolutions,
 * OpenResolutionMenu seeds the Apply* fields from the current screen, DrawResolution edits them,
 * and OnResolutionApply stores them in Settings and switches the display mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
///  This is the language menu which pops up several times throughout
///  the game.
/// </summary>
public class LanguageMenu : MonoBehaviour
{
    /// <summary>
    /// Flag images for the two language buttons, loaded in Awake.
    /// </summary>
    protected Texture2D FlagDE;
    protected Texture2D FlagEN;
    /// <summary>
    /// Background textures; the Draw methods take their panel sizes from these, so Awake must have
    /// loaded them before any draw.
    /// </summary>
    protected Texture2D LanguageBackground;
    protected Texture2D SerializationBackground;
    protected Texture2D OptionsBackground;
    protected Texture2D ResolutionBackground;
    /// <summary>
    /// Each flag shows one panel while true; OnOpen clears all four.
    /// </summary>
    protected bool DrawLanguageMenu;
    protected bool DrawSerializationMenu;
    protected bool DrawOptionsMenu;
    protected bool DrawResolutionMenu;
 
    /// <summary>
    /// Aspect-ratio filter for the resolution list; GetAspectRationFromSelectedResolutionType turns
    /// it into a ratio.
    /// </summary>
    public enum ShowResolutions
    {
        Res4x3,
        Res16x10,
        Res16x9
    };
 
    /// <summary>
    /// Chosen by the checkboxes in DrawResolution and guessed from the screen size in
    /// OpenResolutionMenu.
    /// </summary>
    private ShowResolutions ResolutionType;
    /// <summary>
    /// Text field contents, selected list entry and the name passed to SaveGame and LoadGame, all
    /// at once; it holds the file name without directory or extension.
    /// </summary>
    private string SavegameName = string.Empty;
    /// <summary>
    /// Chooses whether the serialization panel's main button and a double-clicked row load or save.
    /// </summary>
    private bool IsLoadGame;
 
    private List<SavegamePreviewData> Savegames = new List<SavegamePreviewData>(); // contains the preview data of the savegames in the savegames folder
    /// <summary>
    /// Scroll offsets, kept across frames so the lists don't jump back to the top.
    /// </summary>
    private Vector2 SerializationPosition;
    private Vector2 ResolutionPosition;
    /// <summary>
    /// Pending delete confirmation; DrawExistingSavegames polls it every draw until it is answered.
    /// </summary>
    private ModalDialog DeleteSavegame; 
    private string DeleteSavegameFile;
    /// <summary>
    /// -1 until OpenResolutionMenu copies the current screen size in.
    /// </summary>
    protected int ApplyWidth = -1;
    protected int ApplyHeight = -1;
    protected bool ApplyFullscreen;
    /// <summary>
    /// Preview sound played once the mouse is released after a volume slider moved.
    /// </summary>
    private AudioClip ChickenClip;
    private bool SoundEffectsVolumeWasChanged;

    /// <summary>
    /// Loads every texture and clip from Resources once, before any panel is drawn.
    /// </summary>
    void Awake()
    {
        LanguageBackground = (Texture2D) Resources.Load("UI/Backgrounds/LanguageSelect");
        SerializationBackground = (Texture2D) Resources.Load("UI/Backgrounds/SerializationMenu");
        OptionsBackground = (Texture2D) Resources.Load("UI/Backgrounds/Options");
 		ResolutionBackground = (Texture2D)Resources.Load("UI/Backgrounds/Resolution");
        FlagDE = (Texture2D) Resources.Load("UI/Flags/DE");
        FlagEN = (Texture2D) Resources.Load("UI/Flags/EN");
        ChickenClip = (AudioClip)Resources.Load("Audio/chicken");
    }
 
    /// <summary>
    /// Builds one list entry from a savegame path; with readXml false it skips the file contents,
    /// so IsValid, Chapter and Playername keep their defaults.
    /// </summary>
    SavegamePreviewData GetPreviewData(string filename, bool readXml = true)
    {
        SavegamePreviewData data = new SavegamePreviewData();
 
        // The name is the path minus the directory, its separator and the 4-character extension:
        // for directory "Saves" and path "Saves/Farm.xml", sgLength is 6 and Substring(6, 14 - 6 -
        // 4) gives "Farm".
        int sgLength = SavegameManager.GetSaveGamesDirectory().Length + 1;
        data.Filename = filename.Substring(SavegameManager.GetSaveGamesDirectory().Length + 1, filename.Length - sgLength - 4);
        data.Date = string.Empty;
       
		// Year included, e.g. day 5, month 3, 9:07 becomes "5.3.<year> 09:07".
		data.Date = GetStringFromDate(System.IO.File.GetLastWriteTime(filename),true);
        
		if (readXml == true)
        {
            XmlReaderSettings s = new XmlReaderSettings();
            s.CloseInput = true;
            // A null resolver stops the reader from fetching any external resources the file
            // refers to.
            s.XmlResolver = null;
            XmlReader reader = XmlReader.Create(filename, s);
            SerializerXmlReader serializer = new SerializerXmlReader(reader);
 
            try
            {
                // The first node must be the XML declaration, whose name is "xml"; the two further
                // reads are expected to land on the root element, which must be named "Savegame".
                reader.Read();
                string docType = reader.Name;
                reader.Read();
                reader.Read();
                string serializerType = reader.Name;
                // A missing or non-numeric Version throws and lands in the catch below; only
                // version 0.8 or newer counts as loadable.
                float version = Convert.ToSingle(serializer.GetAttribute("Version"));
                data.IsValid = (docType == "xml" &&
                                serializerType == "Savegame" && 
                                version >= 0.8f  &&
                                data.Filename != string.Empty);
                // Chapter is stored as a language key and translated only when the list is drawn.
                data.Chapter = serializer.ReadString("CurrentChapter");
                data.Playername = serializer.ReadString("PlayerName");
            }
            catch (Exception)
            {
                data.IsValid = false; // a broken file is listed as one that cannot be loaded
            }
            finally
            {
                // Runs after both success and failure, so the serializer is closed either way.
                serializer.Close();
            }
        }
       
 
        return data;
    }
 
    /// <summary>
    /// Hides every panel; virtual so a derived menu can add its own opening steps.
    /// </summary>
    public virtual void OnOpen()
    {
        DrawLanguageMenu = false;
        DrawSerializationMenu = false;
        DrawOptionsMenu = false;
        DrawResolutionMenu = false;
    }
 
    /// <summary>
    /// Called by LoadGame just before the level loads.
    /// </summary>
    public virtual void OnClose()
    {
    }
 
    /// <summary>
    /// Day and month are not padded, but hour and minute are: day 5, month 3, 9:07 gives "5.3
    /// 09:07" without the year and "5.3.&lt;year&gt; 09:07" with it.
    /// </summary>
    private string GetStringFromDate(DateTime date, bool includeYear = true)
    {
        string stringDate = date.Day + "." + date.Month ; 
		if (includeYear){
			stringDate += "." + date.Year;
		}
        stringDate += " " + date.Hour.ToString("00") + ":" + date.Minute.ToString("00");
        return stringDate;
    }
 
    /// <summary>
    /// Opens the save or load panel and rebuilds the list. Loading starts with nothing selected.
    /// Saving proposes the translated chapter name plus a date without the year, so the name stays
    /// short.
    /// </summary>
    protected void OpenSerializationMenu(bool isLoadGame)
    {
        IsLoadGame = isLoadGame;
        DrawSerializationMenu = true;
        Savegames.Clear();
 
        if (isLoadGame)
        {
            SavegameName = string.Empty;
        }
        else
        {
            SavegameName = Language.Get(Control.GetStoryteller().CurrentChapter.GetName())+
							" "+ GetStringFromDate(DateTime.Now, false);
        }
        Savegames = GetSavegamePreviewData();
    }
 
    /// <summary>
    /// Returns a fresh list on each call by rereading the directory.
    /// </summary>
    protected List<SavegamePreviewData> GetSavegamePreviewData(bool readXml = true)
    {
        List<SavegamePreviewData> savegames = new List<SavegamePreviewData>();
     
        List<string> files = new List<string> (System.IO.Directory.GetFiles(SavegameManager.GetSaveGamesDirectory()));
     
        files.Sort(
            delegate(string file1, string file2)
            {
                // Arguments are compared in reverse order, so the newest write time sorts first.
                return(System.IO.File.GetLastWriteTime(file2).CompareTo(System.IO.File.GetLastWriteTime(file1)));
            }
        );
     
        foreach (string file in files)
        {
            // Compares only the last three characters of the full path.
            if (file.Substring(file.Length - 3) == "xml")
            {
                SavegamePreviewData data = GetPreviewData(file,readXml);
                savegames.Add(data);
            }
        }
     
        return savegames;
    }
 
    /// <summary>
    /// Handles any answer to a pending delete first. On Yes, it deletes the file and reopens the
    /// menu so the list is rebuilt without it. On No, it only closes the dialog.
    /// </summary>
    private void DrawExistingSavegames(int x, int y)
    {
        if (DeleteSavegame != null)
        {
            if (DeleteSavegame.GetResponse() == ModalDialog.Response.Yes)
            {
                DeleteSavegame.OnResponseHandeled();
                System.IO.File.Delete(SavegameManager.GetSaveGamesDirectory() + "/" + DeleteSavegameFile + ".xml");
                Destroy(DeleteSavegame.gameObject);
                OpenSerializationMenu(IsLoadGame);
            }
            else if (DeleteSavegame.GetResponse() == ModalDialog.Response.No)
            {
                DeleteSavegame.OnResponseHandeled();
                Destroy(DeleteSavegame.gameObject);
            }
        }
 
        int h = 100;
        int offset = 10;
 
		// Content height is one 110-pixel row per save minus the trailing gap: three saves give 3
		// * 110 - 10 = 320.
		SerializationPosition = GUI.BeginScrollView(new Rect(x, y, 320, 380), SerializationPosition, new Rect(0, 0, 300, (h + offset) * Savegames.Count - offset));

        int pos = 0;
        for (int i = 0; i < Savegames.Count; i++)
        {
            // The delete button is checked before the row button, and Event.current.Use() consumes
            // the click so the row underneath does not also react.
            if (FarmGui.CloseButton(260, pos+60))
            {
                DeleteSavegame = ModalDialog.Show(Language.Get("SERIALIZATION_MENU_CONFIRM_DELETE") + "\n'" + Savegames[i].Filename + "'?", Language.Get("SERIALIZATION_MENU_YES"), Language.Get("SERIALIZATION_MENU_NO"));
                DeleteSavegameFile = Savegames[i].Filename;
                Event.current.Use();
            }
            // Invalid saves ignore clicks. A first click copies the name into the text field, and
            // a click on the already selected row saves or loads at once.
            if (GUI.Button(new Rect(0, pos, 300, h), string.Empty, Styles.TextFieldStyle) && Savegames[i].IsValid)
            {
                if (SavegameName == Savegames[i].Filename)
                {
                    if (IsLoadGame)
                    {
                        LoadGame();
                    }
                    else
                    {
                        SaveGame();
                    }
                }
                else
                {
                    SavegameName = Savegames[i].Filename;
                }
            }
            GUI.Label(new Rect(5, pos + 5, 300, 30), Savegames[i].Filename, Styles.WhiteLabel);
            if (Savegames[i].IsValid)
            {
                GUI.Label(new Rect(5, pos + 35, 300, 20), Language.Get("SERIALIZATION_MENU_PLAYER") + ": " + Savegames[i].Playername, Styles.WhiteLabelSmall);
                GUI.Label(new Rect(5, pos + 55, 300, 20), Language.Get("SERIALIZATION_MENU_GAMEMODE") + ": " + Language.Get(Savegames[i].Chapter), Styles.WhiteLabelSmall);
                GUI.Label(new Rect(5, pos + 75, 300, 20), Savegames[i].Date, Styles.WhiteLabelSmall);
            }
            else
            {
                // Red tint for the warning, reset to white so later controls are not tinted.
                GUI.color = new Color(0.9f, 0.2f, 0.2f);
                GUI.Label(new Rect(5, pos + 35, 300, 60), Language.Get("SERIALIZATION_MENU_INVALID"), Styles.WhiteLabelSmall);
                GUI.color = Color.white;
            }
            // Drawn again after the labels so it renders above them; its result is ignored here.
            FarmGui.CloseButton(260, pos+60);
            pos += h + offset;
        }
        GUI.EndScrollView();
    }
 
    /// <summary>
    /// Refuses an empty name with a message. After a successful save it clears keyboard focus, so
    /// the text field lets go of input, and closes the panel.
    /// </summary>
    private void SaveGame()
    {
        if (SavegameName == string.Empty)
        {
            Control.GetSpeechPopup().ShowTextbox(Language.Get("SERIALIZATION_MENU_EMPTY_STRING"), 5, Screen.height / 2, Color.white, Color.black, true);
            return;
        }
        if (Control.GetSavegameManager().SaveGame(SavegameName))
        {
            Control.GetSpeechPopup().ShowTextbox(Language.Get("SERIALIZATION_MENU_SAVED"), 5, Screen.height / 2, Color.white, Color.black, true);
            GUIUtility.keyboardControl = 0;
            DrawSerializationMenu = false;
        }
    }
 
    /// <summary>
    /// Checks that the file exists before calling OnClose and starting the load; otherwise it only
    /// shows a message.
    /// </summary>
    private void LoadGame()
    {
        if (SavegameManager.DoesSavegameExist(SavegameName))
        {
            OnClose();
            LevelLoader.LoadSavegame(SavegameName);
        }
        else
        {
            Control.GetSpeechPopup().ShowTextbox("'" + SavegameName + "' does not exist", 5, Screen.height / 2, Color.white, Color.black, true);
        }
    }
 
    /// <summary>
    /// Lays out the list and controls relative to the background; the text field and buttons sit
    /// 280 pixels left of its right edge.
    /// </summary>
    protected void DrawSaveGameMenu(int x, int y)
    {
        int backgroundWidth = SerializationBackground.width;
        int backgroundHeight = SerializationBackground.height;
 
        GUI.DrawTexture(new Rect(x, y, backgroundWidth, backgroundHeight), SerializationBackground);
        DrawExistingSavegames(x + 120, y + 70);
 
        SavegameName = GUI.TextField(new Rect(x + backgroundWidth - 280, y + 70, 220, 40), SavegameName, Styles.TextFieldStyle);
        // Runs every frame, so any character outside letters, digits, umlauts, ß, space,
        // underscore and dot vanishes as soon as it is typed.
        SavegameName = Regex.Replace(SavegameName, @"[^a-zA-Z0-9äöüÄÖÜß _.]", string.Empty); // replace illegal chars with emptiness!
 
        if (GameState.IsDeserializing)
        {
            // Greys out the action and cancel buttons while a savegame is loading; the line at the
            // end of the method turns GUI back on.
            GUI.enabled = false;
        }
 
        if (IsLoadGame)
        {
            if (FarmGui.BigButton(x + backgroundWidth - 280, y + 120, Language.Get("SERIALIZATION_MENU_LOAD_GAME")))
            {
                LoadGame();
            }
        }
        else
        {
            if (FarmGui.BigButton(x + backgroundWidth - 280, y + 120, Language.Get("SERIALIZATION_MENU_SAVE_GAME")))
            {
                SaveGame();
            }
        }
        if (FarmGui.BigButton(x + backgroundWidth - 280, y + 170, Language.Get("SERIALIZATION_MENU_CANCEL")))
        {
            DrawSerializationMenu = false;
        }
 
        GUI.enabled = true;
    }
 
    /// <summary>
    /// Draws the two flag buttons 60 pixels apart around x + 130 on top of the background.
    /// </summary>
    protected void DrawChooseLanguage(int x, int y)
    {
        int w = 340;
        int h = 120;
        GUI.DrawTexture(new Rect(x - 20, y - 23, w, h), LanguageBackground);
        if (FarmGui.FlagButton(x + 130 - 30, y + 20, new GUIContent(FlagDE)))
        {
            OnChooseLanguage(LanguageCode.DE);
        }
        if (FarmGui.FlagButton(x + 130 + 30, y + 20, new GUIContent(FlagEN)))
        {
            OnChooseLanguage(LanguageCode.EN);
        }
    }
 
    /// <summary>
    /// Closes the panel, switches the language and stores its enum name ("DE" or "EN") in Settings
    /// right away.
    /// </summary>
    protected void OnChooseLanguage(LanguageCode code)
    {
        DrawLanguageMenu = false;
        Language.SwitchLanguage(code);
		Settings.SetString("Language", code.ToString());
		Settings.Save();
    }
 
    /// <summary>
    /// The three aspect checkboxes work as a radio group, because each only shows as ticked when it
    /// matches ResolutionType.
    /// </summary>
    protected void DrawResolution(int x, int y)
    {
        Rect rect = new Rect(x, y, ResolutionBackground.width, ResolutionBackground.height);
 
        GUI.DrawTexture(rect, ResolutionBackground);
        if (FarmGui.Checkbox(x + 50, y + 50, new GUIContent("4:3"), ResolutionType == ShowResolutions.Res4x3))
        {
            ResolutionType = ShowResolutions.Res4x3;
        }
        if (FarmGui.Checkbox(x + 50, y + 100, new GUIContent("16:10"), ResolutionType == ShowResolutions.Res16x10))
        {
            ResolutionType = ShowResolutions.Res16x10;
        }
        if (FarmGui.Checkbox(x + 50, y + 150, new GUIContent("16:9"), ResolutionType == ShowResolutions.Res16x9))
        {
            ResolutionType = ShowResolutions.Res16x9;
        }
 
        List<Resolution> list = new List<Resolution>();
       
		foreach (var res in Screen.resolutions)
        {
            float aspect = (float)res.width / (float)res.height;
            // Keeps modes within 0.01 of the chosen ratio and at least 1024x768; for example
            // 1366x768 (1.7786) still counts as 16:9 (1.7778).
            if (Mathf.Abs(aspect - GetAspectRationFromSelectedResolutionType()) < 0.01f && res.width >= 1024 && res.height >= 768) // reduces weird stuff
            {
                list.Add(res);
            }
        }
       
        int i = 0;
        float w = 165;
        // Each mode takes a 50-pixel row in the scroll content.
        ResolutionPosition = GUI.BeginScrollView(new Rect(x + 200, y + 50, w, 290), ResolutionPosition, new Rect(0, 0, w - 20, list.Count * 50));
       
        foreach (var res in list)
        {
            bool selected = (res.width == ApplyWidth && res.height == ApplyHeight); 
            
			// In windowed mode a mode counts as selected within 29 pixels of width and 59 of
			// height. When both sides differ, the Apply values snap to that listed mode.
			if (!Screen.fullScreen)
            {
                // little workaround to make selection list work .. default resolution sometimes is 1615x969
                selected = Mathf.Abs(res.width - ApplyWidth) < 30 && Mathf.Abs(res.height - ApplyHeight) < 60;
                if (selected && ((ApplyWidth != res.width) && (res.height != ApplyHeight)))
                {
                    ApplyWidth = res.width;
                    ApplyHeight = res.height;
                }
            }
            
			if (FarmGui.Checkbox(0, 50 * i, new GUIContent(res.width + "x" + res.height), selected))
            {
                ApplyWidth = res.width;
                ApplyHeight = res.height;
            }
            i++;
        }
        GUI.EndScrollView();
        // An empty list leaves the scroll view blank, so a message is drawn over it.
        if (list.Count == 0)
        {
            GUI.Label(new Rect(x + 170, y + 50, 200, 400), Language.Get("OPTIONS_NO_RESOLUTIONS"), Styles.Label);
        }
        // The fullscreen box changes only ApplyFullscreen; nothing takes effect until Apply.
        if (FarmGui.Checkbox(x + 50, y + 300, new GUIContent(Language.Get("OPTIONS_FULLSCREEN")), ApplyFullscreen))
        {
            ApplyFullscreen = !ApplyFullscreen;
        }
        if (FarmGui.BigButton(x + 50, y + 350, Language.Get("OPTIONS_APPLY")))
        {
            OnResolutionApply();
        }
        if (FarmGui.BigButton(x + 200, y + 350, Language.Get("OPTIONS_BACK")))
        {
            DrawResolutionMenu = false;
        }
    }
 
    /// <summary>
    /// Always stores the choice in Settings, but switches the display and clipping rectangle only
    /// when size or fullscreen differ from the current screen; then it closes the panel.
    /// </summary>
    protected virtual void OnResolutionApply()
    {
        Settings.SetInt("Width", ApplyWidth);
        Settings.SetInt("Height", ApplyHeight);
        Settings.SetInt("Fullscreen", ApplyFullscreen  ? 1 : 0);
        Settings.Save();
 
        if (ApplyWidth != Screen.width || ApplyHeight != Screen.height || ApplyFullscreen != Screen.fullScreen)
        {
            FarmMouse.UpdateClippingRect(ApplyWidth, ApplyHeight, ApplyFullscreen, true);
			GameState.SetResolution(ApplyWidth, ApplyHeight, ApplyFullscreen);

        }
        DrawResolutionMenu = false;
    }
 
    private IEnumerator UpdateClippingRect(int width, int height, bool fullscreen)
    {
        yield return null;
        FarmMouse.UpdateClippingRect(width, height, fullscreen, false);  // UnityEngine overwrites the cursor clipping rectangle after these function calls. UnityEngine sometimes alters the resolution itself .. so we need to call this function again
    }
 
 
    /// <summary>
    /// Any value other than 4:3 or 16:10 falls through to 16:9.
    /// </summary>
    private float GetAspectRationFromSelectedResolutionType()
    {
        if (ResolutionType == ShowResolutions.Res4x3)
        {
            return (4.0f/3.0f);
        }
        if (ResolutionType == ShowResolutions.Res16x10)
        {
            return (16.0f / 10.0f);
        }
        return (16.0f / 9.0f);
    }
 
    /// <summary>
    /// Plays the chicken clip once, at the new effects volume, on the mouse release that follows a
    /// change to the effects or master slider.
    /// </summary>
    protected void DrawOptions(int x, int y)
    {
        if (Event.current.type == EventType.MouseUp && SoundEffectsVolumeWasChanged)
        {
            AudioSource.PlayClipAtPoint(ChickenClip, Vector3.zero, MusicManager.Instance.EffectsVolume);
            SoundEffectsVolumeWasChanged = false;
        }
 
 
        Rect rect = new Rect(x, y, OptionsBackground.width, OptionsBackground.height);
        GUI.DrawTexture(rect, OptionsBackground);
 
        if (DrawLanguageMenu || DrawResolutionMenu)
        {
            // Disables the options controls while the language or resolution panel is open on top
            // of them.
            GUI.enabled = false;
        }
        if (DrawOptionsMenu && rect.Contains(GuiHelper.GetMousePosition()))
        {
            GameState.IsMouseOverGui = true;
        }
        // Toggles between Boxes and None; any other tutorial mode shows unticked and switches to
        // Boxes.
        if (FarmGui.Checkbox(x + 70, y + 40, new GUIContent(Language.Get("OPTIONS_TUTORIAL")), GameState.TutorialMode == TutorialMode.Boxes))
        {
            if (GameState.TutorialMode == TutorialMode.Boxes)
            {
                GameState.TutorialMode = TutorialMode.None;
            }
            else
            {
                GameState.TutorialMode = TutorialMode.Boxes;
            }
        }
        if (FarmGui.Checkbox(x + 70, y + 90, new GUIContent(Language.Get("OPTIONS_PEACEFUL_MODE")), GameState.PeacefulMode))
        {
            GameState.PeacefulMode = !GameState.PeacefulMode;
        }
 
         
       // Quality level 0 means shadows are off. Turning them on sets level 1 and adds the
       // ShadowPlane layer's bit to the camera mask; turning them off clears that bit. If the
       // layer is number 8, the bit is 1 << 8 = 256.
       if(FarmGui.Checkbox(x + 70, y+ 140, new GUIContent(Language.Get("OPTIONS_ENABLE_SHADOWS")), QualitySettings.GetQualityLevel() != 0))
       {
           if(QualitySettings.GetQualityLevel() == 0)
           {
               QualitySettings.SetQualityLevel(1);
               Control.GetMainCamera().cullingMask = Control.GetMainCamera().cullingMask | (1 << LayerMask.NameToLayer("ShadowPlane"));
           }
           else
           {
               QualitySettings.SetQualityLevel(0); 
               Control.GetMainCamera().cullingMask = Control.GetMainCamera().cullingMask & ~(1 << LayerMask.NameToLayer("ShadowPlane"));
           }
           Settings.SetInt("QualityLevel",QualitySettings.GetQualityLevel());
        }
         
        // Values are captured before the sliders so changes made this frame can be detected below.
        float oldMusic = MusicManager.Instance.MusicVolume;
        float oldEffect = MusicManager.Instance.EffectsVolume;
        float oldMaster = AudioListener.volume;
 
        GUI.Label(new Rect(x + 190, y + 205, 350, 30), Language.Get("OPTIONS_MASTER_VOLUME"), Styles.Label);
        AudioListener.volume = GUI.HorizontalSlider(new Rect(x + 70, y + 211, 100, 30), AudioListener.volume, 0.0f, 1.0f);
        // Written to Settings every frame; the file on disk is written only when Back calls
        // Settings.Save.
        Settings.SetFloat("MasterVolume",AudioListener.volume);
 
        GUI.Label(new Rect(x + 190, y + 235, 350, 30), Language.Get("OPTIONS_MUSIC_VOLUME"), Styles.Label);
        MusicManager.Instance.MusicVolume = GUI.HorizontalSlider(new Rect(x + 70, y + 241, 100, 30), MusicManager.Instance.MusicVolume, 0.0f, 1.0f);
 
        GUI.Label(new Rect(x + 190, y + 265, 350, 30), Language.Get("OPTIONS_EFFECTS_VOLUME"), Styles.Label);
        MusicManager.Instance.EffectsVolume = GUI.HorizontalSlider(new Rect(x + 70, y + 271, 100, 30), MusicManager.Instance.EffectsVolume, 0.0f, 1.0f);
        
        // Exact comparison, so only a real slider move triggers the updates.
        if (MusicManager.Instance.MusicVolume != oldMusic)
        {
            MusicManager.Instance.UpdateMusicVolume(false);
        }
        if (MusicManager.Instance.EffectsVolume != oldEffect)
        {
            EffectsVolume.UpdateAllEffectsVolumes();
            SoundEffectsVolumeWasChanged = true;
        }
        if (AudioListener.volume != oldMaster)
        {
            SoundEffectsVolumeWasChanged = true;
        }
 
        // Language menu button
        if (FarmGui.BigButton(x + 70, y + 320, new GUIContent(Language.Get("OPTIONS_LANGUAGE"), Language.GetAsset("Flag") as Texture2D)))
        {
            DrawLanguageMenu = true;
        }
        if (FarmGui.BigButton(x + 240, y + 320, Language.Get("OPTIONS_RESOLUTION")))
        {
            OpenResolutionMenu();
        }
        if (FarmGui.BigButton(x + 70, y + 370, new GUIContent(Language.Get("OPTIONS_BACK"))))
        {
            // Persists everything stored in Settings above, including the quality level and master
            // volume.
            Settings.Save();
            DrawOptionsMenu = false;
        }
        // Re-enabled before the resolution panel is drawn, so that panel stays clickable while the
        // options behind it are greyed out.
        GUI.enabled = true;
        if (DrawResolutionMenu)
        {
            // Centers the resolution panel on the options background: widths of 500 and 400 put it
            // at x + 50.
            DrawResolution(Mathf.RoundToInt(x + (OptionsBackground.width - ResolutionBackground.width) * 0.5f), Mathf.RoundToInt(y + (OptionsBackground.height - ResolutionBackground.height) * 0.5f));
        }
    }
 
    /// <summary>
    /// Seeds the Apply fields from the screen and snaps them to any listed mode within the same
    /// tolerance as DrawResolution. Later matches overwrite earlier ones, so for example a 1615x969
    /// window becomes 1600x960 if that mode is listed.
    /// </summary>
    protected void OpenResolutionMenu()
    {
        ApplyFullscreen = Screen.fullScreen;
        ApplyWidth = Screen.width;
        ApplyHeight = Screen.height;
		//little workaround to make selection list work .. default
		//resolution sometimes is 1615x969
        foreach (var res in Screen.resolutions)
        {
            if (Mathf.Abs(res.width - ApplyWidth) < 30 && Mathf.Abs(res.height - ApplyHeight) < 60)
            {
                ApplyWidth = res.width;
                ApplyHeight = res.height;
            }
        }

        DrawResolutionMenu = true;
        // Exact float comparison: 1600x900 gives the same float as 16/9, while 1280x1024 matches
        // neither ratio and falls through to 16:9.
        float aspect = ApplyWidth / (float)ApplyHeight;
        if (aspect == (4.0f / 3.0f))
        {
            ResolutionType = ShowResolutions.Res4x3;
        }
        else if (aspect == (16.0f / 10.0f))
        {
            ResolutionType = ShowResolutions.Res16x10;
        }
        else
        {
            ResolutionType = ShowResolutions.Res16x9;
        }
    }
 
}
