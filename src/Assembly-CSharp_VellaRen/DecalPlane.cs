/*
 * Component whose gizmo callback draws nothing in the scene view.
 */
using UnityEngine;

public class DecalPlane : MonoBehaviour
{
	void OnDrawGizmos()
	{
	}
}
