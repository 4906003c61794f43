/*
 * Moves a thrown object toward a character's head bone while spinning it, then plays an impact
 * sound, damages and stuns the target, and destroys itself shortly after. Throw sets the state the
 * routine reads, so it must run first; OnHit is the overridable final step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Throwable : MonoBehaviour
{
	protected BaseCharacter TargetZombie;

	protected Transform ZombieHead;

	public bool PlayThud = false;

	public float Strength = -1;

	private Vector3 RandomRotation;

	private bool ThrowAtHead;

    private float ThrowSpeed = 12f;

    private float MinRotationSpeed = 3.0f;
    private float MaxRotationSpeed = 10.0f;

    public virtual void Throw(BaseCharacter target, BaseCharacter thrower, float stunTime = 3, float throwSpeed = 15, bool throwAtHead = true)
	{
		// Without a target nothing is set and no throw starts.
		if (target == null)
		{
			return;
		}

        ThrowSpeed = throwSpeed;

		TargetZombie = target;
		ThrowAtHead = throwAtHead;

		ZombieHead = Helper.GetChildRecursively(TargetZombie.GetAnimatedObject().transform, "CATRigHub003");

		if (thrower != null)
		{
			Vector3 oldPosition = transform.position;
			Quaternion oldRotation = transform.rotation;

			thrower.DropObject(false);

			// Dropping the object moves it away from the thrower, so it is placed back at their feet, facing the target.
			Vector3 direction = target.transform.position - oldPosition;
			direction.y = 0;
			direction.Normalize();
			transform.position = oldPosition + direction * 0.4f;
			transform.rotation = oldRotation;

		}

        RandomRotation = new Vector3(Random.Range(MinRotationSpeed, MaxRotationSpeed), Random.Range(MinRotationSpeed, MaxRotationSpeed), Random.Range(MinRotationSpeed, MaxRotationSpeed));
		CM.Start(ThrowRoutine(stunTime));
	}

	private IEnumerable ThrowRoutine(float stunTime)
	{
		Vector3 target = ZombieHead.transform.position;

		// The target is refreshed every frame so the object follows a moving head; it counts as a
		// hit once within 0.3 units.
		while (Vector3.Distance(transform.position, target) > 0.3f)
		{
			if (ZombieHead == null)
			{
				break;
			}

			target = ZombieHead.transform.position;
			// When not aiming at the head, the target takes the object's own height, so it flies
			// level.
			if (!ThrowAtHead)
			{
                target.y = transform.position.y;
			}

            transform.position = Vector3.MoveTowards(transform.position, target, ThrowSpeed * GameState.deltaTime);

			transform.Rotate(RandomRotation);

			yield return null;
		}

		// -1 means Strength was never set, so it falls back to 3 damage.
		if (Strength == -1)
		{
			Strength = 3;
		}

		OnHit(stunTime);
	}

	protected virtual void OnHit(float stunTime)
	{
		if (PlayThud)
		{
			Control.GetAudio().GetOneShotManager().PlayThud(transform.position);
		}
		else
		{
			Control.GetAudio().GetOneShotManager().PlayFruitImpact(transform.position);
		}

		// Apply damage to zombie
		TargetZombie.OnThrownHit(Strength, stunTime);

		Destroy(gameObject, 0.2f);
	}
}
