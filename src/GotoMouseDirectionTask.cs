/*
 * Steers a character one grid step at a time toward the point where the mouse ray meets the ground
 * plane, for as long as the left mouse button stays held. Each Perform call moves toward
 * GotoPosition. When the character sits exactly on it, GetNewGotoPosition picks the next step from
 * the current mouse point. Once the button is seen released, findNewPosition turns off for good,
 * so the current step is completed and the task finishes. OnTaskStarted sets
 * GameState.IsGoingInMouseDirection and the camera snap, and OnTaskFinished and OnTaskAborted
 * clear both.
 */
using UnityEngine;

public class GotoMouseDirectionTask : BaseTask {
	
	private Vector3 GotoPosition;
	/// <summary>
	/// Starts true and is only ever set to false, so a released button ends the walk even if the
	/// button is pressed again later.
	/// </summary>
	private bool	findNewPosition = true;
	
	public GotoMouseDirectionTask (BaseCharacter owner) : base("Goto", "Goto", owner, null) {
		// Starting at the owner's own position makes the first Perform call pick a step
		// immediately.
		GotoPosition = owner.transform.position;
	}
	
	public override void Perform (float timePassed) {
		// Facing is skipped within 0.1 units, including when no new step was found and
		// GotoPosition is the current position.
		if(Vector3.Distance(GotoPosition, Owner.transform.position) > 0.1f)
			Owner.LookAt(GotoPosition);
			
		if(Owner.transform.position != GotoPosition) {
			// MoveTowards never overshoots and lands exactly on the target, which the equality
			// test above relies on. For example, at speed 4 and deltaTime 0.02, each call covers
			// 0.08, so a 1-unit step arrives on the 13th call.
			Owner.transform.position = Vector3.MoveTowards(Owner.transform.position, GotoPosition, Owner.GetWalkingSpeed() * GameState.deltaTime);
		}
		else if(findNewPosition)
			GotoPosition = GetNewGotoPosition();
		else
			MarkFinished();
		
		
		if(!Input.GetMouseButton(0))
			findNewPosition = false;
	}
	
	/// <summary>
	/// Accepts cells whose blocking type is NotBlocked or IsHole. For a diagonal move it also
	/// requires the points offset from the owner along x alone and along z alone to be unblocked,
	/// so the character cannot squeeze past a blocked corner.
	/// </summary>
	private bool IsPositionFree(Vector3 position) {
		Vector3 offset = position - Owner.transform.position;
		offset.Normalize();
		bool isFree = (AStar.Instance.GetBlockingType(position) == AStar.BlockingType.NotBlocked || AStar.Instance.GetBlockingType(position) == AStar.BlockingType.IsHole);
		bool corner = (offset.x != 0 && offset.z != 0);
		
		if(corner && isFree) {
			Vector3 xPos = Owner.transform.position + new Vector3(offset.x, 0, 0);
			Vector3 zPos = Owner.transform.position + new Vector3(0, 0, offset.z);
			isFree = !AStar.Instance.IsPositionBlocked(xPos) && !AStar.Instance.IsPositionBlocked(zPos);
		}

		return isFree;
	}
	
