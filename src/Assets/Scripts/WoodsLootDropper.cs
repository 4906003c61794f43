/*
 * Each item passed to Drop starts at the dropper's position and flies in its own coroutine. The
 * item is uncollectable while it moves toward a grid cell chosen by GetTargetPosition.
 * ItemsInFlight counts running flights, and the last one to land destroys the dropper.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Instantiated where the player lost a fight in the woods: throws the lost items around this spot
// so that they can be collected again, and removes itself once every item has landed.
public class WoodsLootDropper : MonoBehaviour
{
	public float MinimumDistance = 1f;
	public float MaximumDistance = 3f;
	public float StartSpeed = 8f;
	public float JumpHeight = 2f;

	private List<Vector3> DroppedPositions = new List<Vector3>();
	/// <summary>
	/// Raised in Drop and lowered when each flight ends.
	/// </summary>
	private int ItemsInFlight;

	public void Drop(GameObject item)
	{
		if (item == null)
		{
			return;
		}

		item.transform.position = transform.position;
		ItemsInFlight++;
		StartCoroutine(DropRoutine(item));
	}

	private Vector3 GetTargetPosition()
	{
		// Up to 10 random cells in a ring between MinimumDistance and MaximumDistance are tried. A
		// cell is rejected if an earlier item already took it, if it is blocked, or if the player
		// stands on it.
		for (int iteration = 0; iteration < 10; iteration++)
		{
			float angle = Random.Range(0f, 360f) * Mathf.Deg2Rad;
			float distance = Random.Range(MinimumDistance, MaximumDistance);
			Vector3 position = Helper.GetGridPosition(transform.position + new Vector3(Mathf.Sin(angle) * distance, 0f, Mathf.Cos(angle) * distance));

			if (DroppedPositions.Contains(position) || AStar.Instance.IsPositionBlocked(position)
				|| Helper.GetGridPosition(Control.GetPlayer().transform.position) == position)
			{
				continue;
			}

			DroppedPositions.Add(position);
			return position;
		}

		// This fallback is not recorded in DroppedPositions, so several items can end up on the
		// same cell.
		return Helper.FindNearestFreePosition(transform.position);
	}

	private IEnumerator DropRoutine(GameObject item)
	{
		CollectableObject collectable = item.GetComponent<CollectableObject>();
		if (collectable != null)
		{
			collectable.IsCollectable = false;
		}

		Vector3 startPosition = item.transform.position;
		Vector3 targetPosition = GetTargetPosition();
		// Only horizontal distance is measured; the arc's height is added separately.
		float totalDistance = Vector3.Distance(new Vector3(startPosition.x, 0f, startPosition.z), targetPosition);
		float speed = StartSpeed;

		// The loop also ends if the item is destroyed mid-flight, and that flight still counts as
		// finished below.
		while (item != null && Vector3.Distance(new Vector3(item.transform.position.x, 0f, item.transform.position.z), targetPosition) > 0.005f)
		{
			Vector3 flat = Vector3.MoveTowards(new Vector3(item.transform.position.x, 0f, item.transform.position.z), targetPosition, speed * GameState.deltaTime);
			// Progress runs from 0 to 1. For example, with a total distance of 2 and 0.5 left,
			// progress is 0.75, and the height is sin(0.75π) × 2 ≈ 1.41 above the target.
			float progress = totalDistance > 0f ? 1f - Vector3.Distance(flat, targetPosition) / totalDistance : 1f;
			flat.y = targetPosition.y + Mathf.Sin(progress * Mathf.PI) * JumpHeight;
			item.transform.position = flat;
			// Speed grows by 20 units per second every second, so the item speeds up as it falls.
			speed += GameState.deltaTime * 20f;
			yield return null;
		}

		if (item != null)
		{
			item.transform.position = targetPosition;
		}
		if (collectable != null)
		{
			collectable.IsCollectable = true;
		}

		ItemsInFlight--;
		if (ItemsInFlight <= 0)
		{
			Destroy(gameObject);
		}
	}
}
