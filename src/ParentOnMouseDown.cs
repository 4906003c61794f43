/*
 * Passes a click on this object's collider on to ParentBehavior's OnMouseDown, using Invoke with
 * no delay.
 */
using UnityEngine;

public class ParentOnMouseDown : MonoBehaviour
{
	public MonoBehaviour ParentBehavior;
	
	private void OnMouseDown() {
		ParentBehavior.Invoke("OnMouseDown", 0.0f);
	}
}
