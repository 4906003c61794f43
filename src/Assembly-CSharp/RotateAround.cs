/*
 * Spins the object about its local Axis by Speed times GameState.deltaTime each frame.
 */
using UnityEngine;

public class RotateAround : MonoBehaviour
{
	public float Speed;

	public Vector3 Axis;

	public RotateAround()
	{
	}

	private void Update()
	{
		base.transform.RotateAroundLocal(this.Axis, this.Speed * GameState.deltaTime);
	}
}
