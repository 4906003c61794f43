/*
 * Marks a trough entrance that FeedingTrough records at Start; in the editor it draws a green
 * arrow along the object's forward axis.
 */
using UnityEngine;

public class FeedingThroughEntrance : MonoBehaviour
{
	void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		
		Gizmos.DrawLine(transform.position - transform.forward * 0.3f, transform.position + transform.forward * 0.3f);
		Gizmos.DrawLine(transform.position + transform.forward * 0.3f, transform.position + transform.right * 0.3f);
		Gizmos.DrawLine(transform.position + transform.forward * 0.3f, transform.position - transform.right * 0.3f);
	}
}
