/*
 * Copies looks and stats in Awake from a Zombie component on the same object, if there is one.
 * Start makes it a fightable enemy and stores its spawn point as home. Once a second, Update
 * chases the player while he can be fought and is close enough, walks home after losing him, and
 * otherwise strolls around home. At zero health it is stunned and removed after 3 seconds.
 */
using UnityEngine;

// A zombie in the woods. It takes over the looks of the farm zombie it replaces (WoodsChapter.SpawnZombies),
// strolls around its spawn point and runs at the player when he comes close; the fight starts in
// BaseCharacter.OnTriggerEnter and WoodsChapter.OnFightFinished makes the player lose part of his loot.
public class ZombieWoods : BaseCharacter
{
	public float SightRange = 8f;
	public float GiveUpRange = 14f;
	public float StrollRange = 3f;
	public float TargetUpdateInterval = 1f;

	private Vector3 HomePosition;
	private Vector3 CurrentGoal;
	private float NextTargetUpdateTime;
	private bool IsChasing;
	private bool IsLeaving;

	void Awake()
	{
		Zombie zombie = GetComponent<Zombie>();
		// Without a Zombie component, the values set in the inspector stay.
		if (zombie == null)
		{
			return;
		}

		Gender = zombie.Gender;
		WalkingSpeed = zombie.WalkingSpeed;
		Health = zombie.Health;
		Strength = zombie.Strength;
		foreach (CharacterTextureData texture in zombie.GetClothTextures())
		{
			AddClothTexture(texture);
		}
		foreach (CharacterTextureData texture in zombie.GetFaceTextures())
		{
			AddFaceTexture(texture);
		}
	}

	void Start()
	{
		base.Start();
		IsFightable = true;
		FightTeam = FightTeamType.Enemy;
		// Home is wherever the zombie stands when Start runs.
		HomePosition = transform.position;
		PlayAnimation("idle", 0.1f);
	}

	protected override void OnHealthReachedZero()
	{
		if (IsLeaving)
		{
			return;
		}

		IsLeaving = true;
		IsFightable = false;
		GetTaskQueue().AbortAllTasks();
		PlayAnimation("stunned", 0.2f);
		Destroy(gameObject, 3f);
	}

	void Update()
	{
		if (IsLeaving || Health <= 0 || IsStunned || IsFighting != null)
		{
			return;
		}
		if (GameState.Time < NextTargetUpdateTime)
		{
			return;
		}
		NextTargetUpdateTime = GameState.Time + TargetUpdateInterval;

		TaskQueue queue = GetTaskQueue();
		if (queue == null || !queue.enabled)
		{
			return;
		}

		BaseCharacter player = Control.GetPlayer();
		// Without a player, the distance is infinite, so no range check below can pass.
		float distance = player != null ? Vector3.Distance(player.transform.position, transform.position) : float.PositiveInfinity;
		bool canAttack = player != null && player.Health > 0 && !player.GetIsStunned() && player.CanBeFoughtBy(this);

		// The chase starts within SightRange but only ends beyond GiveUpRange. For example, a
		// player 10 units away is not noticed, but once the chase has begun he is followed until
		// he is more than 14 units away.
		if (canAttack && (distance <= SightRange || (IsChasing && distance <= GiveUpRange)))
		{
			IsChasing = true;
			Vector3 goal = Helper.GetGridPosition(player.transform.position);
			// A new walk starts only when the player changes grid cell or the previous walk has
			// finished.
			if (goal != CurrentGoal || queue.IsEmpty())
			{
				queue.AbortAllTasks();
				CurrentGoal = goal;
				AddTask(new GotoTask(goal, this), true);
			}
			return;
		}

		if (IsChasing)
		{
			// lost the player: walk back home
			IsChasing = false;
			queue.AbortAllTasks();
			CurrentGoal = HomePosition;
			AddTask(new GotoTask(HomePosition, this), true);
			return;
		}

		// Strolls stay within ±StrollRange of home, not of the current position, with a pause of 2
		// to 5 seconds after each.
		if (queue.IsEmpty())
		{
			Vector3 offset = new Vector3(Random.Range(-StrollRange, StrollRange), 0, Random.Range(-StrollRange, StrollRange));
			AddTask(new GotoTask(Helper.FindNearestFreePosition(HomePosition + offset), this), true);
			AddTask(new WaitTask(Random.Range(2f, 5f), this), true);
		}
	}
}
