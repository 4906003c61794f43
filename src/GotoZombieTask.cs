using UnityEngine;
using System.Collections;

/// <summary>
/// Chases a character by running a coroutine, started in the constructor, that retargets a child
/// GotoTask each frame the zombie's grid cell changes. It stops once the owner's fighting opponent
/// is the zombie, then hides the marker and finishes the task. OnTaskStarted destroys the coroutine
/// if it is still running, and Perform finishes immediately.
/// </summary>
public class GotoZombieTask : BaseTask {
	
	private BaseCharacter Zombie;
	/// <summary>
	/// Starts as the zero vector; a child is only added when the zombie's grid position differs
	/// from this.
	/// </summary>
	private Vector3 LastZombiePosition;
	
	private CoroutineBase AddChildGotoTasks;
	
	public GotoZombieTask (BaseCharacter zombie, BaseCharacter owner, bool createMarker=false) : base("Goto Zombie", "Fight", owner, null) {
		Zombie = zombie;
		
		if(createMarker)
			CreateMarker(Zombie.transform, new Vector3(0.0f, 3.1f, 0.0f));
		
		AddChildGotoTasks = CM.Start(AddChildGotoTasksRoutine());
	}
	
	private IEnumerable AddChildGotoTasksRoutine() {
		while(Owner.GetFightingOpponent() != Zombie) {
			AddChildGotoTask();

			yield return null;
		}
		
		SetMarkerVisibility(false);
		MarkFinished();
	}
	
	private void AddChildGotoTask() {
		if(Zombie == null)
			return;
		
		Vector3 zombieGridPos = Helper.GetGridPosition(Zombie.transform.position);
		if(zombieGridPos != LastZombiePosition) {
			AddChild(new GotoTask(zombieGridPos, Owner));
			// Adding the child is followed by AbortCurrentTask(false), and the cell is then
			// recorded so the next frame does not retarget again.
			AbortCurrentTask(false);
			LastZombiePosition = zombieGridPos;
		}
	}
	
	public BaseCharacter GetZombie() {
		return Zombie;
	}
	
	public override void OnTaskStarted () {
		// An index of -1 is taken to mean the coroutine has already ended.
		if(AddChildGotoTasks.index != -1)
			AddChildGotoTasks.Destroy();
		
	}
	
	public override void Perform (float timePassed) {
		MarkFinished();
	}
	
	public override void UpdateEstimatedStates (ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount) {
		if(Zombie != null)
			estimatedPosition = Zombie.transform.position;
	}
	
	public override bool IsEqual (BaseTask other) {
		return (other.GetType() == typeof(GotoZombieTask)) && ((other as GotoZombieTask).GetZombie() == GetZombie());
	}
}
