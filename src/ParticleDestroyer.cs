using UnityEngine;

// Lets the particles of an effect die out before the effect object is destroyed.
public class ParticleDestroyer : MonoBehaviour
{
	public void StopEmittingAndDestroy(float delay)
	{
		foreach(ParticleSystem particles in GetComponentsInChildren<ParticleSystem>())
			particles.enableEmission = false;
		// Particles already emitted keep playing until the object goes, delay seconds later.
		Destroy(gameObject, delay);
	}
}
