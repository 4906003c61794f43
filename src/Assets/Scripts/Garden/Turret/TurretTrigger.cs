/*
 * Relays trigger enter and exit events from this child collider to the parent BaseTurret.
 */
using UnityEngine;


public class TurretTrigger : MonoBehaviour
{
	public void OnTriggerEnter(Collider other)
	{
		transform.parent.GetComponent<BaseTurret>().OnTriggerEnter(other);
	}

	public void OnTriggerExit(Collider other)
	{
		transform.parent.GetComponent<BaseTurret>().OnTriggerExit(other);
	}
}
