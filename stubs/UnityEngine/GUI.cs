// Stand-in for the Unity engine (not Unity's code): GUI (immediate-mode controls that answer this frame's input and record what they draw) and GUIUtility.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public static class GUI
	{
		// One group / scroll view level: where its (0,0) is and what it clips, both in absolute GUI space (before GUI.matrix).
		struct Clip
		{
			public Vector2 Origin;
			public Rect Area;
		}

		static GUISkin defaultSkin;
		static GUISkin currentSkin;
		static Color guiColor = Color.white;
		static Color guiBackgroundColor = Color.white;
		static Color guiContentColor = Color.white;
		static Matrix4x4 guiMatrix = Matrix4x4.identity;
		static readonly List<Clip> clips = new List<Clip>();
		static List<string> drawing = new List<string>();
		static List<string> lastDrawn = new List<string>();
		static int nextControlId;
		static EventType frameEventType = EventType.Repaint;
		static bool typedTextTaken;
		static bool focusedFieldDrawn;
		static Rect hotRect;

		public static bool enabled = true;
		public static bool changed;
		/// <summary>
		/// Here depth is only stored and reset, and it never decides which behaviour's OnGUI draws
		/// on top; in Unity it does.
		/// </summary>
		public static int depth;
		/// <summary>
		/// No control in this stub writes tooltip, while Unity sets it from the GUIContent tooltip
		/// of the control under the mouse.
		/// </summary>
		public static string tooltip = "";

		public static GUISkin skin
		{
			get
			{
				if (currentSkin == null)
					currentSkin = DefaultSkin;
				return currentSkin;
			}
			set { currentSkin = value ?? DefaultSkin; }
		}

		static GUISkin DefaultSkin
		{
			get
			{
				if (defaultSkin == null)
				{
					defaultSkin = new GUISkin();
					defaultSkin.name = "GameSkin";
				}
				return defaultSkin;
			}
		}

		public static Color color
		{
			get { return guiColor; }
			set { guiColor = value; }
		}

		public static Matrix4x4 matrix
		{
			get { return guiMatrix; }
			set { guiMatrix = value; }
		}

		// ---------------- coordinates ----------------

		static Clip Top
		{
			get
			{
				if (clips.Count > 0)
					return clips[clips.Count - 1];
				return new Clip { Origin = Vector2.zero, Area = new Rect(0, 0, Screen.width, Screen.height) };
			}
		}

		// The point in absolute GUI space (groups applied, matrix not), as GUIUtility.RotateAroundPivot needs.
		internal static Vector2 Unclip(Vector2 local)
		{
			return local + Top.Origin;
		}

		static Rect ToAbsolute(Rect local)
		{
			Vector2 o = Top.Origin;
			return new Rect(local.x + o.x, local.y + o.y, local.width, local.height);
		}

		static Rect Intersect(Rect a, Rect b)
		{
			float xMin = Mathf.Max(a.xMin, b.xMin);
			float yMin = Mathf.Max(a.yMin, b.yMin);
			float xMax = Mathf.Min(a.xMax, b.xMax);
			float yMax = Mathf.Min(a.yMax, b.yMax);
			return new Rect(xMin, yMin, Mathf.Max(0f, xMax - xMin), Mathf.Max(0f, yMax - yMin));
		}

		static Vector2 MouseAbsolute()
		{
			Vector2 screen = Event.current.ScreenMousePosition;
			return guiMatrix.inverse.MultiplyPoint3x4(new Vector3(screen.x, screen.y, 0f));
		}

		// Is the mouse over this rect of the current group, and not clipped away?
		static bool MouseIn(Rect local)
		{
			Vector2 p = MouseAbsolute();
			Rect abs = ToAbsolute(local);
			return abs.Contains(p) && Top.Area.Contains(p);
		}

		static Vector2 MouseLocal()
		{
			return MouseAbsolute() - Top.Origin;
		}

		// ---------------- recording ----------------

		static void Record(string kind, Rect local, string text)
		{
			if (guiColor.a <= 0.001f)
				return;
			Rect abs = ToAbsolute(local);
			Rect visible = Intersect(abs, Top.Area);
			if ((visible.width <= 0f || visible.height <= 0f) && (abs.width > 0f || abs.height > 0f))
				return;
			Vector3 a = guiMatrix.MultiplyPoint3x4(new Vector3(abs.xMin, abs.yMin, 0f));
			Vector3 b = guiMatrix.MultiplyPoint3x4(new Vector3(abs.xMax, abs.yMin, 0f));
			Vector3 c = guiMatrix.MultiplyPoint3x4(new Vector3(abs.xMin, abs.yMax, 0f));
			Vector3 d = guiMatrix.MultiplyPoint3x4(new Vector3(abs.xMax, abs.yMax, 0f));
			float xMin = Mathf.Min(Mathf.Min(a.x, b.x), Mathf.Min(c.x, d.x));
			float xMax = Mathf.Max(Mathf.Max(a.x, b.x), Mathf.Max(c.x, d.x));
			float yMin = Mathf.Min(Mathf.Min(a.y, b.y), Mathf.Min(c.y, d.y));
			float yMax = Mathf.Max(Mathf.Max(a.y, b.y), Mathf.Max(c.y, d.y));
			string oneLine = (text ?? "").Replace("\r", "").Replace("\n", "\\n");
			drawing.Add(kind + " " + Mathf.RoundToInt(xMin) + "," + Mathf.RoundToInt(yMin) + "," + Mathf.RoundToInt(xMax - xMin) + "," + Mathf.RoundToInt(yMax - yMin) + " " + oneLine);
		}

		static string Describe(GUIContent content, GUIStyle style)
		{
			string text = content == null ? "" : content.Describe();
			if (text.Length == 0 && style != null && style.normal.background != null)
				text = style.normal.background.name;
			return text;
		}

		static string FormatValue(float v)
		{
			return v.ToString("0.##", CultureInfo.InvariantCulture);
		}

		static int NextControlId()
		{
			return ++nextControlId;
		}

		// ---------------- button logic ----------------

		// A press inside makes the control hot and takes the event; the release inside the control that was
		// pressed clicks it (found by its id, or by its place when the controls drawn before it changed).
		static bool ClickLogic(int id, Rect position)
		{
			Event e = Event.current;
			if (!enabled)
				return false;
			if (e.type == EventType.MouseDown && MouseIn(position))
			{
				GUIUtility.hotControl = id;
				hotRect = ToAbsolute(position);
				e.Use();
				return false;
			}
			// A release also clicks a control whose id differs from hotControl if its absolute
			// rect matches the pressed one within half a pixel; Unity matches on the control id
			// alone.
			if (e.type == EventType.MouseUp && MouseIn(position) && GUIUtility.hotControl != 0
				&& (GUIUtility.hotControl == id || SameRect(hotRect, ToAbsolute(position))))
			{
				GUIUtility.hotControl = 0;
				e.Use();
				changed = true;
				return true;
			}
			return false;
		}

		static bool SameRect(Rect a, Rect b)
		{
			return Mathf.Abs(a.x - b.x) < 0.5f && Mathf.Abs(a.y - b.y) < 0.5f && Mathf.Abs(a.width - b.width) < 0.5f && Mathf.Abs(a.height - b.height) < 0.5f;
		}

		// ---------------- controls ----------------

		public static void Label(Rect position, string text)
		{
			Label(position, new GUIContent(text), skin.label);
		}

		public static void Label(Rect position, Texture image)
		{
			Label(position, new GUIContent(image), skin.label);
		}

		public static void Label(Rect position, GUIContent content)
		{
			Label(position, content, skin.label);
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
			Label(position, new GUIContent(text), style);
		}

		public static void Label(Rect position, Texture image, GUIStyle style)
		{
			Label(position, new GUIContent(image), style);
		}

		public static void Label(Rect position, GUIContent content, GUIStyle style)
		{
			string text = Describe(content, style);
			if (text.Length > 0)
				Record("label", position, text);
		}

		public static bool Button(Rect position, string text)
		{
			return Button(position, new GUIContent(text), skin.button);
		}

		public static bool Button(Rect position, Texture image)
		{
			return Button(position, new GUIContent(image), skin.button);
		}

		public static bool Button(Rect position, GUIContent content)
		{
			return Button(position, content, skin.button);
		}

		public static bool Button(Rect position, string text, GUIStyle style)
		{
			return Button(position, new GUIContent(text), style);
		}

		public static bool Button(Rect position, Texture image, GUIStyle style)
		{
			return Button(position, new GUIContent(image), style);
		}

		public static bool Button(Rect position, GUIContent content, GUIStyle style)
		{
			int id = NextControlId();
			Record("button", position, Describe(content, style));
			return ClickLogic(id, position);
		}

		public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style)
		{
			int id = NextControlId();
			bool result = ClickLogic(id, position) ? !value : value;
			Record("toggle", position, (result ? "[x] " : "[ ] ") + Describe(content, style));
			return result;
		}

		public static string TextField(Rect position, string text)
		{
			return DoTextField(position, text, -1, skin.textField, false);
		}

		public static string TextField(Rect position, string text, int maxLength)
		{
			return DoTextField(position, text, maxLength, skin.textField, false);
		}

		public static string TextField(Rect position, string text, GUIStyle style)
		{
			return DoTextField(position, text, -1, style, false);
		}

		public static string TextField(Rect position, string text, int maxLength, GUIStyle style)
		{
			return DoTextField(position, text, maxLength, style, false);
		}

		// Focus: the field last clicked (GUIUtility.keyboardControl); typed text with no field focused goes to the first one drawn.
		static string DoTextField(Rect position, string text, int maxLength, GUIStyle style, bool multiline)
		{
			int id = NextControlId();
			string result = text ?? "";
			Event e = Event.current;
			if (enabled)
			{
				if (e.type == EventType.MouseDown && MouseIn(position))
				{
					GUIUtility.keyboardControl = id;
					e.Use();
				}
				string typed = Input.inputString;
				// If text is typed while no field has focus, the first field drawn this frame
				// takes the focus; in Unity, typed text only reaches the field that already has
				// keyboard focus.
				if (typed.Length > 0 && !typedTextTaken && GUIUtility.keyboardControl == 0)
					GUIUtility.keyboardControl = id;
				if (GUIUtility.keyboardControl == id)
				{
					focusedFieldDrawn = true;
					if (typed.Length > 0 && !typedTextTaken)
					{
						typedTextTaken = true;
						if (!multiline)
							typed = typed.Replace("\r", "").Replace("\n", "");
						// Typed text is always appended at the end, and Backspace drops the last
						// character, with no cursor, selection or other editing keys, unlike
						// Unity's text field.
						result += typed;
						if (e.type == EventType.KeyDown)
							e.Use();
						changed = true;
					}
					else if (e.type == EventType.KeyDown && e.keyCode == KeyCode.Backspace)
					{
						if (result.Length > 0)
							result = result.Substring(0, result.Length - 1);
						e.Use();
						changed = true;
					}
					else if (multiline && e.type == EventType.KeyDown && (e.keyCode == KeyCode.Return || e.keyCode == KeyCode.KeypadEnter))
					{
						result += "\n";
						e.Use();
						changed = true;
					}
				}
			}
			if (maxLength >= 0 && result.Length > maxLength)
				result = result.Substring(0, maxLength);
			Record("textfield", position, result);
			return result;
		}

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			return HorizontalSlider(position, value, leftValue, rightValue, skin.horizontalSlider, skin.horizontalSliderThumb);
		}

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb)
		{
			// The slider style argument is ignored here, and only the thumb's fixedWidth affects
			// the value, while Unity also draws the track with that style.
			return DoSlider(position, value, leftValue, rightValue, thumb, true);
		}

		// A press inside (and dragging while held) puts the thumb under the mouse.
		static float DoSlider(Rect position, float value, float start, float end, GUIStyle thumb, bool horizontal)
		{
			int id = NextControlId();
			float result = value;
			if (enabled)
			{
				Event e = Event.current;
				bool set = false;
				if (e.type == EventType.MouseDown && MouseIn(position))
				{
					GUIUtility.hotControl = id;
					e.Use();
					set = true;
				}
				else if (GUIUtility.hotControl == id && Input.GetMouseButton(0))
				{
					set = true;
				}
				else if (e.type == EventType.MouseUp && GUIUtility.hotControl == id)
				{
					GUIUtility.hotControl = 0;
					e.Use();
				}
				if (set)
				{
					result = SliderValue(position, start, end, thumb, horizontal, MouseLocal());
					if (result != value)
						changed = true;
				}
			}
			Record("slider", position, FormatValue(result));
			return result;
		}

		static float SliderValue(Rect position, float start, float end, GUIStyle thumb, bool horizontal, Vector2 mouse)
		{
			float thumbSize = thumb == null ? 0f : (horizontal ? thumb.fixedWidth : thumb.fixedHeight);
			float track = (horizontal ? position.width : position.height) - thumbSize;
			float along = horizontal ? mouse.x - position.x : mouse.y - position.y;
			float t = track > 0f ? Mathf.Clamp01((along - thumbSize * 0.5f) / track) : 0f;
			return start + (end - start) * t;
		}

		public static void DrawTexture(Rect position, Texture image)
		{
			DrawTexture(position, image, ScaleMode.StretchToFill, true, 0f);
		}

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
		{
			DrawTexture(position, image, scaleMode, true, 0f);
		}

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect)
		{
			if (image == null)
			{
				Debug.LogWarning("null texture passed to GUI.DrawTexture");
				return;
			}
			Rect drawn = position;
			if (scaleMode == ScaleMode.ScaleToFit)
			{
				float aspect = imageAspect > 0f ? imageAspect : (image.height > 0 ? (float)image.width / image.height : 1f);
				float rectAspect = position.height > 0f ? position.width / position.height : aspect;
				if (rectAspect > aspect)
				{
					float w = position.height * aspect;
					drawn = new Rect(position.x + (position.width - w) * 0.5f, position.y, w, position.height);
				}
				else if (aspect > 0f)
				{
					float h = position.width / aspect;
					drawn = new Rect(position.x, position.y + (position.height - h) * 0.5f, position.width, h);
				}
			}
			// alphaBlend is ignored here, while Unity uses it to choose whether the texture is
			// blended.
			Record("texture", drawn, image.name);
		}

		// ---------------- groups, scroll views, windows ----------------

		public static void BeginGroup(Rect position)
		{
			PushClip(position, new Vector2(position.x, position.y));
		}

		public static void EndGroup()
		{
			PopClip();
		}

		static void PushClip(Rect localArea, Vector2 localOrigin)
		{
			Clip top = Top;
			clips.Add(new Clip { Origin = top.Origin + localOrigin, Area = Intersect(top.Area, ToAbsolute(localArea)) });
		}

		static void PopClip()
		{
			if (clips.Count == 0)
			{
				Debug.LogError("GUI Error: You are popping more GUIClips than you are pushing. Make sure they are balanced.");
				return;
			}
			clips.RemoveAt(clips.Count - 1);
		}

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
		{
			return BeginScrollView(position, scrollPosition, viewRect, false, false);
		}

		// Scrollbars (the skin's scrollbar widths) appear where the view is larger than the area; a press or drag
		// on a bar moves the view so that the thumb sits under the mouse.
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical)
		{
			// These scroll views move only through their bars and ignore the mouse wheel, while
			// Unity's scroll view also scrolls on wheel events.
			float barW = skin.verticalScrollbar.fixedWidth;
			float barH = skin.horizontalScrollbar.fixedHeight;
			bool needV = alwaysShowVertical || viewRect.height > position.height;
			bool needH = alwaysShowHorizontal || viewRect.width > position.width - (needV ? barW : 0f);
			if (needH && !needV)
				needV = viewRect.height > position.height - barH;
			Rect area = new Rect(position.x, position.y, position.width - (needV ? barW : 0f), position.height - (needH ? barH : 0f));
			float maxX = Mathf.Max(0f, viewRect.width - area.width);
			float maxY = Mathf.Max(0f, viewRect.height - area.height);
			Vector2 scroll = new Vector2(Mathf.Clamp(scrollPosition.x, 0f, maxX), Mathf.Clamp(scrollPosition.y, 0f, maxY));

			if (needV)
			{
				int id = NextControlId();
				Rect bar = new Rect(area.xMax, position.y, barW, area.height);
				float thumb = maxY > 0f ? Mathf.Max(barW, bar.height * area.height / viewRect.height) : bar.height;
				if (ScrollbarDrag(id, bar))
				{
					float t = bar.height - thumb > 0f ? Mathf.Clamp01((MouseLocal().y - bar.y - thumb * 0.5f) / (bar.height - thumb)) : 0f;
					scroll.y = t * maxY;
				}
				Record("slider", bar, FormatValue(maxY > 0f ? scroll.y / maxY : 0f));
			}
			if (needH)
			{
				int id = NextControlId();
				Rect bar = new Rect(position.x, area.yMax, area.width, barH);
				float thumb = maxX > 0f ? Mathf.Max(barH, bar.width * area.width / viewRect.width) : bar.width;
				if (ScrollbarDrag(id, bar))
				{
					float t = bar.width - thumb > 0f ? Mathf.Clamp01((MouseLocal().x - bar.x - thumb * 0.5f) / (bar.width - thumb)) : 0f;
					scroll.x = t * maxX;
				}
				Record("slider", bar, FormatValue(maxX > 0f ? scroll.x / maxX : 0f));
			}
			if (scroll != scrollPosition)
				changed = true;
			PushClip(area, new Vector2(position.x - scroll.x - viewRect.x, position.y - scroll.y - viewRect.y));
			return scroll;
		}

		static bool ScrollbarDrag(int id, Rect bar)
		{
			if (!enabled)
				return false;
			Event e = Event.current;
			if (e.type == EventType.MouseDown && MouseIn(bar))
			{
				GUIUtility.hotControl = id;
				e.Use();
				return true;
			}
			if (GUIUtility.hotControl == id)
			{
				if (e.type == EventType.MouseUp)
				{
					GUIUtility.hotControl = 0;
					e.Use();
					return false;
				}
				return Input.GetMouseButton(0);
			}
			return false;
		}

		public static void EndScrollView()
		{
			PopClip();
		}

		// ---------------- host side ----------------

		// Before the frame's OnGUI pass: this frame's event from the input, a fresh drawing list.
		public static void HostBeginFrame()
		{
			Event.current = Event.FromInput();
			frameEventType = Event.current.type;
			drawing = new List<string>();
			nextControlId = 0;
			typedTextTaken = false;
			focusedFieldDrawn = false;
			HostBeforeOnGUI();
		}

		// Before each behaviour's OnGUI: the per-call GUI state back to its defaults.
		public static void HostBeforeOnGUI()
		{
			guiColor = Color.white;
			guiBackgroundColor = Color.white;
			guiContentColor = Color.white;
			guiMatrix = Matrix4x4.identity;
			enabled = true;
			changed = false;
			depth = 0;
			currentSkin = DefaultSkin;
			clips.Clear();
		}

		public static void HostResetState()
		{
			HostBeforeOnGUI();
		}

		// After the OnGUI pass: what was drawn becomes the last completed frame.
		public static void HostEndFrame()
		{
			lastDrawn = drawing;
			drawing = new List<string>();
			if (frameEventType == EventType.MouseUp)
				GUIUtility.hotControl = 0;
			if (!focusedFieldDrawn)
				GUIUtility.keyboardControl = 0;
			clips.Clear();
		}

		public static List<string> HostDrawnLines()
		{
			return new List<string>(lastDrawn);
		}

		public static void HostReset()
		{
			HostBeforeOnGUI();
			drawing = new List<string>();
			lastDrawn = new List<string>();
			nextControlId = 0;
			typedTextTaken = false;
			focusedFieldDrawn = false;
			frameEventType = EventType.Repaint;
			tooltip = "";
			GUIUtility.hotControl = 0;
			GUIUtility.keyboardControl = 0;
			Event.current = new Event();
		}
	}

	public static class GUIUtility
	{
		public static int hotControl;
		public static int keyboardControl;

		// Rotates what is drawn after this by angle degrees around a point of the current group.
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
		{
			Vector2 p = GUI.Unclip(pivotPoint);
			Vector3 pivot = new Vector3(p.x, p.y, 0f);
			Matrix4x4 around = Matrix4x4.TRS(pivot, Quaternion.Euler(0f, 0f, angle), Vector3.one) * Matrix4x4.TRS(-pivot, Quaternion.identity, Vector3.one);
			GUI.matrix = around * GUI.matrix;
		}
	}
}
