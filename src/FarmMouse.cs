using UnityEngine;

// Keeps the mouse inside the game window: the clipping rectangle follows the resolution while the game runs
// and is released (clip == false) when the game leaves.
public static class FarmMouse
{
	public static Rect ClippingRect { get; private set; }
	public static bool IsClipping { get; private set; }

	public static void UpdateClippingRect(int width, int height, bool fullscreen, bool clip)
	{
		IsClipping = clip;
		ClippingRect = clip ? new Rect(0, 0, width, height) : new Rect(0, 0, Screen.currentResolution.width, Screen.currentResolution.height);
	}
}
