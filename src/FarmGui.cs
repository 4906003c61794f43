/*
 * Wraps Unity's immediate-mode GUI calls, giving each kind of button one fixed size from the
 * constants and its look from Styles. Like the GUI calls themselves, these belong in OnGUI; the
 * bool methods return what the GUI call returns in that frame. BeginBackgroundGroup and
 * EndBackgroundGroup go in pairs, and their color stack lets groups nest and restores GUI.color in
 * reverse order.
 */
using UnityEngine;
using System.Collections.Generic;

// The game's own buttons and checkboxes, drawn with the textures of Styles.
public static class FarmGui
{
	public const int BigButtonWidth = 140;
	public const int SmallButtonWidth = 90;
	public const int ButtonHeight = 40;
	public const int SquareButtonSize = 40;
	public const int CheckboxWidth = 150;
	public const int FlagButtonWidth = 60;

	/// <summary>
	/// Holds the GUI.color saved by each open BeginBackgroundGroup.
	/// </summary>
	private static Stack<Color> BackgroundColors = new Stack<Color>();

	public static bool BigButton(float x, float y, string text)
	{
		return BigButton(x, y, new GUIContent(text));
	}

	public static bool BigButton(float x, float y, GUIContent content)
	{
		return GUI.Button(new Rect(x, y, BigButtonWidth, ButtonHeight), content, Styles.GetBigButtonStyle());
	}

	public static bool SmallButton(float x, float y, string text)
	{
		return GUI.Button(new Rect(x, y, SmallButtonWidth, ButtonHeight), text, Styles.GetSmallButtonStyle());
	}

	public static bool SquareButton(float x, float y, string text)
	{
		return GUI.Button(new Rect(x, y, SquareButtonSize, SquareButtonSize), text, Styles.GetSquareButtonStyle());
	}

	public static bool FlagButton(float x, float y, GUIContent content)
	{
		return GUI.Button(new Rect(x, y, FlagButtonWidth, SquareButtonSize), content, Styles.GetFlagButtonStyle());
	}

	public static bool CloseButton(float x, float y)
	{
		return GUI.Button(new Rect(x, y, SquareButtonSize, SquareButtonSize), "X", Styles.GetCloseButtonStyle());
	}

	// returns true when the box was clicked; isChecked only decides how it is drawn
	public static bool Checkbox(float x, float y, GUIContent content, bool isChecked)
	{
		// GUI.Toggle returns the new state, which differs from isChecked only in a frame with a
		// click; for example, isChecked true and a click give false != true, which is true.
		return GUI.Toggle(new Rect(x, y, CheckboxWidth, SquareButtonSize), isChecked, content, Styles.GetCheckboxButtonStyle(isChecked)) != isChecked;
	}

	public static void BeginBackgroundGroup(int x, int y, int width, int height, Color color)
	{
		BackgroundColors.Push(GUI.color);
		GUI.color = color;
		GUI.BeginGroup(new Rect(x, y, width, height));
	}

	public static void EndBackgroundGroup()
	{
		GUI.EndGroup();
		// An unmatched End falls back to white instead of popping an empty stack.
		GUI.color = BackgroundColors.Count > 0 ? BackgroundColors.Pop() : Color.white;
	}
}
