/*
 * Requires a MeshRenderer and a MeshFilter and exposes two flags; its Start and Update do nothing.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class StripMesh : MonoBehaviour
{
	public bool ShowHandles = true;
	
	public bool FlipUVs;
	
	void Start ()
	{
	}
	
	void Update ()
	{
	}
}
