/*
 * Asset holding one dialog's events and flags. DialogControl reads ShowDialogMenu to choose menu
 * or scene playback, and it plays Events or, on a repeat in a chapter, AlternateEvents. The static
 * helper builds a one-line spoken dialog at runtime.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogObject : ScriptableObject {
	[HideInInspector]
	public BaseCharacter Owner;
	
	public bool ShowDialogMenu;
	public bool DisablePlayerMovementOnAlternate;
	public bool DisablePlayerMovement = true;
	
	public List<DialogEvent> Events = new List<DialogEvent>();
	public List<DialogEvent> AlternateEvents = new List<DialogEvent>();
	
	/// <summary>
	/// Appends and does not clear: the owner slides in on the right without waiting, then the
	/// player slides in on the left, waiting 0.2 s or a button.
	/// </summary>
	public void CreateDefaultEntryEvents(){
		DialogEvent dialogEvent = new DialogEvent();
		dialogEvent.Direction = DialogEventTextDirection.Right;
		dialogEvent.Type = DialogEventType.MoveIn;
		dialogEvent.CharacterType = DialogCharacterType.Owner;
		dialogEvent.DurationType = DialogDurationType.DoNotWait;
		Events.Add(dialogEvent);
		
		//PLAYER
		dialogEvent = new DialogEvent();
		dialogEvent.Direction = DialogEventTextDirection.Left;
		dialogEvent.Type = DialogEventType.MoveIn;
		dialogEvent.CharacterType = DialogCharacterType.Player;
		dialogEvent.DurationType = DialogDurationType.WaitForSecondsOrButton;
		dialogEvent.Duration = 0.2f;
		Events.Add(dialogEvent);
	}
	
	/// <summary>
	/// Made for scene playback, with no menu and free player movement. Text must not be null, and
	/// the duration is 0.15 s per character, so 20 characters give 3 s.
	/// </summary>
	public static DialogObject CreateSingleSentenceObject(BaseCharacter owner, string text){
		DialogObject dialog = ScriptableObject.CreateInstance<DialogObject>();
		
		dialog.DisablePlayerMovement = false;
		dialog.ShowDialogMenu = false;
		dialog.Owner = owner;
		DialogEvent dialogEvent = new DialogEvent();
		dialogEvent.Type = DialogEventType.Text;
		dialogEvent.BackgroundColor = Color.white;
		dialogEvent.CharacterType = DialogCharacterType.Owner;
		dialogEvent.Direction = DialogEventTextDirection.Right;
		dialogEvent.LanguageTextOverride = text;
		dialogEvent.Duration = text.Length * 0.15f;
		
		dialog.Events.Add(dialogEvent);
		
		return dialog;
	}
	
	/// <summary>
	/// Sums Duration over Events only, for every event type, and ignores AlternateEvents and
	/// SpeechBubbleDuration.
	/// </summary>
	public float GetTotalDuration(){
		float duration = 0;
		
		foreach(DialogEvent dialogEvent in Events){
			duration += dialogEvent.Duration;
		}
		
		return duration;
	}
}
