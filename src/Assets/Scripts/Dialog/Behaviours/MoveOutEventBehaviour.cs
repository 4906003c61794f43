using UnityEngine;

// Moves the figure on the side of the event's direction out of the dialog view.
public class MoveOutEventBehaviour : BaseEventBehaviour {
	
	public MoveOutEventBehaviour(DialogEvent dialogEvent, BaseFeeder feeder) : base(dialogEvent, feeder) {
	}
	
	public override void Start() {
		if(DialogEvent.Direction == DialogEventTextDirection.Left) {
			Dialog.MoveCharacterOut(DialogCharacterPositions.Left);
		} else {
			Dialog.MoveCharacterOut(DialogCharacterPositions.Right);
		}
	}
	
	public override float GetGuiHeight() {
		return 0;
	}
	
	public override void Draw(float heightOffset, int eventPosition) {
		// the figure is a 3D object in front of the dialog camera: nothing to draw in the GUI
	}
	
	public override void DrawInspector(DialogObject dialog) {
		DrawDirection(dialog, "Side");
		DrawDuration(dialog);
	}
}
