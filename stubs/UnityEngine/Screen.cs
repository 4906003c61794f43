// Stand-in for the Unity engine (not Unity's code): Screen (a 1920 x 1080 display unless changed) and Resolution.
namespace UnityEngine
{
	public struct Resolution
	{
		public int width;
		public int height;
		public int refreshRate;

		public override string ToString()
		{
			return width + " x " + height + " @ " + refreshRate + "Hz";
		}
	}

	public static class Screen
	{
		const int DesktopWidth = 1920;
		const int DesktopHeight = 1080;

		// Common display modes from 800 x 600 up to the desktop size, ascending like Unity lists them.
		static readonly int[,] Modes = {
			{ 800, 600 }, { 1024, 768 }, { 1152, 864 }, { 1280, 720 }, { 1280, 768 }, { 1280, 800 }, { 1280, 960 },
			{ 1280, 1024 }, { 1360, 768 }, { 1366, 768 }, { 1440, 900 }, { 1600, 900 }, { 1680, 1050 }, { 1920, 1080 }
		};

		static int currentWidth = DesktopWidth;
		static int currentHeight = DesktopHeight;
		static bool isFullScreen = true;
		static bool cursorLocked;
		static bool cursorShown = true;

		public static int width
		{
			get { return currentWidth; }
		}

		public static int height
		{
			get { return currentHeight; }
		}

		public static bool fullScreen
		{
			get { return isFullScreen; }
			set { isFullScreen = value; }
		}

		// Full screen: the mode the display is in; windowed: the desktop's mode.
		public static Resolution currentResolution
		{
			get
			{
				if (isFullScreen)
					return new Resolution { width = currentWidth, height = currentHeight, refreshRate = 60 };
				return new Resolution { width = DesktopWidth, height = DesktopHeight, refreshRate = 60 };
			}
		}

		public static Resolution[] resolutions
		{
			get
			{
				Resolution[] result = new Resolution[Modes.GetLength(0)];
				for (int i = 0; i < result.Length; i++)
					result[i] = new Resolution { width = Modes[i, 0], height = Modes[i, 1], refreshRate = 60 };
				return result;
			}
		}

		public static bool lockCursor
		{
			get { return cursorLocked; }
			set { cursorLocked = value; }
		}

		public static bool showCursor
		{
			get { return cursorShown; }
			set { cursorShown = value; }
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			SetResolution(width, height, fullscreen, 0);
		}

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			if (width <= 0 || height <= 0)
				return;
			// The new size applies at once and the refresh rate argument is dropped, whereas Unity
			// makes the switch when the current frame ends.
			currentWidth = width;
			currentHeight = height;
			isFullScreen = fullscreen;
		}

		public static void HostReset()
		{
			currentWidth = DesktopWidth;
			currentHeight = DesktopHeight;
			isFullScreen = true;
			cursorLocked = false;
			cursorShown = true;
		}
	}
}
