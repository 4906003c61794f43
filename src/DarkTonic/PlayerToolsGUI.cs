/*
 * Draws the bottom HUD during farm mode: a three-part background, a sundial whose hour hand turns
 * with day progress, an options button that opens the in-game menu, pause, play and fast-forward
 * buttons that set Time.timeScale, and up to four tool slots. DrawButton serves every button and
 * reports a click only on a MouseDown inside its rect, marking the press as used through
 * GameState. DrawTool shows a slot only when the player owns one of its two tool variants and, on
 * its number key or a click, hands the tool to PickupTool, which queues hand-swap tasks on the
 * player.
 */
using UnityEngine;

public class PlayerToolsGUI : MonoBehaviour
{
public Texture2D BackgroundCenter;
public Texture2D BackgroundLeft;
public Texture2D BackgroundRight;
public Texture2D BackgroundSundial;
public Texture2D Hourhand;
public Texture2D ButtonPause;
public Texture2D ButtonPauseHover;
public Texture2D ButtonPauseActive;
public Texture2D ButtonPlay;
public Texture2D ButtonPlayHover;
public Texture2D ButtonPlayActive;
public Texture2D ButtonForward;
public Texture2D ButtonForwardHover;
public Texture2D ButtonForwardActive;
	
public Texture2D Slot1;
public Texture2D Slot1Active;
public Texture2D Slot2;
public Texture2D Slot2Active;
public Texture2D Slot3;
public Texture2D Slot3Active;
public Texture2D Slot4;
public Texture2D Slot4Active;
	
public Texture2D ButtonOptions;
public Texture2D ButtonOptionsHover;
public Texture2D ButtonOptionsActive;

/// <summary>
/// Read once in Start and not changed afterwards here, so in the Woods level the hour hand stays at
/// the saved value.
/// </summary>
private float WoodsDaycycleProgress;

void Start()
{
	WoodsDaycycleProgress = Settings.GetFloat("WoodsDaycycleProgress", 0);
}

private float GetDayProgress()
{
	if (Application.loadedLevelName == "Woods")
		return WoodsDaycycleProgress;
	
	return Control.GetDaycycle().GetProgress();		
}

void OnGUI()
{
	if (GameState.Mode != GameMode.Farm)
		return;

	float centerx = -200;
	// Horizontal offset for the whole bar; at 0 the centre piece sits exactly mid-screen.
	centerx = 0;
	
	GUI.depth = -1;
	Rect positionCenter = new Rect((Screen.width - BackgroundCenter.width) * 0.5f + centerx, Screen.height - BackgroundCenter.height, BackgroundCenter.width, BackgroundCenter.height);
	// The side pieces overlap the centre piece by 41 px on the left and 43 px on the right.
	Rect positionLeft = new Rect(positionCenter.xMin - BackgroundLeft.width + 41, Screen.height - BackgroundLeft.height, BackgroundLeft.width, BackgroundLeft.height);
	Rect positionRight = new Rect(positionCenter.xMax - 43, Screen.height - BackgroundRight.height, BackgroundRight.width, BackgroundRight.height);
	
	Rect positionSundial = new Rect(positionCenter.xMin + 59, Screen.height - BackgroundSundial.height - 30, BackgroundSundial.width, BackgroundSundial.height);
	Rect positionHourhand = new Rect(positionSundial.xMin + 36, positionSundial.yMin + 33, Hourhand.width, Hourhand.height);
	
	// Side pieces are drawn first so the centre piece covers the overlapping edges.
	GUI.DrawTexture(positionLeft, BackgroundLeft);
	GUI.DrawTexture(positionRight, BackgroundRight);	
	GUI.DrawTexture(positionCenter, BackgroundCenter);	
	GUI.DrawTexture(positionSundial, BackgroundSundial);	
	
	// Progress becomes degrees with a 35 degree back-offset; for example 0.5 gives 0.5 * 360 - 35
	// = 145.
	float progress = GetDayProgress() * 360 - 35;
	Vector2 pivot = new Vector2(positionHourhand.xMin + positionHourhand.width * 0.5f, positionHourhand.yMin + positionHourhand.height * 0.5f);

	// Rotates the GUI matrix around the hand's centre, and the matching negative call restores it
	// so later drawing is not rotated.
	GUIUtility.RotateAroundPivot(progress, pivot);
	GUI.DrawTexture(positionHourhand, Hourhand);
	GUIUtility.RotateAroundPivot(-progress, pivot);
	
	if (DrawButton(positionCenter.xMin + 243, positionCenter.yMin + 42, ButtonOptions, ButtonOptionsHover, ButtonOptionsActive, false, true))
		GameObject.Find("Ingame Menu").GetComponent<InGameMenu>().OnEscapePressed();

	// Same rect as the options button, used to keep the forward button from taking hover or clicks
	// where the two overlap.
	Rect optionsButtonPosition = new Rect(positionCenter.xMin + 243, positionCenter.yMin + 42, ButtonOptions.width, ButtonOptions.height);
		
	// The isActive flag shows the button matching the current speed as pressed, e.g. timeScale 3
	// highlights forward.
	if (DrawButton(positionCenter.xMin + 23, positionCenter.yMin + 61, ButtonPause, ButtonPauseHover, ButtonPauseActive, Time.timeScale == 0))
		Time.timeScale = 0;

	if (DrawButton(positionCenter.xMin + 85, positionCenter.yMin + 112, ButtonPlay, ButtonPlayHover, ButtonPlayActive, Time.timeScale == 1))
		Time.timeScale = 1;

	bool allowForwardHover = ! optionsButtonPosition.Contains(GuiHelper.GetMousePosition());
	if (DrawButton(positionCenter.xMin + 169, positionCenter.yMin + 49, ButtonForward, ButtonForwardHover, ButtonForwardActive, Time.timeScale == 3, allowForwardHover))
		Time.timeScale = 3;

	DrawTool(positionCenter.xMin + 363, Screen.height - 66, ItemType.AxeBronze, ItemType.AxeSteel, KeyCode.Alpha4, 4, Slot4, Slot4Active, 19f, 15f);
	DrawTool(positionCenter.xMin + 298, Screen.height - 58, ItemType.HoeBronze, ItemType.HoeSteel, KeyCode.Alpha3, 3, Slot3, Slot3Active, 10f, 9f);
	DrawTool(positionCenter.xMin - 77, Screen.height - 61, ItemType.WateringCanGreen, ItemType.WateringCanBlue, KeyCode.Alpha2, 2, Slot2, Slot2Active, 17f, 10f);
	DrawTool(positionCenter.xMin - 155, Screen.height - 61, ItemType.TrowelBronze, ItemType.TrowelSteel, KeyCode.Alpha1, 1, Slot1, Slot1Active, 20f, 9f);
}
		
/// <summary>
/// With canBeSelected false the button neither hovers nor clicks; isActive forces the active
/// texture regardless of hover.
/// </summary>
private bool DrawButton(float x, float y, Texture2D normal, Texture2D hover, Texture2D active, bool isActive, bool canBeSelected = true)
{
	Rect position = new Rect(x, y, normal.width, normal.height);
	Texture2D normalTexture = normal;
	bool clicked = false;
	
	// on hover
	if (position.Contains(GuiHelper.GetMousePosition()) && canBeSelected)
	{
		GameState.IsMouseOverGui = true;
		normalTexture = hover;
		
		// mouse is pressed
		if (Event.current.type == EventType.MouseDown)
		{
			normalTexture = active;
			clicked = true;
			GameState.MouseDownUsed();
		}
	}
		
	if (isActive)
	{
		normalTexture = active;
	}
	
	GUI.DrawTexture(position, normalTexture);
	return clicked;
}

private void DrawTool(float x, float y, ItemType item, ItemType item2, KeyCode key, int keyNumber, Texture2D background, Texture2D backgroundActive, float offsetX, float offsetY)
{
	// The slot is hidden entirely when neither variant is owned.
	if (! Control.GetPlayer().HasTool(item) && ! Control.GetPlayer().HasTool(item2))
		return;

	// When both variants are owned, item2 is shown and used.
	if (Control.GetPlayer().HasTool(item2))
		item = item2;

	if (Event.current.type == EventType.KeyDown && Event.current.keyCode == key)
		PickupTool(item);

	// The slot is drawn highlighted when this tool is the one currently in hand.
	if (GuiHelper.DrawItemSlot(x, y, item, keyNumber, true, true, Language.Get("INGAME_UI_USE") + " " + Control.GetItemManager().GetName(item), item == Control.GetPlayer().GetObjectInHandType(), -1, 1, background, backgroundActive, offsetX, offsetY, 0, 0))
	{
		PickupTool(item);
		GameState.MouseDownUsed();
	}
}
	
private void PickupTool(ItemType type)
{
	PlayerBehavior player = Control.GetPlayer();
	// Compared before any task is queued, since the removal below would otherwise change what is
	// in hand.
	bool otherTool = player.EstimatedObjectInHand != type;
		
	// remove current tool, if there are any
	if (player.HasTool(player.EstimatedObjectInHand))
	{
		player.AddTask(new DestroyObjectInHandTask(player), false, false);
		player.AddTask(new WaitTask(0.2f, player), false, false);
	}
		
	// create new tool (or remove if the tool equaled the current tool, in which case we shouldnt pick it up again)
	if (otherTool)	player.AddTask(new CreateObjectInHandTask(type, player, false), false, false);
}
}
