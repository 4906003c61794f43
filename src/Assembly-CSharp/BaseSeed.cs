/*
 * Sowing uses one unit of the seed stack and removes the held object when the count reaches zero.
 */
using UnityEngine;

[RequireComponent(typeof(Collectable))]
public class BaseSeed : MonoBehaviour
{
	public BaseSeed()
	{
	}

	public virtual void OnSown()
	{
		base.GetComponent<Collectable>().Amount--;
		if (base.GetComponent<Collectable>().Amount == 0)
		{
			Control.GetPlayer().DestroyObjectInHand();
		}
	}
}
