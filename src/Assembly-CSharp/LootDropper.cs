/*
 * Throws an item in an arc to a free nearby grid cell and keeps it uncollectable until it lands.
 * The static Drop creates the item and a carrier object, starts the flight and asks the dropper to
 * remove itself and the carrier afterwards. Cells already chosen are kept in DroppedPositions, so
 * repeated drops from one dropper avoid landing on the same cell.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LootDropper : MonoBehaviour
{
	private bool DestroyMyself;

	private bool DestroyGameObject;

	public float MaximumDistance;

	public float MinimumDistance;

	private List<Vector3> DroppedPositions;

	private float Speed;

	public LootDropper()
	{
		this.MaximumDistance = 1.5f;
		this.MinimumDistance = 1.5f;
		this.DroppedPositions = new List<Vector3>();
		this.Speed = 10f;
	}

	public static void Drop(ItemType type, Vector3 position)
	{
		GameObject item = Control.GetItemManager().CreateItem(type);
		item.transform.position = position;
		GameObject dropperObject = new GameObject();
		dropperObject.transform.position = position;
		LootDropper lootDropper = dropperObject.AddComponent<LootDropper>();
		lootDropper.Drop(item);
		lootDropper.DestroyWhenFinished(true);
	}

	public void Drop(GameObject item)
	{
		CM.Start(this.DropLootRoutine(item));
	}

	public void DestroyWhenFinished(bool destroyGameObject = false)
	{
		this.DestroyMyself = true;
		this.DestroyGameObject = destroyGameObject;
	}

	/// <summary>
	/// Picks a random angle and distance, then snaps the point to the grid. With both default
	/// distances at 1.5, only the angle varies. A cell is rejected if it was already used, is the
	/// player's position, or is blocked for AStar. After 10 more tries it falls back to the
	/// dropper's own position, which is not recorded.
	/// </summary>
	private Vector3 GetTargetPosition(int iteration = 0)
	{
		float angle = UnityEngine.Random.Range(0f, 360f);
		float distance = UnityEngine.Random.Range(this.MinimumDistance, this.MaximumDistance);
		Vector3 offset = new Vector3(Mathf.Sin(angle * Mathf.Deg2Rad) * distance, 0f, Mathf.Cos(angle * Mathf.Deg2Rad) * distance);
		Vector3 gridPosition = Helper.GetGridPosition(offset + base.transform.position);
		if (this.DroppedPositions.Contains(gridPosition) || Control.GetPlayer().transform.position == gridPosition || AStar.Instance.IsPositionBlocked(gridPosition))
		{
			if (iteration >= 10)
			{
				gridPosition = base.transform.position;
			}
			else
			{
				gridPosition = this.GetTargetPosition(iteration + 1);
			}
		}
		else
		{
			this.DroppedPositions.Add(gridPosition);
		}
		return gridPosition;
	}

	private IEnumerator DropLootRoutine(GameObject item)
	{
		// Collection is switched off during the flight and restored when the item lands.
		CollectableObject collectableObject = item.GetComponent<CollectableObject>();
		if (collectableObject != null)
		{
			collectableObject.IsCollectable = false;
		}
		Vector3 targetPosition = this.GetTargetPosition(0);
		// The horizontal Manhattan distance at the start is the denominator for flight progress.
		float totalHorizontalDistance = Mathf.Abs(targetPosition.x - item.transform.position.x) + Mathf.Abs(targetPosition.z - item.transform.position.z);
		while (Vector3.Distance(targetPosition, item.transform.position) > 0.005f)
		{
			Vector3 newPosition = Vector3.MoveTowards(item.transform.position, targetPosition, this.Speed * GameState.deltaTime);
			float currentHorizontalDistance = Mathf.Abs(targetPosition.x - item.transform.position.x) + Mathf.Abs(targetPosition.z - item.transform.position.z);
			float travelProgress = 1f - currentHorizontalDistance / totalHorizontalDistance;
			// Height follows sin(progress·π)·2, so at progress 0.5 the item is 2 units above the
			// target height. At 0 and 1 it is level with it.
			newPosition.y = targetPosition.y + Mathf.Sin(travelProgress * Mathf.PI) * 2f;
			item.transform.position = newPosition;
			// Speed rises by 50 units per second for every second of flight, so the throw
			// accelerates.
			this.Speed = this.Speed + GameState.deltaTime * 50f;
			yield return null;
		}
		if (collectableObject != null)
		{
			collectableObject.IsCollectable = true;
		}
		if (this.DestroyMyself)
		{
			UnityEngine.Object.Destroy(this);
		}
		if (this.DestroyGameObject)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
}
