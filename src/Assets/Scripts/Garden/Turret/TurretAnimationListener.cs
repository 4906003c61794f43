/*
 * Forwards an animation event to the BaseTurret on its parent, or else on its grandparent.
 */
using UnityEngine;

public class TurretAnimationListener : MonoBehaviour
{
	public void OnShoot()
	{
		if (transform.parent.GetComponent<BaseTurret>() == null)
		{
			transform.parent.parent.GetComponent<BaseTurret>().OnShoot();
		}
		else
		{
			transform.parent.GetComponent<BaseTurret>().OnShoot();
		}
	}
}
