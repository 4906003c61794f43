/*
 * Serializable description of one dialog step, such as text, moving a character in or out, trade
 * or craft. Its runtime behaviour object is created from Type on first need. That same object is
 * then used both for inspector drawing and for starting the step. Fields marked NonSerialized,
 * including the behaviour and Feeder, are not saved with the event.
 */
using UnityEngine;

[System.Serializable]
public class DialogEvent {
	public const float MarginBottom = 10f;
	public const float Padding = 5f;
	public const float LineHeight = 15f;
	
	public float SpeechBubbleDuration = -1;

	public float Duration;
	
	public string LanguageId;
	[System.NonSerialized]
	public string LanguageTextOverride;
	[System.NonSerialized]
	public string LanguageText = string.Empty;
	
	public DialogEventType Type;
	public DialogEventTextDirection Direction;
	
	public Color BackgroundColor;
	
	public DialogCharacterType CharacterType;
	
	public GameObject Character;
	
	public DialogDurationType DurationType;
	
	public string CustomCharacterLanguageId = string.Empty;
	
	public bool IsImportant;
	
	[System.NonSerialized]
	private BaseEventBehaviour EventBehaviour;
	[System.NonSerialized]
	public BaseFeeder Feeder;
	
	/// <summary>
	/// Feeder must be assigned before the first call, because the behaviour's constructor captures
	/// it. Reassigning Feeder later does not reach the cached behaviour. A Type with no matching
	/// case leaves the result null.
	/// </summary>
	public BaseEventBehaviour GetBehaviour(){
		if (EventBehaviour == null){
			switch(Type){
			case DialogEventType.MoveIn:
				EventBehaviour = new MoveInEventBehaviour(this, Feeder);
				break;
			case DialogEventType.MoveOut:
				EventBehaviour = new MoveOutEventBehaviour(this, Feeder);
				break;
			case DialogEventType.Text:
				EventBehaviour = new TextEventBehaviour(this, Feeder);
				break;
			case DialogEventType.Trade:
				EventBehaviour = new TradeEventBehaviour(this, Feeder);
				break;
			case DialogEventType.Craft:
				EventBehaviour = new CraftEventBehaviour(this, Feeder);
				break;
			}
		}
		
		return EventBehaviour;
	}
	
	public void DrawInspector(DialogObject dialog){
		SetupInspector();
		
		GetBehaviour().DrawInspector(dialog);
	}
	
	/// <summary>
	/// The flag is cleared before drawing, so afterwards hasChanged reports only edits from this
	/// inspector pass.
	/// </summary>
	private void SetupInspector(){
		GetBehaviour().hasChanged = false;
	}
	
	public void OnStart(){
		GetBehaviour().Start();
	}
}
