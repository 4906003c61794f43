/*
 * Base class for the runtime behaviour of a dialog event. Subclasses supply starting, GUI height,
 * drawing and inspector drawing. The base class decides from the duration type and player input
 * when an event is finished, and it draws the speech background with a side arrow.
 */
using UnityEngine;

public abstract class BaseEventBehaviour {
	protected DialogEvent DialogEvent;
	protected BaseFeeder Feeder;
	
	public bool hasChanged;
	
	private int SkipCounter;
	
	public abstract void Start();

	public abstract float GetGuiHeight();
	public abstract void Draw(float heightOffset, int eventPosition);
	public abstract void DrawInspector(DialogObject dialog);
	
	public BaseEventBehaviour(DialogEvent dialogEvent, BaseFeeder feeder){
		DialogEvent = dialogEvent;
		Feeder = feeder;
	}
	
	/// <summary>
	/// A click, Space, or Escape in dialog mode counts as a skip once more than one second has
	/// passed in the event, or after 0.05 s for WaitForButton. Earlier presses only raise
	/// SkipCounter, and the second such press skips. SkipCounter is not reset here.
	/// </summary>
	public virtual bool IsEventFinished(float currentEventTime){
		bool isSkipped = false;
		
		if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Space) || (Input.GetKeyDown(KeyCode.Escape) && GameState.Mode == GameMode.Dialog)){
			if (currentEventTime > 1 || (DialogEvent.DurationType == DialogDurationType.WaitForButton && currentEventTime > 0.05f)){
				isSkipped = true;
			} else {
				SkipCounter++;
				if (SkipCounter >= 2){
					isSkipped = true;
				}
			}
		}
		
		// WaitForSecondsOrButton ends at Duration seconds or on a skip. DoNotWait and any unlisted
		// type end at once.
		switch(DialogEvent.DurationType){
		case DialogDurationType.WaitForButton:
			return isSkipped;
		case DialogDurationType.WaitForSecondsOrButton:
			return currentEventTime >= DialogEvent.Duration || isSkipped;
		case DialogDurationType.DoNotWait:
			return true;
		}
		
		return true;
	}

	
	protected int GetInterfaceWidth(){
		return GuiHelper.FullBackgroundWidth;
	}
	
	protected int GetInterfaceOffset(){
		// The division is on integers, so for example a 1281-pixel screen with width 1000 gives an
		// offset of 140.
		return Mathf.FloorToInt((Screen.width - GetInterfaceWidth()) / 2);
	}
	
	protected void DrawCharacterType(DialogObject dialog){
	}
	
	protected void DrawDirection(DialogObject dialog, string label = "Direction"){
	}

	
	protected void DrawBackgroundColor(DialogObject dialog){
	}
	
	protected void DrawText(DialogObject dialog){
	}
	
	protected void DrawDuration(DialogObject dialog){
	}
	
	protected void DrawSpeechBubbleDuration(DialogObject dialog){
	}
	
	protected void DrawIsImportant(DialogObject dialog){
	}
	
	protected void ApplyIfChanged<T> (ref T target, T newValue, DialogObject dialog){
		// For value types the null test is false, so only Equals decides. A null newValue with a
		// non-null target throws.
		if (target == null || !newValue.Equals(target)){
			target = newValue;
			hasChanged = true;
		}
	}

	protected void DrawBackground(Rect rect, Color color, DialogEventTextDirection drawArrow){	
		GuiHelper.DrawSpeechBackground(rect, color);
						
		if (DialogEvent.Direction == DialogEventTextDirection.Left){
			// The 16x32 arrow is centred vertically on the bubble. For example, top 100 and height
			// 60 place the arrow at y 114. GUI.color stays set to the bubble colour afterwards.
			Rect arrowPos = new Rect(rect.xMin - 16, rect.yMin + (rect.height - 32) / 2, 16, 32);
			GUI.color = color;
			GUI.DrawTexture(arrowPos, Dialog.GetArrowLeftTexture());
		} else if (DialogEvent.Direction == DialogEventTextDirection.Right){
			Rect arrowPos = new Rect(rect.xMax, rect.yMin + (rect.height - 32) / 2, 16, 32);
			GUI.color = color;
			GUI.DrawTexture(arrowPos, Dialog.GetArrowRightTexture());
		}
	}
}
