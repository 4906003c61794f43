/*
 * Pools the feeding spots among its direct children: Start collects FeedingPosition components and
 * FeedingThroughEntrance positions, PopAvailablePosition hands out the first free spot and marks
 * it taken, and PushAvailablePosition returns one.
 */
using UnityEngine;

using System.Collections.Generic;

public class FeedingTrough : MonoBehaviour
{
	public ItemType FoodType;
	private List<FeedingPosition> AvailablePositions = new List<FeedingPosition>();
	private List<Vector3> Entrances = new List<Vector3>();
	
	void Start()
	{
		foreach (Transform target in transform)
		{
			if (target.GetComponent<FeedingPosition>() != null)
			{
				AvailablePositions.Add(target.GetComponent<FeedingPosition>());
			}
			
			if (target.GetComponent<FeedingThroughEntrance>() != null)
			{
				// Only the position at Start is kept, so later moves of the entrance are not seen.
				Entrances.Add(target.position);
			}
		}
	}
	
	public Vector3 GetNearestEntrance(GameObject target)
	{
		float nearestDistance = Mathf.Infinity;
		// With no entrances the trough's own position is returned.
		Vector3 nearestEntrance = transform.position;
		foreach (Vector3 entrance in Entrances)
		{
			float distance = Vector3.Distance(target.transform.position, entrance);
			if (distance < nearestDistance)
			{
				nearestDistance = distance;
				nearestEntrance = entrance;
			}
		}
		return nearestEntrance;
	}
	
	public bool IsPositionAvailable()
	{
		return AvailablePositions.Count > 0;
	}
	
	/// <summary>
	/// Call IsPositionAvailable first; on an empty list indexing [0] throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	public FeedingPosition PopAvailablePosition()
	{
		FeedingPosition feedingPosition = AvailablePositions[0];
		AvailablePositions.RemoveAt(0);
		feedingPosition.IsAvailable = false;
		return feedingPosition;
	}
	
	public void PushAvailablePosition(FeedingPosition position)
	{
		position.IsAvailable = true;
		AvailablePositions.Add(position);
	}
}
