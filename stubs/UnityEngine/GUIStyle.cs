// Stand-in for the Unity engine (not Unity's code): GUIStyle, GUIStyleState, RectOffset, GUISkin and the GUI enums, with a simple text metric.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft, UpperCenter, UpperRight,
		MiddleLeft, MiddleCenter, MiddleRight,
		LowerLeft, LowerCenter, LowerRight
	}

	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public enum ImagePosition { ImageLeft, ImageAbove, ImageOnly, TextOnly }

	public enum TextClipping { Overflow, Clip }

	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	[Serializable]
	public class RectOffset
	{
		public int left;
		public int right;
		public int top;
		public int bottom;

		public RectOffset()
		{
		}

		public RectOffset(int left, int right, int top, int bottom)
		{
			this.left = left;
			this.right = right;
			this.top = top;
			this.bottom = bottom;
		}

		public int horizontal
		{
			get { return left + right; }
		}

		public int vertical
		{
			get { return top + bottom; }
		}

		internal RectOffset Copy()
		{
			return new RectOffset(left, right, top, bottom);
		}

		public override string ToString()
		{
			return "RectOffset (l:" + left + " r:" + right + " t:" + top + " b:" + bottom + ")";
		}
	}

	[Serializable]
	public class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.black;

		internal GUIStyleState Copy()
		{
			return new GUIStyleState { background = background, textColor = textColor };
		}
	}

	[Serializable]
	public class GUIStyle
	{
		GUIStyleState normalState = new GUIStyleState();
		GUIStyleState hoverState = new GUIStyleState();
		GUIStyleState activeState = new GUIStyleState();
		GUIStyleState focusedState = new GUIStyleState();
		/// <summary>
		/// The focused state and the four "on" states are copied, but they have no public
		/// properties here, unlike Unity's GUIStyle.
		/// </summary>
		GUIStyleState onNormalState = new GUIStyleState();
		GUIStyleState onHoverState = new GUIStyleState();
		GUIStyleState onActiveState = new GUIStyleState();
		GUIStyleState onFocusedState = new GUIStyleState();
		RectOffset borderOffset = new RectOffset();
		RectOffset marginOffset = new RectOffset();
		RectOffset paddingOffset = new RectOffset();
		RectOffset overflowOffset = new RectOffset();

		public string name = "";
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool wordWrap;
		public bool richText = true;
		public TextClipping clipping;
		public ImagePosition imagePosition;
		public Vector2 contentOffset;
		public float fixedWidth;
		public float fixedHeight;
		public bool stretchWidth = true;
		public bool stretchHeight;

		static GUIStyle noneStyle;

		public GUIStyle()
		{
		}

		public GUIStyle(GUIStyle other)
		{
			if (other == null)
				other = none;
			normalState = other.normalState.Copy();
			hoverState = other.hoverState.Copy();
			activeState = other.activeState.Copy();
			focusedState = other.focusedState.Copy();
			onNormalState = other.onNormalState.Copy();
			onHoverState = other.onHoverState.Copy();
			onActiveState = other.onActiveState.Copy();
			onFocusedState = other.onFocusedState.Copy();
			borderOffset = other.borderOffset.Copy();
			marginOffset = other.marginOffset.Copy();
			paddingOffset = other.paddingOffset.Copy();
			overflowOffset = other.overflowOffset.Copy();
			name = other.name;
			font = other.font;
			fontSize = other.fontSize;
			fontStyle = other.fontStyle;
			alignment = other.alignment;
			wordWrap = other.wordWrap;
			richText = other.richText;
			clipping = other.clipping;
			imagePosition = other.imagePosition;
			contentOffset = other.contentOffset;
			fixedWidth = other.fixedWidth;
			fixedHeight = other.fixedHeight;
			stretchWidth = other.stretchWidth;
			stretchHeight = other.stretchHeight;
		}

		// A copy of the current skin's style of that name ("label", "button", "TextField"...).
		public GUIStyle(string styleName)
			: this(GUI.skin.GetStyle(styleName))
		{
		}

		public static GUIStyle none
		{
			get
			{
				if (noneStyle == null)
					noneStyle = new GUIStyle { name = "none" };
				return noneStyle;
			}
		}

		public GUIStyleState normal { get { return normalState; } set { normalState = value ?? new GUIStyleState(); } }
		public GUIStyleState hover { get { return hoverState; } set { hoverState = value ?? new GUIStyleState(); } }
		public GUIStyleState active { get { return activeState; } set { activeState = value ?? new GUIStyleState(); } }
		public RectOffset border { get { return borderOffset; } set { borderOffset = value ?? new RectOffset(); } }
		public RectOffset margin { get { return marginOffset; } set { marginOffset = value ?? new RectOffset(); } }
		public RectOffset padding { get { return paddingOffset; } set { paddingOffset = value ?? new RectOffset(); } }

		// --- the text metric: a character is fontSize * 0.6 wide, a line fontSize * 1.2 high (fontSize 0 = 12) ---

		float EffectiveFontSize
		{
			get { return fontSize > 0 ? fontSize : 12f; }
		}

		float CharWidth
		{
			get
			{
				float w = EffectiveFontSize * 0.6f;
				if (fontStyle == FontStyle.Bold || fontStyle == FontStyle.BoldAndItalic)
					w *= 1.1f;
				return w;
			}
		}

		public float lineHeight
		{
			get { return EffectiveFontSize * 1.2f; }
		}

		/// <summary>
		/// Width depends only on character count, size and bold. Font, italic and rich-text tags
		/// are ignored, whereas Unity measures text with the font's glyphs.
		/// </summary>
		internal float TextWidth(string text)
		{
			return (text == null ? 0 : text.Length) * CharWidth;
		}

		static string[] SplitLines(string text)
		{
			return (text ?? "").Replace("\r\n", "\n").Split('\n');
		}

		// The lines the text takes in a content area of the given width.
		internal List<string> WrapLines(string text, float width)
		{
			List<string> lines = new List<string>();
			foreach (string paragraph in SplitLines(text))
			{
				if (!wordWrap || width <= 0f || TextWidth(paragraph) <= width)
				{
					lines.Add(paragraph);
					continue;
				}
				string current = "";
				foreach (string word in paragraph.Split(' '))
				{
					string candidate = current.Length == 0 ? word : current + " " + word;
					if (current.Length > 0 && TextWidth(candidate) > width)
					{
						lines.Add(current);
						current = word;
					}
					else
					{
						current = candidate;
					}
				}
				lines.Add(current);
			}
			return lines;
		}

		static string ContentText(GUIContent content)
		{
			return content == null || content.text == null ? "" : content.text;
		}

		Vector2 ImageSize(GUIContent content)
		{
			if (content == null || content.image == null || imagePosition == ImagePosition.TextOnly)
				return Vector2.zero;
			return new Vector2(content.image.width, content.image.height);
		}

		public Vector2 CalcSize(GUIContent content)
		{
			string text = imagePosition == ImagePosition.ImageOnly ? "" : ContentText(content);
			float textW = 0f;
			string[] lines = SplitLines(text);
			foreach (string line in lines)
				textW = Mathf.Max(textW, TextWidth(line));
			float textH = text.Length == 0 ? 0f : lines.Length * lineHeight;
			Vector2 image = ImageSize(content);
			float w, h;
			if (imagePosition == ImagePosition.ImageAbove)
			{
				w = Mathf.Max(textW, image.x);
				h = textH + image.y;
			}
			else
			{
				w = textW + image.x;
				h = Mathf.Max(textH, image.y);
			}
			if (h == 0f)
				h = lineHeight;
			w += padding.horizontal;
			h += padding.vertical;
			if (fixedWidth > 0f)
				w = fixedWidth;
			if (fixedHeight > 0f)
				h = fixedHeight;
			return new Vector2(w, h);
		}

		public float CalcHeight(GUIContent content, float width)
		{
			if (fixedHeight > 0f)
				return fixedHeight;
			string text = imagePosition == ImagePosition.ImageOnly ? "" : ContentText(content);
			Vector2 image = ImageSize(content);
			float textArea = width - padding.horizontal - (imagePosition == ImagePosition.ImageLeft ? image.x : 0f);
			float textH = text.Length == 0 ? 0f : WrapLines(text, textArea).Count * lineHeight;
			float h = imagePosition == ImagePosition.ImageAbove ? textH + image.y : Mathf.Max(textH, image.y);
			if (h == 0f)
				h = lineHeight;
			return h + padding.vertical;
		}

		public void CalcMinMaxWidth(GUIContent content, out float minWidth, out float maxWidth)
		{
			maxWidth = CalcSize(content).x;
			if (fixedWidth > 0f || !wordWrap)
			{
				minWidth = maxWidth;
				return;
			}
			float longestWord = 0f;
			foreach (string line in SplitLines(ContentText(content)))
				foreach (string word in line.Split(' '))
					longestWord = Mathf.Max(longestWord, TextWidth(word));
			minWidth = longestWord + ImageSize(content).x + padding.horizontal;
		}

		public override string ToString()
		{
			return "GUIStyle '" + name + "'";
		}
	}

	// The set of styles GUI controls draw with when no style is passed.
	public class GUISkin : ScriptableObject
	{
		public GUIStyle box = Make("box", TextAnchor.UpperCenter, true, new RectOffset(4, 4, 4, 4));
		public GUIStyle label = Make("label", TextAnchor.UpperLeft, true, new RectOffset(2, 2, 1, 2));
		public GUIStyle textField = Make("textfield", TextAnchor.UpperLeft, false, new RectOffset(3, 3, 3, 3));
		public GUIStyle textArea = Make("textarea", TextAnchor.UpperLeft, true, new RectOffset(3, 3, 3, 3));
		public GUIStyle button = Make("button", TextAnchor.MiddleCenter, false, new RectOffset(6, 6, 3, 3));
		public GUIStyle toggle = Make("toggle", TextAnchor.UpperLeft, false, new RectOffset(15, 0, 3, 0));
		public GUIStyle window = Make("window", TextAnchor.UpperCenter, true, new RectOffset(8, 8, 18, 8));
		public GUIStyle horizontalSlider = Make("horizontalslider", TextAnchor.UpperLeft, false, new RectOffset(-1, -1, 0, 0));
		public GUIStyle horizontalSliderThumb = Make("horizontalsliderthumb", TextAnchor.UpperLeft, false, new RectOffset(7, 7, 0, 0));
		public GUIStyle verticalSlider = Make("verticalslider", TextAnchor.UpperLeft, false, new RectOffset(0, 0, -1, -1));
		public GUIStyle verticalSliderThumb = Make("verticalsliderthumb", TextAnchor.UpperLeft, false, new RectOffset(0, 0, 7, 7));
		public GUIStyle horizontalScrollbar = Make("horizontalscrollbar", TextAnchor.UpperLeft, false, new RectOffset(0, 0, 0, 0));
		public GUIStyle horizontalScrollbarThumb = Make("horizontalscrollbarthumb", TextAnchor.UpperLeft, false, new RectOffset(6, 6, 0, 0));
		public GUIStyle verticalScrollbar = Make("verticalscrollbar", TextAnchor.UpperLeft, false, new RectOffset(0, 0, 0, 0));
		public GUIStyle verticalScrollbarThumb = Make("verticalscrollbarthumb", TextAnchor.UpperLeft, false, new RectOffset(0, 0, 6, 6));
		public GUIStyle scrollView = Make("scrollview", TextAnchor.UpperLeft, false, new RectOffset(0, 0, 0, 0));
		public GUIStyle[] customStyles = new GUIStyle[0];

		public GUISkin()
		{
			foreach (GUIStyle s in new[] { box, label, textField, textArea, button, toggle, window })
				s.normal.textColor = new Color(0.9f, 0.9f, 0.9f, 1f);
			button.border = new RectOffset(6, 6, 4, 4);
			box.border = new RectOffset(6, 6, 6, 6);
			window.border = new RectOffset(8, 8, 18, 8);
			textField.clipping = TextClipping.Clip;
			textArea.clipping = TextClipping.Clip;
			button.clipping = TextClipping.Clip;
			horizontalSlider.fixedHeight = 12f;
			horizontalSliderThumb.fixedWidth = 10f;
			horizontalSliderThumb.fixedHeight = 12f;
			verticalSlider.fixedWidth = 12f;
			verticalSliderThumb.fixedWidth = 12f;
			verticalSliderThumb.fixedHeight = 10f;
			horizontalScrollbar.fixedHeight = 15f;
			horizontalScrollbarThumb.fixedHeight = 13f;
			verticalScrollbar.fixedWidth = 15f;
			verticalScrollbarThumb.fixedWidth = 13f;
			foreach (GUIStyle s in new[] { box, label, textField, textArea, button, toggle })
				s.margin = new RectOffset(4, 4, 4, 4);
		}

		static GUIStyle Make(string name, TextAnchor alignment, bool wordWrap, RectOffset padding)
		{
			return new GUIStyle { name = name, alignment = alignment, wordWrap = wordWrap, padding = padding };
		}

		IEnumerable<GUIStyle> AllStyles()
		{
			yield return box;
			yield return label;
			yield return textField;
			yield return textArea;
			yield return button;
			yield return toggle;
			yield return window;
			yield return horizontalSlider;
			yield return horizontalSliderThumb;
			yield return verticalSlider;
			yield return verticalSliderThumb;
			yield return horizontalScrollbar;
			yield return horizontalScrollbarThumb;
			yield return verticalScrollbar;
			yield return verticalScrollbarThumb;
			yield return scrollView;
			if (customStyles != null)
				foreach (GUIStyle s in customStyles)
					if (s != null)
						yield return s;
		}

		// Style names are matched without regard to case, as Unity does ("Label" and "label").
		public GUIStyle FindStyle(string styleName)
		{
			if (styleName == null)
				return null;
			foreach (GUIStyle s in AllStyles())
				if (string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase))
					return s;
			return null;
		}

		public GUIStyle GetStyle(string styleName)
		{
			GUIStyle s = FindStyle(styleName);
			if (s != null)
				return s;
			Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "'");
			return GUIStyle.none;
		}
	}
}
