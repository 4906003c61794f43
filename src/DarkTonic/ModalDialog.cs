/*
 * Shows a full-screen modal message box with Yes/No or Ok buttons, drawn through OnGUI. Show
 * creates a GameObject, adds this component and calls Init; Start then loads the panel texture.
 * Each OnGUI pass dims the screen, draws the centred panel and buttons, and records any pressed
 * button in DialogResponse. It then consumes the event and marks the mouse as used, so other GUI
 * code ignores input. Callers poll GetResponse and clear it with OnResponseHandeled.
 */
using UnityEngine;

public class ModalDialog : MonoBehaviour {
    public enum Response
    {
        None,
        Ok,
        Yes,
        No
    }
    
    /// <summary>
    /// Stays None until a button is pressed and is cleared only by OnResponseHandeled.
    /// </summary>
    private Response DialogResponse;
    
    public enum Type
    {
        YesNo,
        Ok
    }
    
    /// <summary>
    /// Only the three-argument Init switches this to YesNo.
    /// </summary>
    private Type DialogType = Type.Ok;
    
    private string Message;
    private string Yes;
    private string No;
    private string Ok;
    
    private Texture2D Background;
    
    public static ModalDialog Show(string message, string yes, string no)
    {
        GameObject myDialog = new GameObject("ModalDialog");
        ModalDialog dialog = myDialog.AddComponent<ModalDialog>();
        dialog.Init(message, yes, no);
        return dialog;
    }
    
    public static ModalDialog Show(string message, string ok)
    {
        GameObject myDialog = new GameObject("ModalDialog");
        ModalDialog dialog = myDialog.AddComponent<ModalDialog>();
        dialog.Init(message, ok);
        return dialog;
    }
    
    // Use this for initialization
	void Start () {
        Background = (Texture2D)Resources.Load("UI/Backgrounds/ModalDialog");
	}
    
    public void Init(string message, string yes, string no)
    {
        DialogType = Type.YesNo;
        
        Message = message;
        Yes = yes;
        No = no;
    }
    
    public void Init(string message, string ok)
    {
        // DialogType is left unchanged here, so the Ok layout comes from the field's default.
        Message = message;
        Ok = ok;
    }
    
    public Response GetResponse()
    {
        return DialogResponse;
    }
    
    public void OnResponseHandeled()
    {
        DialogResponse = Response.None;
    }
    
    void OnGUI()
    {
        // The negative depth puts this GUI in front of GUI drawn with higher depth values.
        GUI.depth = -99;
        GUI.color = new Color(0, 0, 0, 0.7f);
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Helper.GetSolidTexture());
        GUI.color = new Color(1, 1, 1, 1);
        
        Rect area = new Rect((Screen.width - Background.width) / 2, (Screen.height - Background.height) / 2, Background.width, Background.height);
        GUI.DrawTexture(area, Background);
        
        Rect textArea = new Rect(area.xMin + 30, area.yMin + 60, area.width - 60, 200);
        GUI.Label(textArea, Message, Styles.BlackLabelCentered);
        
        // The Yes and No buttons only record the answer, and the dialog stays up. Ok records it
        // and destroys the dialog object, which Unity does at the end of the frame.
        if (DialogType == Type.YesNo)
        {
          if (FarmGui.SmallButton(area.xMax - 220, area.yMax - 80, Yes))
            DialogResponse = Response.Yes;
          
          if (FarmGui.SmallButton(area.xMax - 120, area.yMax - 80, No))
            DialogResponse = Response.No;
        }
        else
        {
          if (FarmGui.SmallButton(area.xMax - 120, area.yMax - 80, Ok))
          {
            DialogResponse = Response.Ok;
            Destroy(gameObject);
          }
        }
        
        // Every event reaching this pass is consumed, whether or not a button was hit.
        Event.current.Use();
        GameState.IsMouseOverGui = true;
        GameState.MouseDownUsed();
    }
 }
