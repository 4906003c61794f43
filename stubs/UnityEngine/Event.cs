// Stand-in for the Unity engine (not Unity's code): Event (this frame's GUI event, built from the host's input) and EventType.
namespace UnityEngine
{
	public enum EventType
	{
		MouseDown = 0,
		MouseUp = 1,
		MouseDrag = 3,
		KeyDown = 4,
		KeyUp = 5,
		Repaint = 7,
		Used = 12
	}

	[System.Flags]
	public enum EventModifiers
	{
		None = 0, Shift = 1, Control = 2, Alt = 4
	}

	public class Event
	{
		static Event currentEvent = new Event();

		// Absolute GUI pixel position (top-left origin); mousePosition gives it in the current group's space.
		Vector2 screenMouse;
		EventType eventType = EventType.Repaint;

		public KeyCode keyCode;
		public char character;
		public int button;
		public int clickCount;
		public Vector2 delta;
		public EventModifiers modifiers;

		public Event()
		{
		}

		public static Event current
		{
			get { return currentEvent; }
			set { currentEvent = value ?? new Event(); }
		}

		public EventType type
		{
			get { return eventType; }
			set { eventType = value; }
		}

		internal Vector2 ScreenMousePosition
		{
			get { return screenMouse; }
		}

		// Marks the event as taken: controls drawn after this see EventType.Used.
		public void Use()
		{
			eventType = EventType.Used;
		}

		// This frame's event from the host's input: one button or key transition at most per frame.
		internal static Event FromInput()
		{
			Event e = new Event();
			e.screenMouse = Input.GuiMousePosition;
			e.delta = Input.FrameMouseDelta;
			if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
				e.modifiers |= EventModifiers.Shift;
			if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
				e.modifiers |= EventModifiers.Control;
			if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
				e.modifiers |= EventModifiers.Alt;

			int down = Input.FrameButtonDown();
			int up = Input.FrameButtonUp();
			KeyCode keyDown = Input.FrameKeyDown();
			if (down >= 0)
			{
				e.eventType = EventType.MouseDown;
				e.button = down;
				e.clickCount = 1;
			}
			else if (up >= 0)
			{
				e.eventType = EventType.MouseUp;
				e.button = up;
				e.clickCount = 1;
			}
			else if (keyDown != KeyCode.None)
			{
				e.eventType = EventType.KeyDown;
				e.keyCode = keyDown;
			}
			else if (Input.inputString.Length > 0)
			{
				e.eventType = EventType.KeyDown;
				e.character = Input.inputString[0];
			}
			else if (Input.GetMouseButton(0) && e.delta != Vector2.zero)
			{
				e.eventType = EventType.MouseDrag;
			}
			else if (Input.FrameKeyUp() != KeyCode.None)
			{
				e.eventType = EventType.KeyUp;
				e.keyCode = Input.FrameKeyUp();
			}
			else
			{
				e.eventType = EventType.Repaint;
			}
			return e;
		}
	}
}
