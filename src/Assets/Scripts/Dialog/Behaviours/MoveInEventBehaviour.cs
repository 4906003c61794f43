using UnityEngine;

// Moves a copy of a character's figure into the dialog view, on the side of the event's direction.
public class MoveInEventBehaviour : BaseEventBehaviour {
	
	public MoveInEventBehaviour(DialogEvent dialogEvent, BaseFeeder feeder) : base(dialogEvent, feeder) {
	}
	
	public override void Start() {
		GameObject figure = GetFigure();
		if(figure == null) {
			Debug.LogWarning("Dialog: no character to move in for " + DialogEvent.CharacterType);
			return;
		}
		
		Dialog.MoveCharacterIn(GetPosition(), figure);
	}
	
	private DialogCharacterPositions GetPosition() {
		if(DialogEvent.Direction == DialogEventTextDirection.Left) {
			return DialogCharacterPositions.Left;
		}
		if(DialogEvent.Direction == DialogEventTextDirection.Right) {
			return DialogCharacterPositions.Right;
		}
		return DialogEvent.CharacterType == DialogCharacterType.Player ? DialogCharacterPositions.Left : DialogCharacterPositions.Right;
	}
	
	// the visuals of the character (the part that is copied into the dialog view)
	private GameObject GetFigure() {
		BaseCharacter character = null;
		GameObject explicitCharacter = DialogEvent.Character;
		
		switch(DialogEvent.CharacterType) {
		case DialogCharacterType.Player:
			character = Control.GetPlayer();
			explicitCharacter = null;
			break;
		case DialogCharacterType.Custom:
			character = Control.GetStoryteller().CurrentChapter.GetCharacterFromIdString(DialogEvent.CustomCharacterLanguageId);
			break;
		default:
			if(Feeder != null) {
				character = Feeder.GetOwner();
			}
			break;
		}
		
		if(explicitCharacter != null && (character == null || DialogEvent.CharacterType == DialogCharacterType.Owner)) {
			BaseCharacter explicitBaseCharacter = explicitCharacter.GetComponent<BaseCharacter>();
			if(explicitBaseCharacter == null) {
				return explicitCharacter;
			}
			character = explicitBaseCharacter;
		}
		
		if(character == null) {
			return null;
		}
		return character.GetVisuals();
	}
	
	public override float GetGuiHeight() {
		return 0;
	}
	
	public override void Draw(float heightOffset, int eventPosition) {
		// the figure is a 3D object in front of the dialog camera: nothing to draw in the GUI
	}
	
	public override void DrawInspector(DialogObject dialog) {
		DrawCharacterType(dialog);
		DrawDirection(dialog, "Side");
		DrawDuration(dialog);
	}
}
