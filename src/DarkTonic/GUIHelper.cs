/*
 * Immediate-mode helpers for Unity OnGUI. They draw speech-bubble backgrounds, bordered panels,
 * text popups anchored at a world or screen point, and inventory-style item slots with amount
 * labels and tooltips. Popups and tooltips both use the nine-slice speech bubble, and item
 * tooltips draw their line items by calling the item-slot overloads recursively. Textures are
 * loaded from Resources on first use and kept in static fields, and LastFrameTimeMouseClick is
 * shared by every slot. Calls must run inside OnGUI, and the drawing methods leave GUI.color set
 * to whatever they used last.
 */
using System;
using UnityEngine;

public static class GuiHelper
{
/// <summary>
/// The corner pieces are loaded together on the first DrawSpeechBackground call. Only
/// SpeechBubbleTopLeft is tested for null, and its size is used for all four corners.
/// </summary>
private static Texture2D SpeechBubbleTopLeft;
private static Texture2D SpeechBubbleTopRight;
private static Texture2D SpeechBubbleBottomLeft;
private static Texture2D SpeechBubbleBottomRight;
/// <summary>
/// DrawTextPopup loads this lazily; DrawMouseTexture reads it with no null check, so it must be
/// loaded before that call.
/// </summary>
private static Texture2D MouseTexture;

public static int FullBackgroundWidth = 696;
public static int HalfBackgroundWidth = 328;
/// <summary>
/// This is evaluated once at static initialization from the initial 328, giving 368; later changes
/// to HalfBackgroundWidth do not update it.
/// </summary>
public static int HalfBackgroundOffset = GuiHelper.HalfBackgroundWidth + 40;
/// <summary>
/// Assigned on the first item-slot draw and reused by every later tooltip.
/// </summary>
private static GUIStyle ToolTipStyle = null;
/// <summary>
/// Holds the frame number of the last item-slot click, so only one slot reports a click per frame;
/// -1 matches no frame count.
/// </summary>
private static int LastFrameTimeMouseClick = -1;

/// <summary>
/// Draws a nine-slice bubble: four corner textures of w by h, then solid strips for the edges and
/// centre, all tinted by color. The rect should be at least 2w wide and 2h high, since the strips
/// use width - 2w and height - 2h; with 16x16 corners, a 100x60 rect gets a 68x28 centre at offset
/// (16,16).
/// </summary>
public static void DrawSpeechBackground(Rect rect, Color color)
{
	if (SpeechBubbleTopLeft == null)
	{
		SpeechBubbleTopLeft = (Texture2D)Resources.Load("UI/Dialog/SpeechBubbleTopLeft");
		SpeechBubbleTopRight = (Texture2D)Resources.Load("UI/Dialog/SpeechBubbleTopRight");
		SpeechBubbleBottomLeft = (Texture2D)Resources.Load("UI/Dialog/SpeechBubbleBottomLeft");
		SpeechBubbleBottomRight = (Texture2D)Resources.Load("UI/Dialog/SpeechBubbleBottomRight");
	}

	int w = SpeechBubbleTopLeft.width;
	int h = SpeechBubbleTopLeft.height;
	
	GUI.color = color;
	GUI.DrawTexture(new Rect(rect.xMin, rect.yMin, w, h), SpeechBubbleTopLeft);
	GUI.DrawTexture(new Rect(rect.xMax - w, rect.yMin, w, h), SpeechBubbleTopRight);
	GUI.DrawTexture(new Rect(rect.xMin, rect.yMax - h, w, h), SpeechBubbleBottomLeft);
	GUI.DrawTexture(new Rect(rect.xMax - w, rect.yMax - h, w, h), SpeechBubbleBottomRight);
	
	GUI.DrawTexture(new Rect(rect.xMin, rect.yMin + h, w, rect.height - h * 2), Helper.GetSolidTexture());
	GUI.DrawTexture(new Rect(rect.xMin + w, rect.yMin, rect.width - w * 2, h), Helper.GetSolidTexture());
	GUI.DrawTexture(new Rect(rect.xMax - w, rect.yMin + h, w, rect.height - h * 2), Helper.GetSolidTexture());
	GUI.DrawTexture(new Rect(rect.xMin + w, rect.yMax - h, rect.width - w * 2, h), Helper.GetSolidTexture());
	GUI.DrawTexture(new Rect(rect.xMin + w, rect.yMin + h, rect.width - w * 2, rect.height - h * 2), Helper.GetSolidTexture());
}

/// <summary>
/// After the bubble, a tail is drawn: 16x32 centred vertically just outside the left or right edge,
/// or 32x16 centred below the bottom edge. Any other direction draws no tail.
/// </summary>
public static void DrawSpeechBackground(Rect rect, Color color, DialogEventTextDirection drawArrow)
{
	GuiHelper.DrawSpeechBackground(rect, color);
	
	// draws an arrow on the left, the right or the bottom side of the speech bubble
	GUI.color = color;
	if (drawArrow == DialogEventTextDirection.Left)
	{
		Rect rectArrow = new Rect(rect.xMin - 16, rect.yMin + (rect.height - 32) / 2, 16, 32);
		GUI.DrawTexture(rectArrow, Dialog.GetArrowLeftTexture());
	}
	else if (drawArrow == DialogEventTextDirection.Right)
	{
		Rect rectArrow = new Rect(rect.xMax, rect.yMin + (rect.height - 32) / 2, 16, 32);
		GUI.DrawTexture(rectArrow, Dialog.GetArrowRightTexture());
	}
	else if (drawArrow == DialogEventTextDirection.Down)
	{
		Rect rectArrow = new Rect(rect.xMin + (rect.width - 32) / 2, rect.yMax, 32, 16);
		GUI.DrawTexture(rectArrow, Dialog.GetArrowDownTexture());
	}
}

// for text popups which highlight the target of the player
public static void DrawTextPopup(Vector3 worldPosition, string text, Color color, bool drawMouse, bool isImportant = false)
{
	// WorldToScreenPoint gives a bottom-left origin, which is the y convention the screen-point
	// overload expects.
	Vector2 position = Control.GetMainCamera().WorldToScreenPoint(worldPosition);
	GuiHelper.DrawTextPopup(position.x, position.y, text, color, drawMouse, isImportant);
}

// for text popups which highlight an item slot
public static void DrawTextPopup(float x, float y, string text, Color color, bool drawMouse, bool isImportant = false)
{
	// calculate width+height of popup
	float minWidth, maxWidth;
	GUIContent textContent = new GUIContent(text);
	Styles.IngameText.CalcMinMaxWidth(textContent, out minWidth, out maxWidth);
	// Width is the unwrapped text width capped at 350, and the height is computed for text wrapped
	// to that width.
	float width = Mathf.Min(maxWidth, 350);
	float height = Styles.IngameText.CalcHeight(textContent, width);
	// When the wrapped text comes out exactly 45 high and was cut by the cap, the cap is dropped:
	// maxWidth 420 gives width 350, then 420 again if the height is 45.
	if (height == 45 && maxWidth > width)
		width = maxWidth;

	// y counts from the screen bottom here. Adding half the height, then converting with
	// Screen.height - y, centres the box vertically on the point.
	y += height / 2;

	// decide on what direction of dialog (left->right or right->left)
	DialogEventTextDirection drawDirection = DialogEventTextDirection.Right;
	// A point in the left half puts the box to its right with the tail pointing left, and vice
	// versa.
	if (x < Screen.width / 2)
		drawDirection = DialogEventTextDirection.Left;

	// keep it onscreen (will require different direction)
	if (isImportant)
	{
		// The anchor may sit up to 40 pixels beyond either side. Keeping y between height and
		// Screen.height keeps the whole box height on screen.
		x = Mathf.Clamp(x, -40, Screen.width + 40);
		y = Mathf.Clamp(y, height, Screen.height);
	}
	
	// recalculate position, depending on direction of drawing of dialog box
	if (drawDirection == DialogEventTextDirection.Left)
		x += 50;
	else
		x -= 50 + width;

	// make background
	Rect rect = new Rect(x, Screen.height - y, width, height);
	DrawSpeechBackground(rect, color, drawDirection);
		
	// draw mouse
	if (drawMouse)
	{
		if (MouseTexture == null)
			MouseTexture = (Texture2D)Resources.Load("UI/Dialog/Mouse");

		// Places the mouse icon 5 pixels inside the bubble's bottom-right corner.
		DrawMouseTexture(rect.xMax - MouseTexture.width - 5, rect.yMax - MouseTexture.height - 5);
	}

	// draw text
	GUI.color = Color.black;
	// The label is drawn last so it lies over both the bubble and the mouse icon.
	GUI.Label(rect, text, Styles.IngameText);
}

private static void DrawMouseTexture(float left, float top)
{
	GUI.DrawTexture(new Rect(left, top, MouseTexture.width, MouseTexture.height), MouseTexture);
}

/// <summary>
/// The border is a larger solid rect in a fixed colour. The background then covers all of it except
/// 3-pixel margins on the enabled sides; disabled sides get no margin.
/// </summary>
public static void DrawBackground(Rect rect, Color color, bool borderTop = true, bool borderBottom = true, bool borderLeft = true, bool borderRight = true)
{
	// make a border outside the background
	int borderThickness = 3;
	int left = borderLeft ? borderThickness : 0;
	int right = borderRight ? borderThickness : 0;
	int top = borderTop ? borderThickness : 0;
	int bottom = borderBottom ? borderThickness : 0;
	Rect outerRect = new Rect(rect.xMin - left, rect.yMin - top, rect.width + left + right, rect.height + top + bottom);
	GUI.color = new Color(96f / 255f, 158f / 255f, 197f / 255f);
	GUI.DrawTexture(outerRect, Helper.GetSolidTexture());
		
	// draw background
	GUI.color = color;
	GUI.DrawTexture(rect, Helper.GetSolidTexture());
}

/// <summary>
/// Forwards with no line description and no line items, so the tooltip shows only the name.
/// </summary>
public static bool DrawItemSlot(
	float left, 
	float top, 
	ItemType itemType, 
	int amount, 
	bool drawMouseOver, 
	bool drawToolTip = true, 
	string toolTipOverride = "", 
	bool forceMouseOver = false, 
	int amountAvailable = -1, 
	float alpha = 1.0f, 
	Texture2D BackgroundTexture = null, 
	Texture2D BackgroundTextureActive = null,
	float itemOffsetX = 0,
	float itemOffsetY = 0,
	float amountOffsetX = 0,
	float amountOffsetY = 0)
{
	return DrawItemSlot(
		left,
		top,
		itemType,
		amount,
		drawMouseOver,
		drawToolTip,
		toolTipOverride,
		forceMouseOver,
		amountAvailable,
		string.Empty,
		null,
		null,
		null,
		alpha,
		BackgroundTexture,
		BackgroundTextureActive,
		itemOffsetX,
		itemOffsetY,
		amountOffsetX,
		amountOffsetY);
}
	
public static bool DrawItemSlot(
	float left, 
	float top, 
	ItemType itemType, 
	int amount, 
	bool drawMouseOver, 
	bool drawToolTip, 
	string toolTipOverride, 
	bool forceMouseOver,
	int amountAvailable,
	string itemLineDescription,
	ItemType[] itemLineItems,
	int[] itemLineAmounts,
	int[] itemLineAmountsAvailable,
	float alpha = 1.0f, 
	Texture2D BackgroundTexture = null,
	Texture2D BackgroundTextureActive = null, 
	float itemOffsetX = 0,
	float itemOffsetY = 0,
	float amountOffsetX = 0,
	float amountOffsetY = 0)
{
	// Resolves the item type into a name and texture, then forwards to the texture overload with
	// the check mark off.
	string name = Control.GetItemManager().GetName(itemType);
	if (toolTipOverride != string.Empty)
		name = toolTipOverride;

	Texture2D image = Control.GetItemManager().GetTexture(itemType);
	// ItemType.None gets no image, which also means no amount label and no tooltip are drawn for
	// it.
	if (itemType == ItemType.None) 
		image = null; // no "not exist" image

	return DrawItemSlot(
		left, 
		top, 
		image, 
		amount, 
		drawMouseOver,
		drawToolTip,
		name,
		forceMouseOver,
		amountAvailable,
		itemLineDescription,
		itemLineItems,
		itemLineAmounts,
		itemLineAmountsAvailable,
		false,
		alpha,
		BackgroundTexture,
		BackgroundTextureActive,
		itemOffsetX,
		itemOffsetY,
		amountOffsetX,
		amountOffsetY);
}

// general method for drawing a slot which holds an image
public static bool DrawItemSlot(
	float left, 
	float top, 
	Texture2D texture, 
	int amount, 
	bool drawMouseOver, 
	bool drawToolTip,
	string toolTipText,
	bool forceMouseOver,
	int amountAvailable,
	string itemLineDescription,
	ItemType[] itemLineItems,
	int[] itemLineAmounts,
	int[] itemLineAmountsAvailable,
	bool drawCheckMark = false,
	float alpha = 1.0f, 
	Texture2D BackgroundTexture = null, 
	Texture2D BackgroundTextureActive = null, 
	float itemOffsetX = 0,
	float itemOffsetY = 0,
	float amountOffsetX = 0,
	float amountOffsetY = 0,
	float r = 1f,
	float g = 1f,
	float b = 1f)
{
	// Both styles are locals set to null, so the blocks below rebuild them on every call.
	GUIStyle itemText = null;
	GUIStyle itemTextShadow = null;

	if (BackgroundTexture == null)
		BackgroundTexture = Control.GetItemManager().SlotTexture;
	
	if (BackgroundTextureActive == null)
		BackgroundTextureActive = Control.GetItemManager().SlotHoverTexture;
			
	// build text styles
	if (itemTextShadow == null) 
	{
		itemTextShadow = new GUIStyle("label");
		itemTextShadow.normal.textColor = Color.black;
		itemTextShadow.font = Styles.GetFontComic2();
		itemTextShadow.fontStyle = FontStyle.Bold;
		itemTextShadow.fontSize = 14;
		itemTextShadow.padding = new RectOffset(5, 0, 0, 0);
		itemTextShadow.alignment = TextAnchor.LowerLeft;
				
		// Uses a smaller font when a two-digit number is shown with an availability count, e.g.
		// "3/12" or "12/5".
		if ((amount >= 10 && amountAvailable != -1) || amountAvailable >= 10)
		{
			itemTextShadow.fontSize = 11;
			itemTextShadow.padding = new RectOffset(2, 0, 0, 1);
		}
	}
	
	if (itemText == null)
	{
		itemText = new GUIStyle(itemTextShadow);
		// This light colour is used for the four outline passes; the black shadow style is drawn
		// on top.
		itemText.normal.textColor = new Color(207 / 255f, 211 / 255f, 233 / 255f);
	}
	
	if (ToolTipStyle == null)
	{
		ToolTipStyle = Styles.IngameText;
		ToolTipStyle.normal.textColor = Color.black;
	}

	// draw background
	if (GUI.enabled)
		GUI.color = new Color(r, g, b, alpha);
	else
		GUI.color = new Color(r, g, b, 0.3f * alpha);
		
	// The position is floored to whole pixels and the slot size comes from the background texture;
	// the item image is a fixed 40x40 inside it.
	Rect backgroundRect = new Rect(Mathf.FloorToInt(left), Mathf.FloorToInt(top), BackgroundTexture.width, BackgroundTexture.height);
	Rect imageRect = new Rect(backgroundRect.xMin + itemOffsetX, backgroundRect.yMin + itemOffsetY, 40, 40);
	
	bool pointersInsideRect = (backgroundRect.Contains(GuiHelper.GetMousePosition()) == true);
	// Hover, the GUI flag and clicks need GUI.enabled. The tooltip below checks only
	// pointersInsideRect, so it also shows on disabled slots.
	bool slotClickable = pointersInsideRect && GUI.enabled == true;
	
	// forceMouseOver shows the hover texture without the pointer, but only a real hover sets
	// GameState.IsMouseOverGui.
	if ((slotClickable && drawMouseOver) || forceMouseOver)
	{	
		if (slotClickable)
			GameState.IsMouseOverGui = true;
		
		GUI.DrawTexture(backgroundRect, BackgroundTextureActive);
	}
	else
	{
		GUI.DrawTexture(backgroundRect, BackgroundTexture);
	}

	// Without an image, no check mark, amount or tooltip is drawn, though the click result is
	// still computed.
	if (texture != null)
	{	
		GUI.DrawTexture(imageRect, texture);
		
		if (drawCheckMark) 
			GUI.DrawTexture(imageRect, Control.GetItemManager().SlotCheckTexture);
		
		// draw text
		GUI.color = new Color(1f, 1f, 1f, GUI.color.a);
		Rect textRect = new Rect(imageRect.xMin + amountOffsetX, imageRect.yMin + imageRect.height - 18 + amountOffsetY, 60, 18);
				
		// A negative amount gives no label. When amountAvailable is set, the label reads
		// available/amount, e.g. 3 and 5 give "3/5".
		string amountString = amount >= 0 ? amount.ToString() : string.Empty;
		if (amountString != string.Empty && amountAvailable != -1)
			amountString = amountAvailable + "/" + amountString;
		
		// Setting xMin or yMin on a Rect keeps xMax and yMax, so these steps only move the
		// top-left corner. The light style is drawn at offsets (+1,+1), (+1,-1), (-1,-1) and
		// (-1,+1), then the black style at (0,0), giving black text with a light outline.
		textRect.xMin += 1; textRect.yMin += 1;
		GUI.Label(textRect, amountString, itemText);
		
		textRect.yMin -= 2;
		GUI.Label(textRect, amountString, itemText);
	
		textRect.xMin -= 2;
		GUI.Label(textRect, amountString, itemText);
		
		textRect.yMin += 2;
		GUI.Label(textRect, amountString, itemText);
		
		textRect.xMin += 1; textRect.yMin -= 1;
		GUI.Label(textRect, amountString, itemTextShadow);

		// draw tooltip
		if (pointersInsideRect && drawToolTip)
		{
			// calculate width of tooltip and items
			float minWidth, maxWidth;
			GUIContent textContent = new GUIContent(toolTipText);
			ToolTipStyle.CalcMinMaxWidth(textContent, out minWidth, out maxWidth);
			float width = maxWidth;
			
			float maxWidthLineItem, minWidthLineItem;
			GUIContent textContentLineItem = new GUIContent(itemLineDescription);
			ToolTipStyle.CalcMinMaxWidth(textContentLineItem, out minWidthLineItem, out maxWidthLineItem);
			
			int widthOfItemsLine = 0;
			if (itemLineItems != null)
				widthOfItemsLine = itemLineItems.Length * 45;
			
			// The width fits the longer of the name and the description plus 45 per line item: a
			// name 120 wide, a description 80 wide and 2 items give max(120, 170) = 170.
			width = Mathf.Max(width, maxWidthLineItem + widthOfItemsLine);
			
			float height = ToolTipStyle.CalcHeight(textContent, width);
			
			float extraHeight = 0;
			// One 45-pixel row is added below the name when there is a description or at least one
			// line item.
			if (itemLineDescription != string.Empty || (itemLineItems != null && itemLineItems.Length > 0))
				extraHeight += 45;
						
			// The box sits 15 pixels right of the pointer and 40 above it, raised by the extra row
			// so that the row stays just above the pointer.
			Rect toolTipRect = new Rect(
				GuiHelper.GetMousePosition().x + 15, 
				GuiHelper.GetMousePosition().y - 40 - extraHeight, 
				width, 
				height);

			// The bubble reaches 3 pixels left and 5 right of the text box and is extended down
			// over the extra row.
			Rect backgroundRectTwo = new Rect(toolTipRect.xMin - 3, toolTipRect.yMin, toolTipRect.width + 8, toolTipRect.height + extraHeight);
			
			GuiHelper.DrawSpeechBackground(backgroundRectTwo, Color.white);
			
			GUI.Label(toolTipRect, textContent, ToolTipStyle);
		
			if (itemLineDescription != string.Empty || (itemLineItems != null && itemLineItems.Length > 0))
			{
				// The description sits at the left of the extra row, and the line items sit to its
				// right, 45 pixels apart.
				Rect lineDescriptionRect = new Rect(toolTipRect.xMin, toolTipRect.yMin + extraHeight - 5, maxWidthLineItem, extraHeight);
				GUI.Label(lineDescriptionRect, itemLineDescription, ToolTipStyle);
				
				if (itemLineItems != null)
				{
					for (int i = 0; i < itemLineItems.Length; i++)
					{
						int setAmount = -1;
						int setAmountAvailable = -1;
						// When the amount arrays are shorter than the item list, -1 is passed,
						// which draws no amount label.
						if (itemLineAmounts != null && itemLineAmounts.Length > i)
							setAmount = itemLineAmounts[i];
						
						if (itemLineAmountsAvailable != null && itemLineAmountsAvailable.Length > i)
							setAmountAvailable = itemLineAmountsAvailable[i];
						
						// This recursive call uses the ItemType overload with hover and tooltip
						// off, so line items never open nested tooltips; its click result is
						// ignored.
						DrawItemSlot(
							toolTipRect.xMin + maxWidthLineItem + i * 45,
							toolTipRect.yMin + extraHeight - 5,
							itemLineItems[i],
							setAmount,
							false,
							false,
							string.Empty,
							false,
							setAmountAvailable);
					}
				}
			}
		}
	}
	
	// A click needs the pointer inside an enabled slot, button 0 or 1 down, the mouse-down not yet
	// marked used, and no slot already clicked this frame. The first slot drawn wins, and this
	// method does not mark the mouse-down used itself.
	bool clicked = slotClickable && (GameState.IsMouseDown(0) || GameState.IsMouseDown(1)) && ! GameState.IsMouseDownUsed && LastFrameTimeMouseClick != Time.frameCount;
	if (clicked)
		GuiHelper.LastFrameTimeMouseClick = Time.frameCount;
		
	return clicked;
}

/// <summary>
/// Converts Input.mousePosition so it starts at the upper-left of the screen.
/// </summary>
/// <returns>Input.mousePosition, except the y-value is inversed (starting at upper-left for 0,0)</returns>
public static Vector3 GetMousePosition()
{
	return new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0);
}
}
