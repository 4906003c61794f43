/*
 * Lazily builds and caches the game's shared GUI styles and fonts. Each getter creates its object
 * on the first call, loading textures and fonts from fixed resource paths with Resources.Load, and
 * returns the same instance afterwards. A caller that changes a returned style therefore changes
 * it for every other user. Some styles are copies of others, such as FlagButton from SquareButton
 * and the IngameText variants from IngameText, and each copy takes the base's settings at the
 * moment it is first requested.
 */
using UnityEngine;

public static class Styles {
	
	public static Color TutorialColor = new Color(172f / 255f, 1f, 168f / 255f);
	/// <summary>
	/// Button styles copy this colour when they are built, so changing it later does not alter
	/// styles that already exist.
	/// </summary>
	public static Color ButtonFontColor = new Color(244f / 255f, 40f / 255f, 0f);

	private static Texture2D CloseButtonNormalTexture = null;
	private static Texture2D CloseButtonActiveTexture = null;
	private static Texture2D CloseButtonHoverTexture = null;
	private static GUIStyle CloseButtonStyle = null;

	public static GUIStyle GetCloseButtonStyle() {
		// The cache check looks only at the style, so the three textures load once. A missing
		// resource leaves that state's background null and is never retried.
		if (CloseButtonStyle == null) {
			CloseButtonNormalTexture = Resources.Load("UI/CloseButton") as Texture2D;
			CloseButtonHoverTexture = Resources.Load("UI/CloseButtonHover") as Texture2D;
			CloseButtonActiveTexture = Resources.Load("UI/CloseButtonActive") as Texture2D;

			// Starting from the skin's "button" style keeps all its other settings and replaces
			// only the background for each mouse state.
			CloseButtonStyle = new GUIStyle("button");
			CloseButtonStyle.normal.background = CloseButtonNormalTexture;
			CloseButtonStyle.hover.background = CloseButtonHoverTexture;
			CloseButtonStyle.active.background = CloseButtonActiveTexture;
		}
		return CloseButtonStyle;
	}

	private static Texture2D RadioButtonNormalTexture = null;
	private static Texture2D RadioButtonActiveTexture = null;
	private static Texture2D RadioButtonHoverTexture = null;
	private static GUIStyle RadioButtonStyle = null;
	
	public static GUIStyle GetRadioButtonStyle() {
		if (RadioButtonStyle == null) {
			RadioButtonNormalTexture = Resources.Load("UI/RadioButton") as Texture2D;
			RadioButtonHoverTexture = Resources.Load("UI/RadioButtonHover") as Texture2D;
			RadioButtonActiveTexture = Resources.Load("UI/RadioButtonActive") as Texture2D;

			RadioButtonStyle = new GUIStyle("button");
			RadioButtonStyle.normal.background = RadioButtonNormalTexture;
			RadioButtonStyle.hover.background = RadioButtonHoverTexture;
			RadioButtonStyle.active.background = RadioButtonActiveTexture;
		}
		return RadioButtonStyle;
	}

	/// <summary>
	/// Checked boxes reuse the close-button style and unchecked ones reuse the radio-button style,
	/// so no separate checkbox style is cached.
	/// </summary>
	public static GUIStyle GetCheckboxButtonStyle(bool isChecked) {
		if (isChecked) {
			return GetCloseButtonStyle();
		}else {
			return GetRadioButtonStyle();
		}
	}

	private static Texture2D BigButtonNormalTexture = null;
	private static Texture2D BigButtonActiveTexture = null;
	private static Texture2D BigButtonHoverTexture = null;
	private static GUIStyle BigButtonStyle = null;

