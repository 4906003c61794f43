// Stand-in for the iTween library's path component (not its code): a named list of points that iTween paths run through.
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
	public List<Vector3> nodes = new List<Vector3>() { Vector3.zero, Vector3.zero };
}
