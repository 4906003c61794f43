/*
 * Runs target choice at most once every TargetUpdateInterval seconds. It skips while loading,
 * leaving, dead, stunned, fighting or with LookForTargets off. ChooseTarget tries, in order:
 * reachable fruit, an attraction, a victim, and finally a wander when the queue is empty.
 * GoTowards snaps a goal to the grid. It swaps in the nearest intact fence when no path exists,
 * and it keeps the current walk if the goal cell has not changed. Leave runs only once: it clears
 * the flags, empties the queue and either walks to a spawner to be removed there or is stunned and
 * destroyed.
 */
using UnityEngine;

// A zombie on the farm. While LookForTargets is set it picks, every few seconds, what to go for:
// fruit lying around (picked up and eaten, after which the zombie is satisfied and leaves),
// a zombie attraction (the corn on the treadmill), a character it can fight (the fight itself starts in
// BaseCharacter.OnTriggerEnter when they meet) or, when fences close the way, the nearest fence.
// A zombie whose health reaches zero gives up and walks back into the woods.
public class Zombie : BaseCharacter
{
	public bool DrawAlert = true;
	public bool LookForTargets = true;

	public float SightRange = 12f;
	public float AttractionRange = 16f;
	public float WanderRange = 4f;
	public float TargetUpdateInterval = 1.5f;

	/// <summary>
	/// At least 1. SetLevel derives the stats from it: level 3 gives Health and MaxHealth 18 and
	/// Strength 3.
	/// </summary>
	private int Level = 1;
	private float NextTargetUpdateTime;
	/// <summary>
	/// NaN compares unequal to every vector, so the first GoTowards never mistakes its goal for one
	/// that is already set.
	/// </summary>
	private Vector3 CurrentGoal = new Vector3(float.NaN, 0, float.NaN);
	private bool IsChasing;
	private bool IsLeaving;

	void Start()
	{
		base.Start();
		PlayAnimation("idle", 0.1f);
	}

	public void SetLevel(int level)
	{
		// Levels of 0 or below become 1.
		Level = Mathf.Max(1, level);
		Health = 6f * Level;
		MaxHealth = Health;
		Strength = Level;
	}

	public int GetLevel()
	{
		return Level;
	}