	private Vector3 GetNewGotoPosition() {
		// Within 1.5 units of the mouse point the character idles in place, and the next call asks
		// again.
		Vector3 dirToMouse = GetTerrainHitPoint() - Owner.transform.position;
		
		if(dirToMouse.magnitude < 1.5f) {
			Owner.PlayAnimation("idle", 0.1f);
			return Owner.transform.position;
		}
		
		Owner.PlayAnimation("run", 0.1f);
		
		dirToMouse.Normalize();
		Vector3 idealPosition = Helper.GetGridPosition(Owner.transform.position + dirToMouse);
		
		Vector3 idealOffset = idealPosition - Owner.transform.position;
		idealOffset.Normalize();
		// Records whether the straight-ahead step is diagonal. Both fallback branches below use
		// this value.
		bool isCorner = (idealOffset.x != 0 && idealOffset.z != 0);
		if(IsPositionFree(idealPosition)) { return idealPosition; }
		

		// Check dir 90 degrees rotated
		Vector3 rotatedAxis = Quaternion.Euler(0f, 90f, 0f) * dirToMouse;
		Vector3 rotatedCenterDirection = Quaternion.Euler(0f, 45f, 0f) * dirToMouse;
		idealPosition = Helper.GetGridPosition(Owner.transform.position + rotatedAxis);
		Vector3 diagonalPosition = Helper.GetGridPosition(Owner.transform.position + rotatedCenterDirection);
		bool canWalkIfCorner = !AStar.Instance.IsPositionBlocked(diagonalPosition);
		// When the straight step was diagonal, an unblocked cell at 45 degrees is taken. Otherwise
		// the 90-degree cell is used, but only while that 45-degree cell is also unblocked.
		if(isCorner && canWalkIfCorner) { return diagonalPosition; }
		if(IsPositionFree(idealPosition) && canWalkIfCorner) { return idealPosition; }
		
		
		
		// Check dir 90 degrees rotated
		rotatedAxis = Quaternion.Euler(0f, -90f, 0f) * dirToMouse;
		rotatedCenterDirection = Quaternion.Euler(0f, -45f, 0f) * dirToMouse;
		idealPosition = Helper.GetGridPosition(Owner.transform.position + rotatedAxis);
		diagonalPosition = Helper.GetGridPosition(Owner.transform.position + rotatedCenterDirection);
		canWalkIfCorner = !AStar.Instance.IsPositionBlocked(diagonalPosition);
		// Same test mirrored to the other side, at -45 and -90 degrees.
		if(isCorner && canWalkIfCorner) { return diagonalPosition; }
		if(IsPositionFree(idealPosition) && canWalkIfCorner) { return idealPosition; }
		
		// With every candidate refused, the character idles and keeps its position. Because
		// findNewPosition is still set, the search runs again on the next call.
		Owner.PlayAnimation("idle", 0.1f);
		return Owner.transform.position;
	}
	
	private Vector3 GetTerrainHitPoint() {
		// Intersects the camera's mouse ray with the horizontal plane through y = 0. A ray that
		// misses it yields a point at positive infinity on x.
		Plane p = new Plane(Vector3.up, 0);
		Ray ray = Control.GetCurrentCamera().ScreenPointToRay(Input.mousePosition);
		float distance = 0.0f;

		if(p.Raycast(ray, out distance))
			return ray.origin + ray.direction * distance;
		else
			return new Vector3(float.PositiveInfinity, 0, 0);
	}
	
	/// <summary>
	/// Finishes any step in progress so the character stops on its chosen cell rather than between
	/// cells.
	/// </summary>
	public override void PerformCleanup () {
		if(Owner.transform.position != GotoPosition)
			Owner.transform.position = Vector3.MoveTowards(Owner.transform.position, GotoPosition, Owner.GetWalkingSpeed() * GameState.deltaTime);
		else
			MarkFinished();
	}
	
	/// <summary>
	/// The destination depends on live mouse input, so the estimates are left as passed in.
	/// </summary>
	public override void UpdateEstimatedStates (ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount) { }
	
	public override void OnTaskAborted () {
		GameState.IsGoingInMouseDirection = false;
		Control.GetCameraControls().SetSnapToObject(null);
	}
	
	public override void OnTaskStarted () {
		GameState.IsGoingInMouseDirection = true;
		if((Owner.GetAnimatedObject().animation["run"] != null)) {
			Owner.GetAnimatedObject().animation["run"].speed = Owner.WalkingSpeed / Owner.BaseRunningSpeed;
			Owner.PlayAnimation("run", 0.1f);
		}
		
		Control.GetCameraControls().SetSnapToObject(Control.GetPlayer().gameObject);
	}
	
	public override void OnTaskFinished () {
		GameState.IsGoingInMouseDirection = false;
		Owner.ReturnToIdleDelayedIfNotRunning(4);
		Control.GetCameraControls().SetSnapToObject(null);
	}
	
	public override bool IsEqual (BaseTask other) {
		// Any two instances count as equal, whatever their owners.
		return (other.GetType() == typeof(GotoMouseDirectionTask));
	}
}
