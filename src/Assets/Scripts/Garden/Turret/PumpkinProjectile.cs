/*
 * Flies a pumpkin in an arc toward a zombie, then splashes, damaging and stunning every
 * Zombie-tagged object within a radius before destroying itself. Shoot stores the target and
 * starts the flight routine.
 */
using UnityEngine;
using System.Collections;

public class PumpkinProjectile : MonoBehaviour
{
	Zombie Target;

	float yVelocity;

	public void Shoot(Zombie target)
	{
		Target = target;

		StartCoroutine(ShootRoutine());
	}

    private IEnumerator ShootRoutine()
    {
        Vector3 startPosition = transform.position;
        Vector3 currentPosition = startPosition;

        // Launch speed scales with distance, so farther targets get a higher arc; a target 10
        // units away gives an upward speed of 14.
        yVelocity = Vector3.Distance(startPosition, Target.transform.position) * 1.4f;
		
        while (transform.position.y >= 0)
        {
            currentPosition += (transform.forward * GameState.deltaTime * 10);

            currentPosition.y += yVelocity * GameState.deltaTime;
            yVelocity -= 32 * GameState.deltaTime;

            transform.position = currentPosition;
			transform.GetChild(0).RotateAround(transform.right, 9 * GameState.deltaTime);

            yield return null;
        }

		Instantiate(Control.GetEffectsManager().PumpkinSplashFx, transform.position + Vector3.up, Quaternion.identity);
		Control.GetAudio().GetOneShotManager().PlayFruitImpact(transform.position);

		GameObject[] zombies = GameObject.FindGameObjectsWithTag("Zombie");
		float impactRadius = 3;
		foreach (GameObject zombie in zombies)
		{
			float distance = Vector3.Distance(transform.position, zombie.transform.position);
			if (distance < impactRadius)
			{
				// Force falls linearly from 1 at the centre to 0 at the radius, and only force
				// above 0.6 (closer than 1.2) stuns: distance 0.6 gives force 0.8, a 3.2 second
				// stun and 2.4 damage.
				float impactForce = (1 - (distance / impactRadius));
				float stunTime = 0;

				if (impactForce > 0.6f)
				{
					stunTime = 4 * impactForce;
				}

				zombie.GetComponent<Zombie>().OnThrownHit(3 * impactForce,
				                                          stunTime);
			}
		}

        Destroy(gameObject);
    }

    private float EvaluateFlightCurve(float progress)
    {
		return 1 - ((progress * 2 - 1) * (progress * 2 - 1));
    }

}
