/*
 * Runs two kinds of dialog: menu dialogs, which freeze game time, switch to a dialog camera and
 * step through events pulled from a feeder, and scene dialogs, which show their text lines as
 * speech popups in a coroutine while play goes on. The Start overloads and StartTrade set the
 * shared Feeder, and menu dialogs then go through InitDialog, which fetches the first event.
 * Update advances whenever the current event's behaviour reports finished, and NextEvent calls
 * Finish once the feeder runs out. Finish fades out, slides the characters off, and after FadeTime
 * disables the camera and destroys the characters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DialogControl : MonoBehaviour
{
	/// <summary>
	/// Seconds for the background fade and the character slides, and also the Invoke delay in
	/// Finish, so cleanup lands about when those animations end.
	/// </summary>
	private const float FadeTime = 0.125f;
	public Camera DialogCamera;
	public Camera MainCamera;
	
	/// <summary>
	/// Event source of the active dialog, where null means no dialog. SceneDialogRoutine copies it
	/// when it starts, because a later Start call can replace this field.
	/// </summary>
	private BaseFeeder Feeder;
	private GameObject DialogFadeOutBackgroundObject;
	
	/// <summary>
	/// Set when a scene dialog that is already running is started again, and its routine treats it
	/// as a skip of the current line.
	/// </summary>
	private DialogObject SkipSceneDialogToNextEvent;
	/// <summary>
	/// Events shown so far, oldest first, and the last entry is the current event.
	/// </summary>
	private List<DialogEvent> DialogEvents = new List<DialogEvent>();
	private float CurrentEventTime;
	/// <summary>
	/// One slot per DialogCharacterPositions value, indexed by the enum cast to int.
	/// </summary>
	private GameObject[] Characters;
	
	/// <summary>
	/// Running scene-dialog coroutines keyed by dialog, and an entry is removed when its routine
	/// ends or StopAllSceneDialogs runs.
	/// </summary>
	private Dictionary<DialogObject, CoroutineBase> SceneDialogs = new Dictionary<DialogObject, CoroutineBase>();
	
	void Start()
	{	
		// Disabling the component stops Unity from calling Update and OnGUI.
		if (DialogCamera == null){
			Debug.LogError("Dialog Camera not set");
			enabled = false;
		}
		
		if (MainCamera == null){
			Debug.LogError("Main Camera not set");
			enabled = false;
		}
		
		Characters = new GameObject[(int)DialogCharacterPositions.Count];
		
		// Needs a child named FadeOutPlane under the dialog camera, and FadeBlurRoutine animates
		// its material alpha.
		DialogFadeOutBackgroundObject = DialogCamera.transform.Find("FadeOutPlane").gameObject;
	}
	
	void Update(){
		if (Feeder != null){
			Feeder.Update();
		}
				
		if (GameState.Mode == GameMode.Dialog){
			// NextEvent resets this to 0, so IsEventFinished gets the time since the current event
			// started.
			CurrentEventTime += Time.deltaTime;
			
			if (GetCurrentEvent() == null || GetCurrentEvent().GetBehaviour().IsEventFinished(CurrentEventTime)){
				NextEvent();
			}
		}
	}
	
	public DialogEvent GetCurrentEvent(){
		if (DialogEvents.Count == 0){
			return null;
		}
		
		return DialogEvents[DialogEvents.Count - 1];
	}
	
	
	void OnGUI(){
		if (GameState.Mode != GameMode.Dialog){
			return;
		}
		
		// Offsets are built newest first: the newest event gets 0, and each older one gets the
		// summed heights of the newer ones. With heights 20, 30 and 40 from oldest to newest, the
		// offsets are 70, 40 and 0.
		List<float> heightOffsets = new List<float>();
		float heightOffset = 0;
		
		for (int i = DialogEvents.Count - 1; i >= 0; i--){
			heightOffsets.Add(heightOffset);
			heightOffset += DialogEvents[i].GetBehaviour().GetGuiHeight();
		}
		
		for (int i = 0; i < DialogEvents.Count; i++){
			// The second argument is age, where 0 means the newest and Count-1 the oldest.
			DialogEvents[i].GetBehaviour().Draw(heightOffsets[DialogEvents.Count - 1 - i], DialogEvents.Count - i - 1);
		}
	}
	
	private void NextEvent(){
		// Ends the dialog when there is no feeder or the feeder has no more events.
		if (Feeder == null || Feeder.IsFinished()){
			Finish();
			return;
		}
		
		CurrentEventTime = 0;
		
		DialogEvent nextEvent = Feeder.GetNextEvent();
		
		// The event is added first, so it is already the list's last entry when OnStart runs.
		DialogEvents.Add(nextEvent);
		nextEvent.OnStart();
	}
	
	public void Start(DialogObject dialog, BaseCharacter owner){
		dialog.Owner = owner;
		
		Feeder = new DialogObjectFeeder(dialog);
		
		if (dialog.ShowDialogMenu == true){
			InitDialog();
		} else {
            // A second start of a running scene dialog does not restart it; it only skips the
            // current line.
            if (SceneDialogs.ContainsKey(dialog))
            {
                SkipSceneDialogToNextEvent = dialog;
            }
            else
            {
                CoroutineBase routine = CM.Start(SceneDialogRoutine(dialog));
                SceneDialogs.Add(dialog, routine);
            }
		}
	}
	
	private IEnumerable SceneDialogRoutine(DialogObject dialog){

		List<DialogEvent> events = dialog.Events;
		
		// Alternate events are used only when some exist and the current chapter reports this
		// dialog already started.
		if (dialog.AlternateEvents.Count > 0 && Control.GetStoryteller().CurrentChapter.IsDialogStarted(dialog)){
			events = dialog.AlternateEvents;
		}
		
		BaseFeeder feeder = Feeder;
		feeder.OnStarted();
	
		// Used below to ignore a first skip within one second of the previous line change.
		float LastDialogSwitchTime = GameState.Time;
		
		foreach (DialogEvent dialogEvent in events){
			// Only text events with a positive duration are shown; other event types are passed
			// over here.
			if (dialogEvent.Type == DialogEventType.Text && dialogEvent.Duration > 0){
				dialogEvent.LanguageText = "<THIS TEXT SHOULD NOT BE DISPLAYED. IF IT IS, SOMETHING WENT TERRIBLY WRONG :)>";
				
				// Override text, such as the text set by CreateSingleSentenceObject, takes
				// precedence over the localized lookup.
				if (!string.IsNullOrEmpty(dialogEvent.LanguageTextOverride)){
					dialogEvent.LanguageText = dialogEvent.LanguageTextOverride;
				} else {
                    dialogEvent.LanguageText = Language.Get(dialogEvent.LanguageId);
                }
									
				// The speaker defaults to the owner: Left means the player, and Custom looks up a
				// chapter character by id, keeping the owner if none is found.
				GameObject dialogEventOwner = dialog.Owner.gameObject;
				
				if (dialogEvent.Direction == DialogEventTextDirection.Left){
					dialogEventOwner = Control.GetPlayer().gameObject;
				} else if (dialogEvent.Direction == DialogEventTextDirection.Custom){
					if (Control.GetStoryteller().CurrentChapter.GetCharacterFromIdString(dialogEvent.CustomCharacterLanguageId) != null){
						dialogEventOwner = Control.GetStoryteller().CurrentChapter.GetCharacterFromIdString(dialogEvent.CustomCharacterLanguageId).gameObject;
					}
				}
		
				float duration = dialogEvent.Duration;
				
				// -1 means no separate bubble duration. Only the popup uses this value, and the
				// wait loop below uses Duration.
				if (dialogEvent.SpeechBubbleDuration != -1){
					duration = dialogEvent.SpeechBubbleDuration;
				}
				
				if (dialogEvent.DurationType == DialogDurationType.WaitForButton){
					Control.GetSpeechPopup().ShowText(dialogEvent.LanguageText, dialogEventOwner, true, dialogEvent.IsImportant);
				} else {
					Control.GetSpeechPopup().ShowText(dialogEvent.LanguageText, dialogEventOwner, duration, dialogEvent.IsImportant);
				}
				
				float time = GameState.Time;
				
				bool isDurationReached = false;
				bool isEventSkipped = false;
				
				int skipCounter = 0;
				
				// The wait times out only for WaitForSecondsOrButton, and every other duration
				// type waits for a skip.
				while(!isDurationReached && !isEventSkipped){
					isDurationReached = GameState.Time > time + dialogEvent.Duration && dialogEvent.DurationType == DialogDurationType.WaitForSecondsOrButton;
				
					isEventSkipped = Input.GetKeyDown(KeyCode.Space) || SkipSceneDialogToNextEvent == dialog;
					
					// Mouse clicks count as a skip only when the feeder disables player movement
					// or the game is in cutscene mode.
					if ((feeder as DialogObjectFeeder).GetDisablePlayerMovement() || GameState.Mode == GameMode.Cutscene){
						if (!isEventSkipped){
							isEventSkipped = Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1);
						}
					}
					
					if (isEventSkipped){
						skipCounter++;
						
						// Example: the last line changed at t=10 and Space is pressed at 10.4, so
						// the counter becomes 1 and the skip is cancelled. A second skip before 11
						// reaches a count of 2 and goes through.
						if (LastDialogSwitchTime + 1 > GameState.Time && skipCounter < 2 && dialogEvent.DurationType == DialogDurationType.WaitForSecondsOrButton){
							isEventSkipped = false;
						}
					}					
					
					yield return null;
				}
												
				Control.GetSpeechPopup().HideAllText(dialogEventOwner);	
				LastDialogSwitchTime = GameState.Time;
				
				if (isEventSkipped){
					// Cleared so that a repeated start skips exactly one line.
					if (SkipSceneDialogToNextEvent == dialog){
						SkipSceneDialogToNextEvent = null;
					}
					
					yield return null;
					yield return null;
				}
			}
		}
		
		Control.GetSpeechPopup().HideAllText(dialog.Owner.gameObject);
		
		if (feeder != null){
			feeder.OnFinished();
			feeder = null;
		}
		
		// Removing the entry lets a later Start of the same dialog run it again from the
		// beginning.
		SceneDialogs.Remove(dialog);
	}
	
	public void StopAllSceneDialogs(){
		foreach(KeyValuePair<DialogObject, CoroutineBase> sceneDialog in SceneDialogs){
			if (sceneDialog.Value != null){
				sceneDialog.Value.Destroy();
			}
		}
		
		SceneDialogs.Clear();
	}
	
	public void StartTrade(BaseCharacter owner){
		Feeder = new CustomerFeeder(owner);
		
		InitDialog();
	}
	
	public void Start(BaseFeeder feeder){
		Feeder = feeder;
		
		InitDialog();
	}
	
	/// <summary>
	/// Time is frozen and the mode set before the first event is fetched into a freshly cleared
	/// list.
	/// </summary>
	private void InitDialog(){
		Feeder.OnStarted();
		
		GotoDialogCamera();
		
		GameState.SetTimeScale(0);
		
		GameState.Mode = GameMode.Dialog;
		DialogEvents.Clear();
		
		NextEvent();
	}
	
	private void GotoDialogCamera(){
		// Cancels the DisableDialogCamera and DeleteCharacters calls still pending from an earlier
		// Finish, so they cannot hit this new dialog.
		CancelInvoke();
		DialogCamera.camera.enabled = true;
		
		// The target of 0.5 gives an alpha of 0.45, because the routine scales it by 0.9.
		StartCoroutine(FadeBlurRoutine(0, 0.5f));
	}
	
	private IEnumerator FadeBlurRoutine(float start, float target, bool disableAfter = false){
		float time = 0;
		float duration = FadeTime;
		
		while(time < duration){
			time += Time.deltaTime;
			// Example: fading from 1 to 0, halfway through gives lerp 0.5 times 0.9, an alpha of
			// 0.45. Mathf.Lerp clamps the overshoot on the last frame.
			DialogFadeOutBackgroundObject.renderer.material.color = new Color(Color.black.r, Color.black.g, Color.black.b, (Mathf.Lerp(start, target, time / duration)) * 0.9f);
			yield return null;
		}
	}
	
	public bool IsFinished(){
		if (Feeder == null){
			return true;	
		}
		
		return Feeder.IsFinished();
	}
	
	public void Finish(){
		Invoke("DisableDialogCamera", FadeTime);
		StartCoroutine(FadeBlurRoutine(1, 0, true));
		
		for (int i = 0; i < (int)DialogCharacterPositions.Count; i++){
			// Empty slots pass null, and MoveCharacterRoutine then exits at once.
			StartCoroutine(MoveCharacterRoutine(Characters[i], GetOutsideOfCameraCharacterPosition((DialogCharacterPositions)i)));
		}
		
		Invoke("DeleteCharacters", FadeTime);
		
		GameState.SetTimeScale(1);
		GameState.Mode = GameMode.Action;
		
		GameState.MouseDownUsed();
		
		// Feeder is cleared before OnFinished, so during that call IsFinished reports true and
		// GetOwner returns null.
		BaseFeeder feeder = Feeder;
		Feeder = null;
		
		DialogEvents.Clear();
		if (feeder != null){
			feeder.OnFinished();
		}
	}
	
	private void DeleteCharacters(){
		for (int i = 0; i < (int)DialogCharacterPositions.Count; i++){
			if (Characters[i] != null){
				Destroy(Characters[i]);
			}
		}
	}
	
	private void DisableDialogCamera(){
		DialogCamera.camera.enabled = false;
	}
	
	/// <summary>
	/// Off-screen spots are at x = ±5 and on-screen spots at ±2.9, with the same y and z, so
	/// characters slide sideways in dialog-camera space.
	/// </summary>
	private Vector3 GetOutsideOfCameraCharacterPosition(DialogCharacterPositions position){
		if (position == DialogCharacterPositions.Left){
			return new Vector3(-5, -2.7f, 3.6f);	
		} else {
			return new Vector3(5, -2.7f, 3.6f);
		}
	}
	
	private Vector3 GetCharacterPosition(DialogCharacterPositions position){
		float offset = 2.9f;

        if (position == DialogCharacterPositions.Left)
        {
            return new Vector3(-offset, -2.7f, 3.6f);
		} else {
            return new Vector3(offset, -2.7f, 3.6f);
		}
	}
	
	private Quaternion GetCharacterRotation(DialogCharacterPositions position){
		if (position == DialogCharacterPositions.Left){
			return Quaternion.Euler(11, 90, 354);	
		} else {
			return Quaternion.Euler(11, 270, 6);
		}
	}

    public BaseCharacter GetOwner()
    {
        if (Feeder == null)
        {
            return null;
        }

        return Feeder.GetOwner();
    }

	/// <summary>
	/// The prefab must have an Attachments component and a child Animation with an "idle" clip. Any
	/// character already in the slot is destroyed first.
	/// </summary>
	public void MoveCharacterIn(DialogCharacterPositions position, GameObject parent){
		if (parent == null){
		    Debug.LogError("Cannot move in a null character");
			return;	
		}
		
		if (Characters[(int)position] != null){
			Destroy(Characters[(int)position]);
		}
		
		DebugUtil.Log(DebugType.Dialog);
		
		Characters[(int)position] = (GameObject) Instantiate(parent);		
		Characters[(int)position].GetComponent<Attachments>().enabled = false;
		
		Characters[(int)position].GetComponentInChildren<Animation>().Play("idle");
		
		// Parented to the dialog camera, so every position set below is relative to that camera.
		Characters[(int)position].transform.parent = DialogCamera.transform;
		Characters[(int)position].transform.localPosition = GetOutsideOfCameraCharacterPosition(position);
		Characters[(int)position].transform.localRotation = GetCharacterRotation(position);
		
		StartCoroutine(MoveCharacterRoutine(Characters[(int)position], GetCharacterPosition(position)));
	}
	
	private IEnumerator MoveCharacterRoutine(GameObject character, Vector3 targetPosition){
		if (character == null){
			yield break;	
		}
		
		float time = 0;
		float duration = FadeTime;
		
		Vector3 startPosition = character.transform.localPosition;
		
		// Unity's null check is true for destroyed objects, so the slide stops if DeleteCharacters
		// or MoveCharacterIn removes the character mid-move.
		while(time < duration && character != null){
			time += Time.deltaTime;
			
			if (character != null){
				character.transform.localPosition = Vector3.Lerp(startPosition, targetPosition, time / duration);
			}
			
			yield return null;
		}
		
		if (character != null){
			character.transform.localPosition = targetPosition;
		}
	}
	
	/// <summary>
	/// The character stays in its slot and is only moved off-screen.
	/// </summary>
	public void MoveCharacterOut(DialogCharacterPositions position){
		StartCoroutine(MoveCharacterRoutine(Characters[(int)position], GetOutsideOfCameraCharacterPosition(position)));
	}
	
	
	public int GetNumberOfEvents(){
		return DialogEvents.Count;
	}
	
	public DialogEvent GetEvent(int index){
		return DialogEvents[index];
	}
	
	/// <summary>
	/// Unlike GetCurrentEvent, this needs a non-empty list.
	/// </summary>
	public DialogEvent GetLastEvent(){
		return DialogEvents[DialogEvents.Count - 1];
	}
}
