/*
 * Logs a message whenever a collider tagged Zombie enters this trigger.
 */
using UnityEngine;

public class ZombieAttraction : MonoBehaviour
{
	public ZombieAttraction()
	{
	}

	private void Start()
	{
	}

	private void OnTriggerEnter(Collider collider)
	{
		if (collider.tag == "Zombie")
		{
			Debug.Log("zombie found!");
		}
	}
}
