/*
 * Reserves one AStar grid cell, found from this object's position plus Offset. On Start it
 * reserves the cell itself unless AddReserve or RemoveReserve has already run, since both set
 * AddRemoveCalled. While not playing, it draws a translucent green cube on that cell in the
 * editor.
 */
using UnityEngine;

public class ReserveSpot : MonoBehaviour
{
	public Vector2 Offset;

	private bool AddRemoveCalled;

	public ReserveSpot()
	{
	}

	private void Start()
	{
		// An earlier explicit call, even RemoveReserve, stops Start from reserving the cell.
		if (!this.AddRemoveCalled)
		{
			this.AddReserve();
		}
	}

	public void AddReserve()
	{
		this.AddRemoveCalled = true;
		Vector3 gridPosition = this.GetGridPosition();
		AStar.Instance.AddToReservedList((int)gridPosition.x, (int)gridPosition.z);
	}

	public void RemoveReserve()
	{
		this.AddRemoveCalled = true;
		Vector3 gridPosition = this.GetGridPosition();
		AStar.Instance.RemoveFromReservedList((int)gridPosition.x, (int)gridPosition.z);
	}

	private Vector3 GetGridPosition()
	{
		// Offset.y is applied on world z. y is then zeroed, and callers cast x and z to int.
		Vector3 gridPosition = Helper.GetGridPosition(base.transform.position + new Vector3(this.Offset.x, 0f, this.Offset.y));
		gridPosition.y = 0f;
		return gridPosition;
	}

	private void OnDrawGizmos()
	{
		if (Application.isPlaying)
		{
			return;
		}
		Gizmos.color = new Color(0f, 1f, 0f, 0.4f);
		Gizmos.DrawCube(this.GetGridPosition() + new Vector3(0f, 0.5f, 0f), Vector3.one);
	}
}