	public static GUIStyle GetBigButtonStyle() {
		if (BigButtonStyle == null) {
			BigButtonNormalTexture = Resources.Load("UI/BigButton") as Texture2D;
			BigButtonHoverTexture = Resources.Load("UI/BigButtonHover") as Texture2D;
			BigButtonActiveTexture = Resources.Load("UI/BigButtonActive") as Texture2D;

			BigButtonStyle = new GUIStyle("button");
			BigButtonStyle.normal.background = BigButtonNormalTexture;
			BigButtonStyle.normal.textColor = ButtonFontColor;
			BigButtonStyle.hover.background = BigButtonHoverTexture;
			BigButtonStyle.hover.textColor = ButtonFontColor;
			BigButtonStyle.active.background = BigButtonActiveTexture;
			BigButtonStyle.active.textColor = ButtonFontColor;

			BigButtonStyle.font = GetFontComic();
			BigButtonStyle.fontSize = 18;
			// These white assignments replace the ButtonFontColor set above, so the text is white
			// in the normal, hover and active states.
			BigButtonStyle.normal.textColor = Color.white;
			BigButtonStyle.hover.textColor = Color.white;
			BigButtonStyle.active.textColor = Color.white;
			// RectOffset takes left, right, top and bottom, so the text gets 5 pixels of space at
			// the top and 4 on the right.
			BigButtonStyle.padding = new RectOffset(0, 4, 5, 0);
		}
		return BigButtonStyle;
	}

	private static Texture2D SmallButtonNormalTexture = null;
	private static Texture2D SmallButtonActiveTexture = null;
	private static Texture2D SmallButtonHoverTexture = null;
	private static GUIStyle SmallButtonStyle = null;
	
	/// <summary>
	/// Built the same way as GetBigButtonStyle with different textures; font, size, white text and
	/// padding are identical.
	/// </summary>
	public static GUIStyle GetSmallButtonStyle() {
		if (SmallButtonStyle == null) {
			SmallButtonNormalTexture = Resources.Load("UI/SmallButton") as Texture2D;
			SmallButtonHoverTexture = Resources.Load("UI/SmallButtonHover") as Texture2D;
			SmallButtonActiveTexture = Resources.Load("UI/SmallButtonActive") as Texture2D;
			
			SmallButtonStyle = new GUIStyle("button");
			SmallButtonStyle.normal.background = SmallButtonNormalTexture;
			SmallButtonStyle.normal.textColor = ButtonFontColor;
			SmallButtonStyle.hover.background = SmallButtonHoverTexture;
			SmallButtonStyle.hover.textColor = ButtonFontColor;
			SmallButtonStyle.active.background = SmallButtonActiveTexture;
			SmallButtonStyle.active.textColor = ButtonFontColor;
			
			SmallButtonStyle.font = GetFontComic();
			SmallButtonStyle.fontSize = 18;
			SmallButtonStyle.normal.textColor = Color.white;
			SmallButtonStyle.hover.textColor = Color.white;
			SmallButtonStyle.active.textColor = Color.white;
			SmallButtonStyle.padding = new RectOffset(0, 4, 5, 0);
		}
		return SmallButtonStyle;
	}

	private static Texture2D SquareButtonNormalTexture = null;
	private static Texture2D SquareButtonHoverTexture = null;
	private static Texture2D SquareButtonActiveTexture = null;
	private static GUIStyle SquareButtonStyle = null;
	
	public static GUIStyle GetSquareButtonStyle() {
		if (SquareButtonStyle == null) {
			SquareButtonNormalTexture = Resources.Load("UI/SquareButton") as Texture2D;
			SquareButtonHoverTexture = Resources.Load("UI/SquareButtonHover") as Texture2D;
			SquareButtonActiveTexture = Resources.Load("UI/SquareButtonActive") as Texture2D;
			
			SquareButtonStyle = new GUIStyle("button");
			SquareButtonStyle.normal.background = SquareButtonNormalTexture;
			SquareButtonStyle.normal.textColor = ButtonFontColor;
			SquareButtonStyle.hover.background = SquareButtonHoverTexture;
			SquareButtonStyle.hover.textColor = ButtonFontColor;
			SquareButtonStyle.active.background = SquareButtonActiveTexture;
			SquareButtonStyle.active.textColor = ButtonFontColor;
			
			// Unlike the big and small buttons, square buttons use the Consola font.
			SquareButtonStyle.font = GetFontConsola();
			SquareButtonStyle.fontSize = 18;
			SquareButtonStyle.normal.textColor = Color.white;
			SquareButtonStyle.hover.textColor = Color.white;
			SquareButtonStyle.active.textColor = Color.white;
			SquareButtonStyle.padding = new RectOffset(0, 4, 5, 0);
		}
		return SquareButtonStyle;
	}

