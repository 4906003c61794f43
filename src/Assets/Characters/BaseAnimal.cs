using UnityEngine;

// Farm animals (cow, chicken): while MoveAround is set they stroll around their home spot,
// and when they are hungry they go to a feeding trough whose food the player has in store.
public abstract class BaseAnimal : BaseCharacter
{
	public bool MoveAround = true;
	public float WanderRange = 4f;
	public float MinIdleTime = 3f;
	public float MaxIdleTime = 8f;
	public float FeedingTime = 4f;
	public float FeedingInterval = 120f;
	public float TroughSearchRange = 30f;

	protected Vector3 HomePosition;
	protected float LastFeedingTime;
	private float NextActionTime;

	protected new void Start()
	{
		base.Start();
		// a loaded animal keeps its home and feeding time from the savegame
		if (!GameState.IsDeserializing)
		{
			HomePosition = transform.position;
			LastFeedingTime = GameState.Time;
		}
		PlayAnimation("idle", 0.1f);
	}

	private void Update()
	{
		if (GameState.IsDeserializing)
		{
			return;
		}

		UpdateNeeds();

		if (!MoveAround || IsStunned || IsFighting != null)
		{
			return;
		}

		TaskQueue queue = GetTaskQueue();
		if (queue == null || !queue.enabled || !queue.IsEmpty() || GameState.Time < NextActionTime)
		{
			return;
		}

		if (IsHungry() && TryToEatAtTrough())
		{
			return;
		}

		DecideNextAction();
	}

	// milk, eggs...: what changes with time whether the animal moves or not
	protected abstract void UpdateNeeds();

	// what an idle animal does next; the default is a stroll
	protected virtual void DecideNextAction()
	{
		Wander();
	}

	protected bool IsHungry()
	{
		return GameState.Time - LastFeedingTime > FeedingInterval;
	}

	private bool TryToEatAtTrough()
	{
		FeedingTrough nearest = null;
		float nearestDistance = TroughSearchRange;
		foreach (FeedingTrough trough in (FeedingTrough[])FindObjectsOfType(typeof(FeedingTrough)))
		{
			if (!trough.enabled || !trough.IsPositionAvailable() || Control.GetPlayer().GetInventory().GetAmount(trough.FoodType) == 0)
			{
				continue;
			}
			float distance = Vector3.Distance(trough.transform.position, transform.position);
			if (distance <= nearestDistance)
			{
				nearestDistance = distance;
				nearest = trough;
			}
		}

		if (nearest == null)
		{
			return false;
		}

		AddTask(new EatAtThroughTask(nearest, this), true);
		return true;
	}

	public float GetFeedingTime()
	{
		return FeedingTime;
	}

	public void Wander()
	{
		Vector3 offset = new Vector3(Random.Range(-WanderRange, WanderRange), 0, Random.Range(-WanderRange, WanderRange));
		AddTask(new GotoTask(Helper.FindNearestFreePosition(HomePosition + offset), this), true);
		NextActionTime = GameState.Time + Random.Range(MinIdleTime, MaxIdleTime);
	}

	public void Wait(float duration)
	{
		AddTask(new WaitTask(duration, this), true);
		NextActionTime = GameState.Time + duration;
	}

	// called by name (Invoke) once a scripted walk is over: the animal lives where it stands now
	public void EnableMoveAround()
	{
		HomePosition = transform.position;
		MoveAround = true;
	}

	public abstract void OnFeedingSuccess();

	public abstract void OnFeedingFailure();

	protected override void OnSerialize(SerializerBaseWriter writer)
	{
		base.OnSerialize(writer);
		writer.Write("MoveAround", MoveAround);
		writer.Write("HomePosition", HomePosition);
		writer.Write("TimeSinceFeeding", GameState.Time - LastFeedingTime);
	}

	protected override void OnDeserialize(SerializerBaseReader reader, int id, int version)
	{
		base.OnDeserialize(reader, id, version);
		if (version >= 5)
		{
			MoveAround = reader.ReadBool("MoveAround");
			if (reader.ReadToFollowing("HomePosition"))
			{
				HomePosition = reader.ReadVector();
			}
			LastFeedingTime = GameState.Time - reader.ReadFloat("TimeSinceFeeding");
		}
	}

	public override int GetSerializationVersion()
	{
		return 5;
	}
}