	public void OnFruitEaten()
	{
		Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.Smiley, gameObject);
		Leave();
	}

	protected override void OnHealthReachedZero()
	{
		Leave();
	}

	// stop attacking and walk back to the nearest spawner, where the zombie disappears
	private void Leave()
	{
		// A second call is ignored, for example health running out after a fruit has already sent
		// the zombie away.
		if (IsLeaving)
		{
			return;
		}

		IsLeaving = true;
		IsChasing = false;
		// With LookForTargets off, Update no longer chooses targets; with DrawAlert off, OnGUI
		// stops drawing the alarm.
		LookForTargets = false;
		DrawAlert = false;
		IsFightable = false;

		if (ObjectInHand != null)
		{
			DropObject(true);
		}

		// The queue is emptied before the walk home is added, so the walk runs next.
		GetTaskQueue().AbortAllTasks();

		GameObject spawner = Helper.FindNearestGameObjectWithTag(transform.position, "ZombieSpawner");
		if (spawner != null)
		{
			AddTask(new GotoTask(spawner.transform.position, this), true);
			AddTask(new DestroySelfTask(this), true);
		}
		else
		{
			// Without any spawner, the zombie is stunned in place and removed after 3 seconds.
			PlayAnimation("stunned", 0.2f);
			Destroy(gameObject, 3f);
		}
	}

	void Update()
	{
		if (GameState.IsDeserializing || IsLeaving || !LookForTargets)
		{
			return;
		}
		if (Health <= 0 || IsStunned || IsFighting != null)
		{
			return;
		}
		if (GameState.Time < NextTargetUpdateTime)
		{
			return;
		}

		// The timer moves on before the queue check, so a missing or disabled queue is also
		// retried only after a full interval.
		NextTargetUpdateTime = GameState.Time + TargetUpdateInterval;

		TaskQueue queue = GetTaskQueue();
		if (queue == null || !queue.enabled)
		{
			return;
		}

		ChooseTarget(queue);
	}

	private void ChooseTarget(TaskQueue queue)
	{
		// busy with a fruit or a fence: let it finish
		BaseTask currentTask = queue.GetCurrentTask();
		if (ObjectInHand != null || currentTask is PickUpObjectTask || currentTask is ZombieEatFruitTask || currentTask is DestroyFenceTask)
		{
			return;
		}

		// Only fruit this zombie can pick up and that lies within AttractionRange counts.
		GameObject fruit = Helper.FindNearestGameObjectWithTag<HandHeldObject>(transform.position, "Fruit", delegate(HandHeldObject item) {
			return item.CanBePickedUpBy(this) && Vector3.Distance(item.transform.position, transform.position) <= AttractionRange;
		});
		// Fruit without a path (for example behind a fence) is passed over, and the zombie goes on
		// to attractions and victims.
		if (fruit != null && AStar.PathExists(transform.position, fruit.transform.position))
		{
			queue.AbortAllTasks();
			IsChasing = false;
			CurrentGoal = Helper.GetGridPosition(fruit.transform.position);
			// Pick up first, then eat; the check at the top of ChooseTarget leaves these tasks
			// alone until they are done.
			AddTask(new PickUpObjectTask(fruit.GetComponent<HandHeldObject>(), this), true);
			AddTask(new ZombieEatFruitTask(this), true);
			return;
		}

		GameObject attraction = FindAttraction();
		if (attraction != null)
		{
			IsChasing = false;
			GoTowards(queue, attraction.transform.position);
			return;
		}

		BaseCharacter victim = FindVictim();
		if (victim != null)
		{
			// IsChasing decides how OnGUI draws the alarm.
			IsChasing = true;
			GoTowards(queue, victim.transform.position);
			return;
		}

		IsChasing = false;
		// A zombie that is already walking keeps walking; a new wander starts only when the queue
		// is empty.
		if (queue.IsEmpty())
		{
			Wander();
		}
	}

	private void GoTowards(TaskQueue queue, Vector3 position)
	{
		Vector3 goal = Helper.GetGridPosition(position);

		// If no intact fence exists, the zombie still walks toward the unreachable goal below.
		if (!AStar.PathExists(transform.position, goal))
		{
			Fence fence = FindNearestFence();
			if (fence != null)
			{
				queue.AbortAllTasks();
				CurrentGoal = Helper.GetGridPosition(fence.transform.position);
				AddTask(new DestroyFenceTask(fence, this), true);
				return;
			}
		}

		// Goals are grid cells, so a victim moving within the same cell does not restart the walk
		// every interval.
		if (goal == CurrentGoal && !queue.IsEmpty())
		{
			return;
		}

		queue.AbortAllTasks();
		CurrentGoal = goal;
		AddTask(new GotoTask(goal, this), true);
	}

	private void Wander()
	{
		// The offset lies anywhere in a square of ±WanderRange (±4 by default) around the zombie.
		Vector3 offset = new Vector3(Random.Range(-WanderRange, WanderRange), 0, Random.Range(-WanderRange, WanderRange));
		Vector3 goal = Helper.FindNearestFreePosition(transform.position + offset);
		CurrentGoal = goal;
		AddTask(new GotoTask(goal, this), true);
		AddTask(new WaitTask(Random.Range(1f, 3f), this), true);
	}

	private GameObject FindAttraction()
	{
		GameObject nearest = null;
		// Both loops share nearestDistance, so attractions and treadmill triggers compete for the
		// nearest one. Because the test is <=, a trigger at an equal distance wins.
		float nearestDistance = AttractionRange;

		foreach (ZombieAttraction attraction in (ZombieAttraction[])FindObjectsOfType(typeof(ZombieAttraction)))
		{
			if (!attraction.enabled || !attraction.gameObject.activeSelf)
			{
				continue;
			}
			float distance = Vector3.Distance(attraction.transform.position, transform.position);
			if (distance <= nearestDistance)
			{
				nearestDistance = distance;
				nearest = attraction.gameObject;
			}
		}

		foreach (TreadmillAttractionTrigger trigger in (TreadmillAttractionTrigger[])FindObjectsOfType(typeof(TreadmillAttractionTrigger)))
		{
			// A treadmill trigger counts only while its collider exists and is enabled.
			if (trigger.collider == null || !trigger.collider.enabled || !trigger.gameObject.activeSelf)
			{
				continue;
			}
			float distance = Vector3.Distance(trigger.transform.position, transform.position);
			if (distance <= nearestDistance)
			{
				nearestDistance = distance;
				nearest = trigger.gameObject;
			}
		}

		return nearest;
	}

	// the nearest character in sight this zombie may fight, otherwise the player wherever he is
	private BaseCharacter FindVictim()
	{
		BaseCharacter nearest = null;
		float nearestDistance = SightRange;

		// Players and NPCs are searched in one pass. Only those within SightRange count, and the
		// nearest one wins.
		foreach (string tag in new string[] { "Player", "NPC" })
		{
			foreach (GameObject candidate in GameObject.FindGameObjectsWithTag(tag))
			{
				BaseCharacter character = candidate.GetComponent<BaseCharacter>();
				if (!IsValidVictim(character))
				{
					continue;
				}
				float distance = Vector3.Distance(candidate.transform.position, transform.position);
				if (distance <= nearestDistance)
				{
					nearestDistance = distance;
					nearest = character;
				}
			}
		}

		if (nearest == null && IsValidVictim(Control.GetPlayer()))
		{
			nearest = Control.GetPlayer();
		}

		return nearest;
	}

	private bool IsValidVictim(BaseCharacter character)
	{
		return character != null && character != this && character.Health > 0
			&& !character.GetIsStunned() && character.CanBeFoughtBy(this);
	}

	private Fence FindNearestFence()
	{
		// Only intact fences count, and distance is not limited.
		GameObject fence = Helper.FindNearestGameObjectWithTag<Fence>(transform.position, "Fence", delegate(Fence item) {
			return !item.IsDestructed();
		});
		if (fence == null)
		{
			return null;
		}
		return fence.GetComponent<Fence>();
	}

	void OnGUI()
	{
		if (!DrawAlert || IsLeaving || Health <= 0)
		{
			return;
		}
		DrawAlarm(new Color32(200, 0, 0, 255), Color.white, IsChasing);
	}

	#region serialization

	public override string GetSerializationName()
	{
		return "Zombie";
	}

	public override int GetSerializationVersion()
	{
		return 5;
	}

	protected override void OnSerialize(SerializerBaseWriter writer)
	{
		base.OnSerialize(writer);
		writer.Write("Level", Level);
		writer.Write("DrawAlert", DrawAlert);
		writer.Write("LookForTargets", LookForTargets);
		writer.Write("IsLeaving", IsLeaving);
	}

	protected override void OnDeserialize(SerializerBaseReader reader, int id, int version)
	{
		base.OnDeserialize(reader, id, version);
		// Level is assigned directly rather than through SetLevel, so Health, MaxHealth and
		// Strength are not recomputed here.
		if (version >= 5)
		{
			Level = reader.ReadInt("Level");
			DrawAlert = reader.ReadBool("DrawAlert");
			LookForTargets = reader.ReadBool("LookForTargets");
			IsLeaving = reader.ReadBool("IsLeaving");
		}
	}

	#endregion
}