	private static GUIStyle FlagButtonStyle = null;

	public static GUIStyle GetFlagButtonStyle() {
		if (FlagButtonStyle == null) {
			// The copy constructor duplicates the square style, so the flag style can shift its
			// content 5 pixels right without moving every square button.
			FlagButtonStyle = new GUIStyle(GetSquareButtonStyle());
			FlagButtonStyle.contentOffset = new Vector2(5, 0);
		}
		return FlagButtonStyle;
	}

	private static Font FontConsola = null;
	private static Font FontArial = null;
	private static Font FontComic = null;
	private static Font FontBBCasual = null;

	public static Font GetFontConsola() {
		// A failed load leaves the field null, so the null check repeats Resources.Load on every
		// later call until a load succeeds.
		if (FontConsola == null) {
			FontConsola = Resources.Load("Fonts/consola") as Font;
		}
		return FontConsola;
	}

	public static Font GetFontArial() {
		if (FontArial == null) {
			FontArial = Resources.Load("Fonts/arial") as Font;
		}
		return FontArial;
	}

	public static Font GetFontComic() {
		if (FontComic == null) {
			FontComic = Resources.Load("Fonts/intuitive") as Font;
		}
		return FontComic;
	}

	/// <summary>
	/// Cached in FontBBCasual and loaded from its own resource, separate from the font GetFontComic
	/// returns.
	/// </summary>
	public static Font GetFontComic2() {
		if (FontBBCasual == null) {
			FontBBCasual = Resources.Load("Fonts/bbcasual_reg") as Font;
		}
		return FontBBCasual;
	}

	private static GUIStyle label = null;

	public static GUIStyle Label {
		get {
			if (label == null) {
				// The label styles set only normal.textColor, so their hover and active colours
				// stay as the skin defines them.
				label = new GUIStyle("Label");
				label.font = GetFontComic();
				label.fontSize = 20;
				label.normal.textColor = Color.black;
			}
			return label;
		}
	}

	private static GUIStyle whiteLabel = null;
	
	public static GUIStyle WhiteLabel {
		get {
			if (whiteLabel == null) {
				whiteLabel = new GUIStyle("Label");
				whiteLabel.font = GetFontComic();
				whiteLabel.fontSize = 20;
				whiteLabel.normal.textColor = Color.white;
			}
			return whiteLabel;
		}
	}

	private static GUIStyle whiteLabelCentered = null;
	
	/// <summary>
	/// Differs from WhiteLabel only in UpperCenter alignment, which centres the text horizontally
	/// at the top of its rect.
	/// </summary>
	public static GUIStyle WhiteLabelCentered {
		get {
			if (whiteLabelCentered == null) {
				whiteLabelCentered = new GUIStyle("Label");
				whiteLabelCentered.font = GetFontComic();
				whiteLabelCentered.fontSize = 20;
				whiteLabelCentered.normal.textColor = Color.white;
				whiteLabelCentered.alignment = TextAnchor.UpperCenter;
			}
			return whiteLabelCentered;
		}
	}

	private static GUIStyle whiteLabelSmall = null;
	
	public static GUIStyle WhiteLabelSmall {
		get {
			if (whiteLabelSmall == null) {
				whiteLabelSmall = new GUIStyle("Label");
				whiteLabelSmall.font = GetFontComic();
				whiteLabelSmall.fontSize = 15;
				whiteLabelSmall.normal.textColor = Color.white;
			}
			return whiteLabelSmall;
		}
	}

