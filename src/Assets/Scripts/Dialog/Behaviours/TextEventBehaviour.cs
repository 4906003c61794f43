/*
 * Renders one dialog line as a speech bubble stacked up from the bottom of the screen. The
 * constructor picks the text, with a non-empty override winning, measures it once in the in-game
 * style, and fixes its size and horizontal indent. Draw then places it above heightOffset, spaced
 * by GetGuiHeight.
 */
using UnityEngine;
using BubbleDirection = DialogEventTextDirection;

public class TextEventBehaviour : BaseEventBehaviour {
	private int Offset;
	private int Indent;
	private int IndentWidth;
	private string Text;
	private float Width = -1;
	private float Height = -1;
	private int MaxWidth;
	
	public TextEventBehaviour(DialogEvent dialogEvent, BaseFeeder feeder) : base(dialogEvent, feeder) {
		Text = DialogEvent.LanguageText;
		
		if(!string.IsNullOrEmpty(DialogEvent.LanguageTextOverride)) {
			Text = DialogEvent.LanguageTextOverride;
		}
		
		Offset = GetInterfaceOffset();
		Indent = Mathf.FloorToInt(Screen.width / 20);
		IndentWidth = Indent;

		float minWidth = 0;
		float maxWidth = 0;
		
		GUIContent content = new GUIContent(Text);

		Styles.IngameText.CalcMinMaxWidth(content, out minWidth, out maxWidth);
		
		// Leaves an Offset margin on both sides plus one indent column that left and right bubbles
		// avoid.
		MaxWidth = Screen.width - Offset * 2 - IndentWidth;
		Width = Mathf.Min(maxWidth, MaxWidth);
		Height = Styles.IngameText.CalcHeight(content, Width);
		
		if(DialogEvent.Direction == BubbleDirection.Left) {
			Indent = 0;
		} else {
			// Right-aligns the bubble: at width 800 and Offset 20, IndentWidth is 40 and MaxWidth
			// 720, so a 300-wide text gets Indent 460 and ends at 780.
			Indent = IndentWidth + MaxWidth - Mathf.RoundToInt(Width);
		}
	}
	
	public override void Start () {
	}

	public override float GetGuiHeight() {
		// The extra 10 keeps stacked bubbles apart.
		return Height + 10;
	}

	public override void Draw(float heightOffset, int eventPosition) {
		Rect backgroundRect = new Rect(Offset + Indent, Screen.height - GetGuiHeight() - heightOffset, Width, Height);

		DrawBackground(backgroundRect, DialogEvent.BackgroundColor, DialogEvent.Direction);
		
		GUI.color = Color.black;
		GUI.Label(backgroundRect, Text, Styles.IngameText);
		// Restores white so later GUI calls aren't tinted black.
		GUI.color = Color.white;
	}
	
	public override void DrawInspector(DialogObject dialog) {
		DrawDirection(dialog, "Direction");
		DrawDuration(dialog);
		DrawSpeechBubbleDuration(dialog);
		DrawBackgroundColor(dialog);
		DrawIsImportant(dialog);
		DrawText(dialog);
	}
}
