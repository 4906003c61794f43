/*
 * Draws three kinds of short-lived on-screen messages through Unity's immediate-mode GUI: image
 * speech bubbles and text labels that follow world objects, and text boxes centred on the screen.
 * The many Show and ShowText overloads fill in defaults and funnel into one full overload each,
 * which hides the owner's previous entry before adding a new one to its list. Update counts bubble
 * and label lifetimes down with GameState.deltaTime and drops expired entries. Text boxes time
 * themselves with real time instead and are removed while being drawn. OnGUI draws text boxes in
 * every mode except the editor, and bubbles and labels only in play, cutscene or event mode.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpeechPopup : MonoBehaviour
{
    // Params
    private const float TransitionTime = 0.125f;

    public Texture2D SpeechArrowLeft;
    public Texture2D SpeechArrowRight;
    public Texture2D SpeechSmall;

    public Camera GameCamera;

    public Texture2D ExclamationImage;
    public Texture2D ExclamationSmallImage;
    public Texture2D WaterImage;
    public Texture2D WaterImageSmall;
    public Texture2D CrossImage;
    public Texture2D NoHandsImage;
    public Texture2D FertilizerSmallImage;
    public Texture2D NoPathImage;
    public Texture2D AppleJuiceImage;
    public Texture2D GrapeJuiceImage;
    public Texture2D MilkImage;
    public Texture2D SmileyImage;
    public Texture2D SmileyLaughImage;

    /// <summary>
    /// Assigned to GUI.depth in OnGUI. GUI drawn with a lower depth appears over GUI with a higher
    /// depth.
    /// </summary>
    public int GuiDepth = -1;

    /// <summary>
    /// Image bubbles, re-sorted by ComparePopupSortOrder after each Show. Later entries are drawn
    /// over earlier ones.
    /// </summary>
    List<Object> Popups = new List<Object>();

    /// <summary>
    /// Text labels tied to owners. Each owner has at most one current label, because ShowText hides
    /// the owner's older labels first.
    /// </summary>
    List<TextObject> TextPopups = new List<TextObject>();

    /// <summary>
    /// Boxes that belong to no owner. They time themselves with Time.realtimeSinceStartup, so
    /// Update's game-time countdown does not affect them.
    /// </summary>
    List<TextBox> TextBoxes = new List<TextBox>();

    /// <summary>
    /// Queues a box that fades in during its first real second and fades out during its last. The
    /// top value becomes the box's y position in GUI coordinates.
    /// </summary>
    public void ShowTextbox(string text, float duration, float top, Color color, Color textColor, bool clearOldBoxes = true)
    {
        if (clearOldBoxes)
        {
            foreach (TextBox box in TextBoxes)
            {
                // Caps each older box so that it ends at most one second from now, which leaves it
                // exactly its fade-out second. For example, a 5 s box shown 3 s ago gets Duration
                // min(5, 3 + 1) = 4 and fades to zero over the next second.
                box.Duration = Mathf.Min(box.Duration, Time.realtimeSinceStartup - box.StartTime + 1);
            }
        }
        TextBox newBox = new TextBox();
        newBox.Text = new GUIContent(text);
        newBox.StartTime = Time.realtimeSinceStartup;
        newBox.Duration = duration;
        newBox.Color = color;
        newBox.Top = top;
        newBox.TextColor = textColor;
        TextBoxes.Add(newBox);
    }

    /// <summary>
    /// Starts the shrink-out of every bubble that belongs to this owner instead of removing it at
    /// once. Update drops those bubbles TransitionTime seconds later.
    /// </summary>
    public void HideAllPopups(GameObject owner)
    {
        foreach (Object o in Popups)
        {
            if (o.Owner == owner)
            {
                o.Hide();
            }
        }
    }

    public void HideAllText(GameObject owner)
    {
        foreach (TextObject o in TextPopups)
        {
            if (o.Owner == owner)
            {
                o.Hide();
            }
        }
    }

    public TextObject ShowText(string text, GameObject owner)
    {
        // Uses a default life of 2 seconds and, unlike the other short overloads, no offset, so
        // the label sits exactly at the owner's position.
        return ShowText(text, owner, 2, Vector3.zero);
    }

    public TextObject ShowText(string text, GameObject owner, bool showMouseIcon)
    {
        // A label with the mouse icon gets a life of 99999 seconds, so it stays until it is hidden
        // or replaced; otherwise it lasts 2 seconds. Overloads without an offset place the label
        // 2.5 units above the owner.
        return ShowText(text, owner, showMouseIcon ? 99999 : 2, new Vector3(0, 2.5f, 0), false, showMouseIcon);
    }

    public TextObject ShowText(string text, GameObject owner, float life)
    {
        return ShowText(text, owner, life, new Vector3(0, 2.5f, 0));
    }

    public TextObject ShowText(string text, GameObject owner, bool showMouseIcon, Vector3 offset)
    {
        return ShowText(text, owner, showMouseIcon ? 99999 : 2, offset, false, showMouseIcon);
    }

    public TextObject ShowText(string text, GameObject owner, float life, Vector3 offset)
    {
        return ShowText(text, owner, life, offset, false);
    }

    public TextObject ShowText(string text, GameObject owner, bool showMouseIcon, bool isImportant)
    {
        return ShowText(text, owner, showMouseIcon ? 99999 : 2, new Vector3(0, 2.5f, 0), isImportant, showMouseIcon);
    }

    public TextObject ShowText(string text, GameObject owner, float life, bool isImportant)
    {
        return ShowText(text, owner, life, new Vector3(0, 2.5f, 0), isImportant);
    }

    public TextObject ShowText(string text, GameObject owner, bool showMouseIcon, Vector3 offset, bool isImportant)
    {
        return ShowText(text, owner, showMouseIcon ? 99999 : 2, offset, isImportant, showMouseIcon);
    }

    public TextObject ShowText(string text, GameObject owner, float life, Vector3 offset, bool isImportant)
    {
        return ShowText(text, owner, life, offset, isImportant, false);
    }

    public TextObject ShowText(string text, GameObject owner, float life, Vector3 offset, bool isImportant, bool showMouseIcon)
    {
        // Every ShowText overload ends here. Hiding the owner's earlier labels first keeps one
        // current label per owner, and the returned object can be kept by the caller to Hide it
        // later.
        HideAllText(owner);
        TextObject newObject = new TextObject();
        newObject.Text = text;
        newObject.Owner = owner;
        newObject.Life = life;
        newObject.Offset = offset;
        newObject.Living = 0;
        newObject.IsImportant = isImportant;
        newObject.ShowMouseIcon = showMouseIcon;
        TextPopups.Add(newObject);

        return newObject;
    }

    // Show
    public Object Show(SpeechPopupType type, SpeechPopupImages image, GameObject owner)
    {
        // Overloads that give no life use 3 seconds. Overloads that give no offset (the ones
        // taking only showOnLeftSide, or nothing extra) place the bubble 4 units above the owner.
        return Show(type, image, owner, false);
    }

    public Object Show(SpeechPopupType type, SpeechPopupImages image, GameObject owner, Vector3 offset)
    {
        return Show(type, image, owner, false, 3.0f, offset);
    }

    public Object Show(SpeechPopupType type, SpeechPopupImages image, GameObject owner, Vector3 offset, Vector2 offset2d)
    {
        return Show(type, image, owner, false, 3.0f, offset, offset2d);
    }

    public Object Show(SpeechPopupType type, Texture2D texture, GameObject owner)
    {
        return Show(type, texture, owner, false);
    }

    public Object Show(SpeechPopupType type, ItemType item, GameObject owner)
    {
        return Show(type, SpeechPopupImages.None, item, owner);
    }

    public Object Show(SpeechPopupType type, SpeechPopupImages image, Texture2D texture, GameObject owner)
    {
        return Show(type, image, texture, owner, false);
    }

    public Object Show(SpeechPopupType type, SpeechPopupImages image, ItemType itemType, GameObject owner)
    {
        // ItemType.None means there is no item picture, so only the enum image is shown. Otherwise
        // the item's texture is fetched from the item manager and drawn centred, with the enum
        // image as the corner icon.
        if (itemType == ItemType.None)
        {
            return Show(type, image, owner);
        }
        return Show(type, image, Control.GetItemManager().GetTexture(itemType), owner, false);
    }

    public Object Show(SpeechPopupType type, SpeechPopupImages image, ItemType itemType, GameObject owner, Vector3 offset)
    {
        if (itemType == ItemType.None)
        {
            return Show(type, image, owner, false, 3.0f, offset);
        }
        return Show(type, image, Control.GetItemManager().GetTexture(itemType), owner, false, 3.0f, offset);
    }

    public Object Show(SpeechPopupType type, SpeechPopupImages image, ItemType itemType, GameObject owner, Vector3 offset, Vector2 offset2d)
    {
        if (itemType == ItemType.None)
        {
            return Show(type, image, owner, false, 3.0f, offset, offset2d);
        }
        return Show(type, image, Control.GetItemManager().GetTexture(itemType), owner, false, 3.0f, offset, offset2d);
    }

    // Show Left
    public Object Show(SpeechPopupType type, SpeechPopupImages image, GameObject owner, bool showOnLeftSide)
    {
        return Show(type, image, owner, showOnLeftSide, 3.0f);
    }

    // Show Left
    public Object Show(SpeechPopupType type, Texture2D texture, GameObject owner, bool showOnLeftSide)
    {
        return Show(type, texture, owner, showOnLeftSide, 3.0f);
    }

    // Show Left
    public Object Show(SpeechPopupType type, SpeechPopupImages image, Texture2D texture, GameObject owner, bool showOnLeftSide)
    {
        return Show(type, image, texture, owner, showOnLeftSide, 3.0f);
    }

    // Show Left, Life
    public Object Show(SpeechPopupType type, SpeechPopupImages image, GameObject owner, bool showOnLeftSide, float life)
    {
        return Show(type, image, owner, showOnLeftSide, life, new Vector3(0, 4, 0));
    }

    // Show Left, Life
    public Object Show(SpeechPopupType type, Texture2D texture, GameObject owner, bool showOnLeftSide, float life)
    {
        return Show(type, texture, owner, showOnLeftSide, life, new Vector3(0, 4, 0));
    }

    // Show Left, Life
    public Object Show(SpeechPopupType type, SpeechPopupImages image, Texture2D texture, GameObject owner, bool showOnLeftSide, float life)
    {
        return Show(type, image, texture, owner, showOnLeftSide, life, new Vector3(0, 4, 0));
    }

    // Show Left, Life, Offset
    public Object Show(SpeechPopupType type, SpeechPopupImages image, GameObject owner, bool showOnLeftSide, float life, Vector3 offset)
    {
        // The enum image is resolved here and passed on as the main texture. It is therefore drawn
        // centred in the bubble rather than as the corner icon.
        return Show(type, GetImage(image), owner, showOnLeftSide, life, offset);
    }

    // Show Left, Life, Offset
    public Object Show(SpeechPopupType type, SpeechPopupImages image, GameObject owner, bool showOnLeftSide, float life, Vector3 offset, Vector2 offset2d)
    {
        return Show(type, GetImage(image), owner, showOnLeftSide, life, offset, offset2d);
    }

    // Show Left, Life, Offset
    public Object Show(SpeechPopupType type, Texture2D texture, GameObject owner, bool showOnLeftSide, float life, Vector3 offset)
    {
        // A bubble with only a texture has no corner icon, because GetImage(None) returns null.
        return Show(type, SpeechPopupImages.None, texture, owner, showOnLeftSide, life, offset);
    }

    // Show Left, Life, Offset
    public Object Show(SpeechPopupType type, Texture2D texture, GameObject owner, bool showOnLeftSide, float life, Vector3 offset, Vector2 offset2d)
    {
        return Show(type, SpeechPopupImages.None, texture, owner, showOnLeftSide, life, offset, offset2d);
    }

    // Show Left, Life, Offset
    public Object Show(SpeechPopupType type, SpeechPopupImages image, Texture2D texture, GameObject owner, bool showOnLeftSide, float life, Vector3 offset)
    {
        return Show(type, image, texture, owner, showOnLeftSide, life, offset, Vector2.zero);
    }
    
    // Show Left, Life, Offset
    public Object Show(SpeechPopupType type, SpeechPopupImages image, Texture2D texture, GameObject owner, bool showOnLeftSide, float life, Vector3 offset, Vector2 offset2d)
    {
        // The owner's previous bubble shrinks out while this one grows in, so both are drawn
        // together for a moment.
        HideAllPopups(owner);

        Object newObject = new Object();
        newObject.Type = type;
        newObject.IconTexture = GetImage(image);
        newObject.Texture = texture;
        newObject.Owner = owner;
        newObject.ShowOnLeftSide = showOnLeftSide;
        newObject.Life = life;
        newObject.Offset = offset;
        newObject.Living = 0;
        newObject.Offset2d = offset2d;

        Popups.Add(newObject);
        // Bubbles whose owner was destroyed are dropped before sorting, because the comparer reads
        // Owner.transform on every entry.
        Popups.RemoveAll(popup => popup.Owner == null);
        // Sorting happens only here, when a bubble is added.
        Popups.Sort(ComparePopupSortOrder);

        return newObject;
    }

    /// <summary>
    /// Orders bubbles by owner position plus world offset: larger z comes first, and on equal z,
    /// larger x comes first. For example, bubbles at z 5 and z 2 put the z 5 bubble first, so the z
    /// 2 bubble is drawn over it.
    /// </summary>
    private static int ComparePopupSortOrder(Object x, Object y)
    {
        Vector3 xPosition = x.Owner.transform.position + x.Offset;
        Vector3 yPosition = y.Owner.transform.position + y.Offset;
        if (xPosition.z < yPosition.z)
        {
            return 1;
        }
        else if (xPosition.z > yPosition.z)
        {
            return -1;
        }
        else if (xPosition.x < yPosition.x)
        {
            return 1;
        }
        else if (xPosition.x > yPosition.x)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Maps the enum to its inspector-assigned texture. None, and any value without a case, returns
    /// null, and the draw code skips null textures.
    /// </summary>
    private Texture2D GetImage(SpeechPopupImages imageType)
    {
        switch (imageType)
        {
            case SpeechPopupImages.None:
            default:
                return null;
            case SpeechPopupImages.Exclamation:
                return ExclamationImage;
            case SpeechPopupImages.Water:
                return WaterImage;
            case SpeechPopupImages.WaterSmall:
                return WaterImageSmall;
            case SpeechPopupImages.Cross:
                return CrossImage;
            case SpeechPopupImages.ExclamationSmall:
                return ExclamationSmallImage;
            case SpeechPopupImages.NoHands:
                return NoHandsImage;
            case SpeechPopupImages.FertilizerSmall:
                return FertilizerSmallImage;
            case SpeechPopupImages.NoPath:
                return NoPathImage;
            case SpeechPopupImages.AppleJuice:
                return AppleJuiceImage;
            case SpeechPopupImages.GrapeJuice:
                return GrapeJuiceImage;
            case SpeechPopupImages.Milk:
                return MilkImage;
            case SpeechPopupImages.Smiley:
                return SmileyImage;
            case SpeechPopupImages.SmileyLaugh:
                return SmileyLaughImage;
        }
    }

    void Update()
    {
        for (int i = 0; i < Popups.Count; ++i)
        {
            // Life counts down and Living counts up by the game's delta time. Both values drive
            // the grow and shrink scale in DrawSpeechPopups.
            Popups[i].Life -= GameState.deltaTime;
            Popups[i].Living += GameState.deltaTime;
            if (Popups[i].Life <= 0)
            {
                Popups.Remove(Popups[i]);
                // Steps back so that the entry which moved into slot i is not skipped.
                i--;
            }
        }

        for (int i = 0; i < TextPopups.Count; ++i)
        {
            TextPopups[i].Life -= GameState.deltaTime;
            TextPopups[i].Living += GameState.deltaTime;
            if (TextPopups[i].Life <= 0)
            {
                TextPopups.Remove(TextPopups[i]);
                i--;
            }
        }
    }

    /// <summary>
    /// The side flag flips the arrow: left-side bubbles use the right-arrow texture. Speech, and
    /// any type without its own case, uses the arrow textures, while SpeechSmall ignores the side
    /// flag.
    /// </summary>
    private Texture2D GetBackgroundTexture(SpeechPopupType type, bool showOnLeftSide)
    {
        switch (type)
        {
            case SpeechPopupType.Speech:
            default:
                if (showOnLeftSide)
                {
                    return SpeechArrowRight;
                }
                return SpeechArrowLeft;
            case SpeechPopupType.SpeechSmall:
                return SpeechSmall;
        }
    }
    
    public void ClearAll()
    {
        // Clears only the image bubbles. Text labels and text boxes are left to expire on their
        // own.
        Popups.Clear();
    }

    void OnGUI()
    {
        GUI.depth = GuiDepth;

        DrawTextBoxes();

        // Text boxes are drawn before this check, so they also appear in other non-editor modes.
        // Bubbles and labels are drawn only in play, cutscene or event mode.
        if (GameState.Mode != GameMode.Play && GameState.Mode != GameMode.Cutscene && GameState.Mode != GameMode.Event)
        {
            return;
        }

        DrawSpeechPopups();
        DrawTextPopups();
    }

    public class TextBox
    {
        public GUIContent Text;
        public float Duration;
        public float StartTime;
        public Rect Rect;
        public Color Color;
        public GUIStyle Style;
        public Color TextColor;
        public float Top;
    }

    /// <summary>
    /// A label attached to Owner. Life holds the seconds left and Living the seconds since it was
    /// shown.
    /// </summary>
    public class TextObject
    {
        public string Text;
        public GameObject Owner;
        public float Life;
        public float Living;
        public Vector3 Offset;
        public bool IsImportant;
        public bool ShowMouseIcon;

        public void Hide()
        {
            Life = TransitionTime;
        }
    }

    /// <summary>
    /// One image bubble. Texture is drawn centred and IconTexture at the top-left corner, both over
    /// a background chosen from Type and ShowOnLeftSide. Offset is in world units from the owner,
    /// while Offset2d is in screen pixels and is added after projection.
    /// </summary>
    public class Object
    {
        public Texture2D Texture;
        public Texture2D IconTexture;
        public bool ShowOnLeftSide;
        public float Life;
        public float Living;
        public GameObject Owner;
        public Vector3 Offset;
        public Vector2 Offset2d;
        public SpeechPopupType Type;

        public void Hide()
        {
            Life = TransitionTime;
        }
    }

    void DrawTextBoxes()
    {
        if (GameState.Mode == GameMode.Editor)
        {
            return;
        }

        for (int i = 0; i < TextBoxes.Count; ++i)
        {
            // Style and layout are built once, on the first draw, and cached on the box. The width
            // is the text's unwrapped maximum width, capped at the screen width minus 100, and the
            // box is centred horizontally.
            if (TextBoxes[i].Style == null)
            {
                TextBoxes[i].Style = new GUIStyle(Styles.IngameTextMiddleCenter);
                // The text colour stays white so that GUI.color, which tints the label, applies
                // TextColor and the fade alpha.
                TextBoxes[i].Style.normal.textColor = Color.white;

                float min;
                float max;
                TextBoxes[i].Style.CalcMinMaxWidth(TextBoxes[i].Text, out min, out max);
                float width = Mathf.Min(max, Screen.width - 100);
                float height = TextBoxes[i].Style.CalcHeight(TextBoxes[i].Text, width);

                float left = (Screen.width - width) / 2;
                TextBoxes[i].Rect = new Rect(left, TextBoxes[i].Top, width, height);
            }

            // Alpha rises from 0 to 1 over the first real second, then equals the time left capped
            // at 1. For example, with StartTime 10 and Duration 5, alpha is 0.5 at 10.5, 1 at 13,
            // and 0.5 at 14.5.
            float alpha = Mathf.Clamp01(Time.realtimeSinceStartup - TextBoxes[i].StartTime);
            float finishTime = TextBoxes[i].StartTime + TextBoxes[i].Duration;
            if (Time.realtimeSinceStartup - 1 > TextBoxes[i].StartTime)
            {
                alpha = Mathf.Min(1, finishTime - Time.realtimeSinceStartup);
            }
            Color bgcolor = new Color(TextBoxes[i].Color.r, TextBoxes[i].Color.g, TextBoxes[i].Color.b, alpha);

            GuiHelper.DrawSpeechBackground(TextBoxes[i].Rect, bgcolor);

            Color color = new Color(TextBoxes[i].TextColor.r, TextBoxes[i].TextColor.g, TextBoxes[i].TextColor.b, alpha);
            GUI.color = color;
            GUI.Label(TextBoxes[i].Rect, TextBoxes[i].Text, TextBoxes[i].Style);

            // Removal happens after drawing, inside OnGUI. The i-- keeps the next box from being
            // skipped.
            if (Time.realtimeSinceStartup > TextBoxes[i].StartTime + TextBoxes[i].Duration)
            {
                TextBoxes.RemoveAt(i);
                i--;
            }
        }
        // Reset so that later GUI drawing is not tinted with the last box's colour and alpha.
        GUI.color = Color.white;
    }

    void DrawTextPopups()
    {
        if (GameState.Mode == GameMode.Editor)
        {
            return;
        }

        for (int i = 0; i < TextPopups.Count; ++i)
        {
            // Labels whose owner was destroyed are dropped here. Labels are also removed when
            // Update finds their life has expired.
            if (TextPopups[i].Owner == null)
            {
                TextPopups.RemoveAt(i);
                i--;
                continue;
            }
            GuiHelper.DrawTextPopup(TextPopups[i].Owner.transform.position + TextPopups[i].Offset, TextPopups[i].Text, Color.white, TextPopups[i].ShowMouseIcon, TextPopups[i].IsImportant);
        }
    }

    void DrawSpeechPopups()
    {
        for (int i = 0; i < Popups.Count; ++i)
        {
            if (Popups[i].Owner == null)
            {
                Popups.RemoveAt(i);
                i--;
                continue;
            }

            // Screen y from WorldToScreenPoint grows upward, hence Screen.height - gs.y below. A
            // positive Offset2d.y therefore moves the bubble up.
            Vector3 gs = GameCamera.WorldToScreenPoint(Popups[i].Owner.transform.position + Popups[i].Offset);
            gs.x += Popups[i].Offset2d.x;
            gs.y += Popups[i].Offset2d.y;
            float size = 1.0f;
            // Size is 0.5 + 4 * Living during the first TransitionTime seconds and 0.5 + 4 * Life
            // during the last. The 64-pixel bubble therefore grows from 32 to 64 pixels and
            // shrinks back; for example, Living 0.0625 gives size 0.75, or 48 pixels.
            if (Popups[i].Living < TransitionTime)
            {
                size -= 0.5f - (Popups[i].Living * 4.0f);
            }
            else if (Popups[i].Life < TransitionTime)
            {
                size -= (0.5f - (Popups[i].Life * 4.0f));
            }

            // Half of the lost width, which keeps the scaled bubble centred on the full-size
            // square. For example, size 0.5 gives an offset of 16.
            float offset = (64 - (64.0f * size)) / 2;

            Rect r = new Rect(gs.x + offset, Screen.height - gs.y + offset, 64 * size, 64 * size);
            GUI.DrawTexture(r, GetBackgroundTexture(Popups[i].Type, Popups[i].ShowOnLeftSide));

            if (Popups[i].Texture != null)
            {
                float xOffset = 0;
                float yOffset = 0;
                // Textures that are not 64 pixels wide are centred horizontally, and those not 64
                // pixels high are centred within the top 52 pixels. Integer division drops half
                // pixels: a width of 33 gives (64 - 33) / 2 = 15. Both offsets scale with the
                // bubble.
                if (Popups[i].Texture.width != 64)
                {
                    xOffset = (64 - Popups[i].Texture.width) / 2;
                }
                if (Popups[i].Texture.height != 64)
                {
                    yOffset = (52 - Popups[i].Texture.height) / 2;
                }
                Rect rr = new Rect(r.xMin + (xOffset * size), r.yMin + (yOffset * size),
                    Popups[i].Texture.width * size, Popups[i].Texture.height * size);
                GUI.DrawTexture(rr, Popups[i].Texture);
            }
            if (Popups[i].IconTexture != null)
            {
                // The icon is pinned to the bubble's top-left corner at its own pixel size times
                // the current scale.
                Rect rr = new Rect(r.xMin, r.yMin,
                    Popups[i].IconTexture.width * size, Popups[i].IconTexture.height * size);
                GUI.DrawTexture(rr, Popups[i].IconTexture);
            }
        }
    }
}
