/*
 * Moves a character along a grid path from AStar toward a target kept on the y = 0 plane. The path
 * is computed lazily on the first Perform. Each later call steps toward the current waypoint and
 * advances PathIndex on arrival, recomputing the path if the next waypoint is blocked for the
 * owner's weight. When the path runs out, a player left more than 0.3 from the target gets a
 * no-path speech popup. PerformCleanup only finishes the step to the current waypoint, and
 * serialization keeps just the target.
 */
using UnityEngine;

public class GotoTask : BaseTask {
	/// <summary>
	/// Both constructors zero its y, so distance checks against it use the ground plane.
	/// </summary>
	private Vector3 TargetPosition;
	/// <summary>
	/// Null until the first Perform or cleanup check; PathIndex indexes into it and starts at 0.
	/// </summary>
	private IntVector2[] CurrentPath;
	private int PathIndex;
	private bool DebugPath;
	
	public GotoTask (Vector3 targetPosition, BaseCharacter owner, bool createMarker=false, bool debugPath=false) 
	: base("Goto", "Goto", owner, null) {
		TargetPosition = targetPosition;
		TargetPosition.y = 0;
		CurrentPath = null;
		DebugPath = debugPath;
		
		if(createMarker)
			CreateMarker(TargetPosition);
	}
	
	public GotoTask (float x, float z, BaseCharacter owner, bool createMarker=false, bool debugPath=false) 
	: base("Goto", "Goto", owner, null) {
		TargetPosition = new Vector3(x, 0, z);
		TargetPosition.y = 0;
		CurrentPath = null;
		DebugPath = debugPath;
		
		if(createMarker)
			CreateMarker(TargetPosition);
	}
	
	public override bool IsInvisible () {
		return (Icon == null);
	}
	
	public IntVector2[] GetPath() {
		return CurrentPath;
	}
	
	public override void Perform (float timePassed) {
		if(CurrentPath == null)
			CalculatePath();
			
		// An empty path finishes at once without OnPathFinished, so no popup is shown.
		if(CurrentPath.Length == 0) {
			MarkFinished();
			return;
		}
		
		if(PathIndex >= CurrentPath.Length) {
			OnPathFinished();
			return;
		}
		
		Vector3 gotoPosition = GetGotoPosition();
		
		// Facing is only updated beyond 0.1 so the character does not spin while almost on the
		// waypoint.
		if(Vector3.Distance(gotoPosition, Owner.transform.position) > 0.1f)
			Owner.LookAt(gotoPosition);

		// Exact equality works because MoveTowards lands exactly on the target once the step
		// covers the remaining distance; for example, 0.05 left with speed 2 and deltaTime 0.033
		// gives a 0.066 step.
		if(Owner.transform.position != gotoPosition) {
			if(Owner.GetLastAnimationPlayed() != "run")
				Owner.PlayAnimation("run", 0.1f);
			Owner.transform.position = Vector3.MoveTowards(Owner.transform.position, gotoPosition, Owner.GetWalkingSpeed() * GameState.deltaTime);
		}
		else {
			PathIndex++;
			// A blocked next waypoint triggers a fresh path from the current position, restarting
			// at index 0 and notifying the owner.
			if(PathIndex == CurrentPath.Length)
				OnPathFinished();
			else if(AStar.Instance.IsPositionBlocked(GetGotoPosition(), Owner.GetCharacterWeight())) {
				Debug.Log("Hai");
				CalculatePath();
				PathIndex = 0;
				Owner.OnRecalculatedPath();
			}
		}
	}
	
	private void CalculatePath() {
		CurrentPath = AStar.GetPath(Owner.transform.position, TargetPosition, Owner.GetCharacterWeight(), DebugPath);
	}

	/// <summary>
	/// Grid cell x and y map to world x and z.
	/// </summary>
	private Vector3 GetGotoPosition() {
		return (new Vector3(CurrentPath[PathIndex].x, 0, CurrentPath[PathIndex].y));
	}
	
	private void OnPathFinished() {
		Vector3 ownerPos = Owner.transform.position;
		ownerPos.y = 0;
		// The distance is measured with the owner's y zeroed; the popup is only for the player,
		// and the task finishes either way.
		if(Vector3.Distance(ownerPos, TargetPosition) > 0.3f)
			if(Owner == Control.GetPlayer()) {
				Debug.Log("Is at: " + Owner.transform.position + " - Target: " + TargetPosition + " - Distance: " + Vector3.Distance(Owner.transform.position, TargetPosition));
				Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.NoPath, Owner.gameObject);
			}
		
		MarkFinished();
	}
	
	public override void PerformCleanup () {
		// With no path or an index past its end there is nothing to complete; otherwise the owner
		// keeps moving until it stands exactly on the current waypoint.
		if(CurrentPath == null || CurrentPath.Length <= PathIndex) {
			MarkFinished();
			return;
		}
		
		Vector3 gotoPosition = new Vector3(CurrentPath[PathIndex].x, 0, CurrentPath[PathIndex].y);
		if(Owner.transform.position != gotoPosition)
			Owner.transform.position = Vector3.MoveTowards(Owner.transform.position, gotoPosition, Owner.GetWalkingSpeed() * GameState.deltaTime);
		else {
			RotateTowardsBottom();
			MarkFinished();
		}
	}
	
	private void RotateTowardsBottom() {
	}
	
	public Vector3 GetTargetPosition () {
		return TargetPosition;
	}
	
	public override void UpdateEstimatedStates (ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount) {
		estimatedPosition = GetTargetPosition();
	}

	public override void OnTaskStarted () {
		Vector3 ownerPos = Helper.GetGridPosition(Owner.transform.position);
		Vector3 targetPositionGrid = Helper.GetGridPosition(TargetPosition);
		// Only grid x and z are compared, so a target in the owner's own cell finishes without
		// running.
		if(ownerPos.x == targetPositionGrid.x && ownerPos.z == targetPositionGrid.z) {
			MarkFinished();
			return;
		}
		
		if((Owner.GetAnimatedObject().animation["run"] != null)) {
			// Run animation speed scales with walking speed, so WalkingSpeed 3 against
			// BaseRunningSpeed 6 plays it at half speed.
			Owner.GetAnimatedObject().animation["run"].speed = Owner.WalkingSpeed / Owner.BaseRunningSpeed;
			Owner.PlayAnimation("run", 0.1f);
		}
	}
	
	public override void OnTaskFinished () {
		Owner.ReturnToIdleDelayedIfNotRunning(4);
	}
	
	public override bool IsEqual (BaseTask other) {
		// Uses Unity's Vector3 ==, which compares approximately.
		return (other.GetType() == typeof(GotoTask)) && ((other as GotoTask).GetTargetPosition() == GetTargetPosition());
	}
	
	/// <summary>
	/// Only the target is written; path and index are rebuilt by Perform after loading.
	/// </summary>
	protected override void OnSerialize (SerializerBaseWriter writer) {
		writer.Write("TargetPosition", TargetPosition);
	}
	
	public static BaseTask CreateDeserialized(SerializerBaseReader reader, int version, BaseCharacter owner, bool createMarker) {
		// Returns null when no TargetPosition entry follows in the reader.
		bool validSerializationClass = reader.ReadToFollowing("TargetPosition");
		if(!validSerializationClass)
			return null;

		Vector3 targetPosition = reader.ReadVector();
		return new GotoTask(targetPosition, owner, createMarker);
	}
}
