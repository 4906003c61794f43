/*
 * Receives OnMouseDown clicks on this object; the handler takes no action.
 */
using UnityEngine;

public class FarmDoor : MonoBehaviour
{
	void OnMouseDown()
	{
		
	}
}