	private static GUIStyle blackLabelCentered = null;
	
	public static GUIStyle BlackLabelCentered {
		get {
			if (blackLabelCentered == null) {
				blackLabelCentered = new GUIStyle("Label");
				blackLabelCentered.font = GetFontComic();
				blackLabelCentered.fontSize = 20;
				blackLabelCentered.normal.textColor = Color.black;
				blackLabelCentered.alignment = TextAnchor.UpperCenter;
			}
			return blackLabelCentered;
		}
	}

	private static GUIStyle ingameText = null;

	public static GUIStyle IngameText {
		get {
			if (ingameText == null) {
				// No text colour is set, so the skin label's colour remains. Word wrap with
				// 12-pixel padding on every side keeps wrapped text inset within its rect.
				ingameText = new GUIStyle("Label");
				ingameText.font = GetFontComic();
				ingameText.fontSize = 20;
				ingameText.padding = new RectOffset(12, 12, 12, 12);
				ingameText.wordWrap = true;
			}
			return ingameText;
		}
	}

	private static GUIStyle ingameTextMiddleCenter = null;

	public static GUIStyle IngameTextMiddleCenter {
		get {
			if (ingameTextMiddleCenter == null) {
				// Reading IngameText here builds that style first if needed, and the copy then
				// inherits its font, size, padding and word wrap.
				ingameTextMiddleCenter = new GUIStyle(IngameText);
				ingameTextMiddleCenter.alignment = TextAnchor.MiddleCenter;
			}
			return ingameTextMiddleCenter;
		}
	}

	private static GUIStyle ingameTextCenter = null;
	
	public static GUIStyle IngameTextCenter {
		get {
			if (ingameTextCenter == null) {
				ingameTextCenter = new GUIStyle(IngameText);
				ingameTextCenter.alignment = TextAnchor.UpperCenter;
			}
			return ingameTextCenter;
		}
	}

	private static GUIStyle questText = null;
	
	public static GUIStyle QuestText {
		get {
			if (questText == null) {
				// Starts from IngameText but sets margin and padding to zero, so quest text
				// reaches the rect edges while keeping word wrap and the comic font, with an
				// opaque brownish colour.
				questText = new GUIStyle(IngameText);
				questText.normal.textColor = new Color32(70, 40, 40, 255);
				questText.margin = new RectOffset(0, 0, 0, 0);
				questText.padding = new RectOffset(0, 0, 0, 0);
			}
			return questText;
		}
	}

	private static GUIStyle headline = null;

	public static GUIStyle Headline {
		get {
			if (headline == null) {
				headline = new GUIStyle("label");
				headline.font = GetFontConsola();
				headline.fontStyle = FontStyle.Bold;
				headline.fontSize = 20;
				headline.normal.textColor = Color.black;
			}
			return headline;
		}
	}

	private static GUIStyle headlineCentered = null;

	public static GUIStyle HeadlineCentered {
		get {
			if (headlineCentered == null) {
				headlineCentered = new GUIStyle("Label");
				// No text colour is set, so unlike the black Headline this one keeps the skin
				// label's colour, and it is centred both ways at size 48.
				headlineCentered.alignment = TextAnchor.MiddleCenter;
				headlineCentered.fontSize = 48;
				headlineCentered.font = GetFontConsola();
				headlineCentered.fontStyle = FontStyle.Bold;
			}
			return headlineCentered;
		}
	}

	private static GUIStyle textFieldStyle = null;

	public static GUIStyle TextFieldStyle {
		get {
			if (textFieldStyle == null) {
				textFieldStyle = new GUIStyle("TextField");
				// Padding of 8 pixels on the left, right and top, with none at the bottom, around
				// the 30-point comic font.
				textFieldStyle.padding = new RectOffset(8, 8, 8, 0);
				textFieldStyle.font = GetFontComic();
				textFieldStyle.fontSize = 30;
			}
			return textFieldStyle;
		}
	}
}
