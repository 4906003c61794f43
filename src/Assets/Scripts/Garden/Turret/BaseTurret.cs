/*
 * Drives a placed turret: trigger callbacks keep a list of zombies in range. Each frame, unless
 * the turret is being carried, it either picks the nearest living zombie or turns toward its
 * current target and fires once the refire delay has passed. Ammo is a counter that is refilled by
 * taking one AmmoItem from the player's inventory, which gives AmmoPerItem shots. Subclasses hook
 * in through OnAttackStart, OnAttackFire and OnShoot. Dropping the turret adds its cell to the
 * pathfinding blocking list, and picking it up removes it.
 */
using UnityEngine;
using System.Collections.Generic;


public abstract class BaseTurret : Serializable
{
    public enum AmmoType
    {
        FromInventory,
        LoadIntoTurret
    }

	public AmmoType Ammo;

    public ItemType AmmoItem;

	public int AmmoPerItem;

	public float RefireRate;

	public GameObject ProjectilePrefab;

    public float RotateOffset = -90;

	private HandHeldObject HandHeldObject;

	protected Transform SlingshotTransform;

	private Animation AnimationObject;

	private List<Zombie> ZombiesInRange = new List<Zombie>();

	protected Zombie CurrentTarget;

	/// <summary>
	/// Starts at minus infinity so the first shot is never held back by RefireRate.
	/// </summary>
	private float LastAttackTime = -Mathf.Infinity;

	protected int CurrentAmmo = 0;

	/// <summary>
	/// Minus infinity lets the first out-of-ammo shout appear at once; after that a shout appears
	/// at most once every 15 seconds of GameState.Time.
	/// </summary>
	private float LastNeedAmmoShout = -Mathf.Infinity;

	protected Transform ShootPosition;

	// Use this for initialization
	void Start()
	{
		HandHeldObject		= GetComponent<HandHeldObject>();

		SlingshotTransform	= transform.Find("Slingshot");

		// Uses the Slingshot child's own Animation if it has one, otherwise the one on its
		// catapult_arm child; ShootPosition is looked up under whichever one was chosen.
		if (SlingshotTransform.animation != null)
		{
			AnimationObject = SlingshotTransform.animation;
		}
		else
		{
			AnimationObject = SlingshotTransform.Find("catapult_arm").animation;
		}

		ShootPosition		= AnimationObject.transform.Find("ShootPosition");
	}

	// Update is called once per frame
	void Update()
	{
		if (HandHeldObject.IsPickedUp())
		{
			return;
		}

		// A target whose health has reached zero is released, so a new one is searched for this
		// frame and attacking resumes the next frame.
		if (CurrentTarget != null && CurrentTarget.Health <= 0)
		{
			CurrentTarget = null;
		}

		if (CurrentTarget == null)
		{
			CurrentTarget = FindNewTarget();
		}
		else
		{
			AttackTarget();
		}
	}

	private void Reload()
	{
		if (Control.GetPlayer().GetInventory().GetAmount(AmmoItem) > 0)
		{
			Control.GetPlayer().GetInventory().TakeItem(AmmoItem, 1);
			CurrentAmmo = AmmoPerItem;
		}
		else
		{
			if (GameState.Time - LastNeedAmmoShout > 15)
			{
				LastNeedAmmoShout = GameState.Time;
				Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.None, AmmoItem, gameObject);
			}
		}
	}

    protected virtual void OnAttackStart()
    {

    }

    protected virtual void OnAttackFire()
    {

    }

	private void AttackTarget()
	{
		if (HandHeldObject.IsPickedUp())
		{
			return;
		}

		Vector3 target = CurrentTarget.transform.position;
		// Keeping the slingshot's own height makes LookAt turn it only about the vertical axis;
		// RotateOffset then corrects the model's facing, -90 by default.
		target.y = SlingshotTransform.position.y;
		SlingshotTransform.LookAt(target);
        SlingshotTransform.Rotate(0, RotateOffset, 0);

		// Aiming happens every frame, but firing waits until RefireRate seconds have passed since
		// LastAttackTime and ammo is available.
		if (GameState.Time - LastAttackTime < RefireRate)
		{
			return;
		}

		if (CurrentAmmo == 0)
		{
			Reload();

			if (CurrentAmmo == 0)
			{
				return;
			}
		}

		LastAttackTime = GameState.Time;

		// With an attack clip, only the animation and OnAttackStart run here and OnShoot is not
		// called; without a clip, the shot fires immediately.
		if (AnimationObject.GetClip("attack") != null)
		{
            OnAttackStart();
			AnimationObject.Play("attack");
		}
		else
		{
            OnAttackStart();
			OnShoot();
		}
	}

	public virtual void OnShoot()
	{
		if (CurrentTarget != null)
		{
			DebugUtil.Log(DebugType.Normal);
			GameObject projectile = (GameObject) Instantiate(ProjectilePrefab);
			projectile.transform.position = ShootPosition.transform.position;
			projectile.GetComponent<Throwable>().Throw(CurrentTarget, null, 0, 20, false);

			CurrentAmmo--;
            OnAttackFire();
		}
	}

	/// <summary>
	/// Cycles through all ZombiesInRange and finds one with health that is
	/// the closest to the Turret
	/// </summary>
	private Zombie FindNewTarget()
	{
		// Null entries are dropped, and under Unity's comparison these include destroyed zombies.
		// Sorting nearest first makes the first living entry the closest: living zombies at 3 and
		// 5 units give the one at 3.
		ZombiesInRange.RemoveAll(item => item == null);
		ZombiesInRange.Sort((z1, z2) => Vector3.Distance(z1.transform.position, transform.position).CompareTo(Vector3.Distance(z2.transform.position,transform.position)));
        

		foreach (Zombie zombie in ZombiesInRange)
		{
			if (zombie.Health > 0)
			{
				return zombie;
			}
		}

		return null;
	}

	public void OnDropped()
	{
		// Positions round to whole grid cells, so x 3.6, z -1.2 blocks cell (4, -1); OnPickedUp
		// removes the cell under the turret's position at pickup time.
		AStar.Instance.AddToBlockingList(Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.z));

	}

	public void OnPickedUp(BaseCharacter owner)
	{
		AStar.Instance.RemoveFromBlockingList(Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.z));
		CurrentTarget = null;

	}

	public void OnTriggerEnter(Collider other)
	{
		if (other.GetComponent<Zombie>() != null)
		{
			ZombiesInRange.Add(other.GetComponent<Zombie>());
		}
	}

	public void OnTriggerExit(Collider other)
	{
		if (other.GetComponent<Zombie>() != null)
		{
			ZombiesInRange.Remove(other.GetComponent<Zombie>());
			if (CurrentTarget == other.GetComponent<Zombie>())
			{
				CurrentTarget = null;
			}
		}
	}
}
