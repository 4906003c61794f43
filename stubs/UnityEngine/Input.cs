// Stand-in for the Unity engine (not Unity's code): Input (mouse, keys, axes set by the host) and KeyCode.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Input reads no device: its state changes only in HostBeginFrame, which drains the events
	/// queued by the Host methods. A key sent through HostKey is held for one frame and released at
	/// the start of the next, so GetKey is true for a single frame per press. In Unity a key stays
	/// held while it is physically down.
	/// </summary>
	public enum KeyCode
	{
		None = 0,
		Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39,
		LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
		LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		Delete = 127,
		Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263, Keypad8 = 264, Keypad9 = 265,
		KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
		F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293, F13 = 294, F14 = 295, F15 = 296,
		Numlock = 300, CapsLock = 301, ScrollLock = 302,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
		RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightWindows = 312, AltGr = 313,
		Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329,
		JoystickButton0 = 330, JoystickButton1 = 331, JoystickButton2 = 332, JoystickButton3 = 333, JoystickButton4 = 334,
		JoystickButton5 = 335, JoystickButton6 = 336, JoystickButton7 = 337, JoystickButton8 = 338, JoystickButton9 = 339
	}

	// The device is the host: it queues moves, button and key transitions and typed text; each frame
	// (HostBeginFrame) takes queued events in order, at most one button/key/text transition per frame, so a
	// "down then up" queued at once becomes a down frame and an up frame, as a real click would.
	public static class Input
	{
		enum QueuedKind { Move, Button, Key, Text }

		struct Queued
		{
			public QueuedKind Kind;
			public float X, Y;
			public int Button;
			public bool Down;
			public KeyCode Key;
			public string Text;
		}

		static readonly Queue<Queued> queue = new Queue<Queued>();
		static readonly bool[] buttonHeld = new bool[7];
		static readonly bool[] buttonDown = new bool[7];
		static readonly bool[] buttonUp = new bool[7];
		static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
		static readonly List<KeyCode> releaseNextFrame = new List<KeyCode>();
		static float guiX, guiY;
		static Vector2 lastFrameMouse;
		static Vector2 mouseDelta;
		static string typed = "";

		// --- game side ---

		public static Vector3 mousePosition
		{
			get { return new Vector3(guiX, Screen.height - guiY, 0f); }
		}

		public static bool anyKeyDown
		{
			get
			{
				if (keysDown.Count > 0)
					return true;
				for (int i = 0; i < buttonDown.Length; i++)
					if (buttonDown[i])
						return true;
				return false;
			}
		}

		public static string inputString
		{
			get { return typed; }
		}

		public static bool GetKey(KeyCode key)
		{
			int b = MouseIndex(key);
			return b >= 0 ? buttonHeld[b] : keysHeld.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			int b = MouseIndex(key);
			return b >= 0 ? buttonDown[b] : keysDown.Contains(key);
		}

		public static bool GetMouseButton(int button)
		{
			return button >= 0 && button < buttonHeld.Length && buttonHeld[button];
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button >= 0 && button < buttonDown.Length && buttonDown[button];
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button >= 0 && button < buttonUp.Length && buttonUp[button];
		}

		// Unity's default input axes: keys give -1/0/1, the mouse gives its movement this frame (0.1 per pixel).
		public static float GetAxisRaw(string axisName)
		{
			switch (axisName)
			{
				case "Horizontal":
					return KeyAxis(KeyCode.LeftArrow, KeyCode.A, KeyCode.RightArrow, KeyCode.D);
				case "Vertical":
					return KeyAxis(KeyCode.DownArrow, KeyCode.S, KeyCode.UpArrow, KeyCode.W);
				case "Mouse X":
					return mouseDelta.x * 0.1f;
				case "Mouse Y":
					return -mouseDelta.y * 0.1f;
				// This is always 0 here, while Unity reports the wheel's movement this frame.
				case "Mouse ScrollWheel":
					return 0f;
				case "Fire1":
					return (GetKey(KeyCode.LeftControl) || buttonHeld[0]) ? 1f : 0f;
				case "Fire2":
					return (GetKey(KeyCode.LeftAlt) || buttonHeld[1]) ? 1f : 0f;
				case "Fire3":
					return (GetKey(KeyCode.LeftShift) || buttonHeld[2]) ? 1f : 0f;
				case "Jump":
					return GetKey(KeyCode.Space) ? 1f : 0f;
			}
			throw new System.ArgumentException("Input Axis " + axisName + " is not setup.");
		}

		/// <summary>
		/// This returns the raw value unchanged. Unity's GetAxis smooths keyboard axes over several
		/// frames through their sensitivity and gravity, but here keys jump straight between -1, 0
		/// and 1.
		/// </summary>
		public static float GetAxis(string axisName)
		{
			return GetAxisRaw(axisName);
		}

		static float KeyAxis(KeyCode neg1, KeyCode neg2, KeyCode pos1, KeyCode pos2)
		{
			float v = 0f;
			if (GetKey(neg1) || GetKey(neg2))
				v -= 1f;
			if (GetKey(pos1) || GetKey(pos2))
				v += 1f;
			return v;
		}

		static int MouseIndex(KeyCode key)
		{
			if (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6)
				return key - KeyCode.Mouse0;
			return -1;
		}

		// --- what GUI reads for this frame's Event ---

		internal static int FrameButtonDown()
		{
			for (int i = 0; i < buttonDown.Length; i++)
				if (buttonDown[i])
					return i;
			return -1;
		}

		internal static int FrameButtonUp()
		{
			for (int i = 0; i < buttonUp.Length; i++)
				if (buttonUp[i])
					return i;
			return -1;
		}

		internal static KeyCode FrameKeyDown()
		{
			foreach (KeyCode k in keysDown)
				return k;
			return KeyCode.None;
		}

		internal static KeyCode FrameKeyUp()
		{
			foreach (KeyCode k in keysUp)
				return k;
			return KeyCode.None;
		}

		internal static Vector2 FrameMouseDelta
		{
			get { return mouseDelta; }
		}

		internal static Vector2 GuiMousePosition
		{
			get { return new Vector2(guiX, guiY); }
		}

		// --- host side ---

		// GUI pixels, top-left origin.
		public static void HostMove(float guiX, float guiY)
		{
			queue.Enqueue(new Queued { Kind = QueuedKind.Move, X = guiX, Y = guiY });
		}

		public static void HostButton(int button, bool down)
		{
			if (button < 0 || button >= buttonHeld.Length)
				throw new System.ArgumentOutOfRangeException("button");
			queue.Enqueue(new Queued { Kind = QueuedKind.Button, Button = button, Down = down });
		}

		// withNext: the key goes down in the same frame as the next one (a chord such as LeftShift+F5)
		public static void HostKey(KeyCode key, bool withNext = false)
		{
			int b = MouseIndex(key);
			if (b >= 0)
			{
				HostButton(b, true);
				HostButton(b, false);
				return;
			}
			queue.Enqueue(new Queued { Kind = QueuedKind.Key, Key = key, Down = withNext });
		}

		public static void HostType(string text)
		{
			if (!string.IsNullOrEmpty(text))
				queue.Enqueue(new Queued { Kind = QueuedKind.Text, Text = text });
		}

		public static void HostBeginFrame()
		{
			for (int i = 0; i < buttonDown.Length; i++)
			{
				buttonDown[i] = false;
				buttonUp[i] = false;
			}
			keysDown.Clear();
			keysUp.Clear();
			typed = "";
			foreach (KeyCode k in releaseNextFrame)
			{
				keysHeld.Remove(k);
				keysUp.Add(k);
			}
			releaseNextFrame.Clear();

			// A key released now may not go down again in the same frame; other keys may.
			bool transitioned = false;
			while (queue.Count > 0)
			{
				Queued q = queue.Peek();
				if (q.Kind == QueuedKind.Move)
				{
					guiX = q.X;
					guiY = q.Y;
					queue.Dequeue();
					continue;
				}
				if (transitioned || (q.Kind == QueuedKind.Key && keysUp.Contains(q.Key)))
					break;
				queue.Dequeue();
				transitioned = true;
				switch (q.Kind)
				{
					case QueuedKind.Button:
						if (q.Down && !buttonHeld[q.Button])
						{
							buttonHeld[q.Button] = true;
							buttonDown[q.Button] = true;
						}
						else if (!q.Down && buttonHeld[q.Button])
						{
							buttonHeld[q.Button] = false;
							buttonUp[q.Button] = true;
						}
						else
						{
							transitioned = false;
						}
						break;
					case QueuedKind.Key:
						keysHeld.Add(q.Key);
						keysDown.Add(q.Key);
						releaseNextFrame.Add(q.Key);
						transitioned = !q.Down;
						break;
					case QueuedKind.Text:
						typed = q.Text;
						break;
				}
			}
			mouseDelta = new Vector2(guiX - lastFrameMouse.x, guiY - lastFrameMouse.y);
		}

		public static void HostEndFrame()
		{
			lastFrameMouse = new Vector2(guiX, guiY);
		}

		// True while events are waiting for later frames.
		public static bool HostPending
		{
			get { return queue.Count > 0 || releaseNextFrame.Count > 0; }
		}

		public static void HostReset()
		{
			queue.Clear();
			for (int i = 0; i < buttonHeld.Length; i++)
			{
				buttonHeld[i] = false;
				buttonDown[i] = false;
				buttonUp[i] = false;
			}
			keysHeld.Clear();
			keysDown.Clear();
			keysUp.Clear();
			releaseNextFrame.Clear();
			guiX = 0f;
			guiY = 0f;
			lastFrameMouse = Vector2.zero;
			mouseDelta = Vector2.zero;
			typed = "";
		}
	}
}
