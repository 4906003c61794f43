/*
 * Marks one spot at a trough whose IsAvailable flag FeedingTrough toggles; in the editor it draws
 * an arrow along local forward, red when taken and white when free.
 */
using UnityEngine;

public class FeedingPosition : MonoBehaviour
{
	public bool IsAvailable = true;
	
	void OnDrawGizmos()
	{
		if (!IsAvailable)
		{
			Gizmos.color = Color.red;
		}
		else
		{
			Gizmos.color = Color.white;
		}
		
		Gizmos.DrawLine(transform.position - transform.forward * 0.3f, transform.position + transform.forward * 0.3f);
		Gizmos.DrawLine(transform.position + transform.forward * 0.3f, transform.position + transform.right * 0.3f);
		Gizmos.DrawLine(transform.position + transform.forward * 0.3f, transform.position - transform.right * 0.3f);
	}
}
