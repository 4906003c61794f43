/*
 * A pickup that the player can click to walk to and collects by touching. Collecting adds its
 * resource to the player's inventory at once, then flies the object in an arc to the nearest
 * storage that accepts its item type and destroys it. Its type, position and amount are saved and
 * restored, and a loaded pickup left at the origin removes itself.
 */
using System;
using UnityEngine;
using System.Collections;

public class CollectableObject : Serializable
{
	public ItemType ItemType;
	public int Amount = 0;
	public ItemType ResourceType = ItemType.NONE;
	/// <summary>
	/// Read only in OnTriggerStay; when false, touching it does nothing, though Collect can still
	/// be called directly.
	/// </summary>
	public bool IsCollectable = true;
	public bool FlyToMainStorage = false;
	
	/// <summary>
	/// Guards against collecting twice while the player stays inside the trigger during the flight.
	/// </summary>
	private bool WasCollected = false;
	
	void OnMouseDown()
	{
		if (GameState.Mode != GameMode.Normal || !enabled)
		{
			return;
		}

		if (GameState.IsMouseDownUsed || GameState.IsMouseOverGui)
		{
			return;	
		}

		Control.GetPlayer().AddTask(new GotoTask(transform.position, Control.GetPlayer(), true), true, false);
		GameState.MouseDownUsed();
	}
	
	private void OnTriggerStay(Collider other)
	{
		if (!IsCollectable)
		{
			return;
		}
		
		if (WasCollected)
		{
			return;
		}
		
		if (other.tag == "Player")
		{
			Collect();
		}
	}
	
	/// <summary>
	/// Start speed of the flight; it grows by 50 units per second of game time, so the item speeds
	/// up as it travels.
	/// </summary>
	private float Speed = 10;
	public void Collect()
	{
		WasCollected = true;
		
		BaseStorage storage = FindNearestStorage();
		
		if (storage == null)
		{
			Debug.LogError("Couldn't find an item storage for " + ItemType);
			return;
		}

		// put item into playerstorage, visually it is allready on the mcs
		CM.Start(FlyToStorageRoutine(storage));
	}
	
	private IEnumerator FlyToStorageRoutine(BaseStorage storage)
	{
		Vector3 targetPosition = storage.GetPutItemPosition();
		float totalHorizontalDistance = Mathf.Abs(targetPosition.x - transform.position.x) + Mathf.Abs(targetPosition.z - transform.position.z);
		
		// manually put item into storage
		// (StorageTask.FindItemStackPosition returns only free item stacks)
		Control.GetPlayer().GetInventory().PutItem(ResourceType, Amount);
		
		while (Vector3.Distance(targetPosition, transform.position) > 0.005f)
		{
			Vector3 newPosition = Vector3.MoveTowards(transform.position, targetPosition, Speed * GameState.deltaTime);
			
			// set height
			float currentHorizontalDistance = Mathf.Abs(targetPosition.x - transform.position.x) + Mathf.Abs(targetPosition.z - transform.position.z);
			// Progress is based on horizontal distance only. The height follows a sine arc 2 units
			// above the target, peaking halfway; for example, progress 0.5 gives target y + 2.
			float travelProgress = 1 - (currentHorizontalDistance / totalHorizontalDistance);
			
			newPosition.y = targetPosition.y + Mathf.Sin(travelProgress * Mathf.PI) * 2;
			
			transform.position = newPosition;
			
			Speed += GameState.deltaTime * 50;
			
			yield return null;
		}
		
		storage.OnPutItem();
		
		// hide icon
		transform.GetChild(0).renderer.enabled = false;
		
		// wait a bit
		yield return new CM.WaitForSeconds(0.5f);
		
		// and destroy myself (the particle fx will stay active for some time)
		Destroy(gameObject);
	}
	
	private BaseStorage FindNearestStorage()
	{
		// if this object has this flag,
		// fly straight to the main storage
		if (FlyToMainStorage)
		{
			// Items flagged this way skip the search and go to the object tagged PlayerStorage.
			return GameObject.FindGameObjectWithTag("PlayerStorage").GetComponent<BaseStorage>();
		}
		
		GameObject[] storages = GameObject.FindGameObjectsWithTag("Storage");
		
		GameObject nearestStorage = null;
		float nearestStorageDistance = Mathf.Infinity;
		
		foreach (GameObject storage in storages)
		{
			// Only storages accepting ItemType count, and the nearest by straight-line distance
			// wins. The inventory, by contrast, receives ResourceType.
			if (storage.GetComponent<BaseStorage>().CanTakeItemType(ItemType))
			{
				float distance = Vector3.Distance(transform.position, storage.transform.position);
				
				if (distance < nearestStorageDistance)
				{
					nearestStorageDistance = distance;
					nearestStorage = storage;
				}	
			}
		}
		
		if (nearestStorage != null)
		{
			return nearestStorage.GetComponent<BaseStorage>();
		}
		else
		{
			return null;
		}
	}

	public override string GetSerializationName()
	{
		return "CollectableObject";
	}
	
	public override int GetSerializationVersion()
	{
		return 1;
	}
	
	protected override void OnSerialize(SerializerBaseWriter writer)
	{
		((SerializerXmlWriter)writer).GetWriter().WriteAttributeString("ItemType", ((int)ItemType).ToString());

		writer.Write("Position", transform.position);
		
		writer.Write("Amount", Amount);
	}
	
	protected override void OnDeserialize(SerializerBaseReader reader, int id, int version)
	{
		ItemType = (ItemType)Convert.ToInt32(reader.GetAttribute("ItemType"));
		
		if (version >= 1)
		{
			// Position and Amount are read only for version 1 or higher, and in the order
			// OnSerialize wrote them.
			if (!reader.ReadToFollowing("Position")) { return; }
			
			transform.position = reader.ReadVector();
			
			Amount = reader.ReadInt("Amount");
		}
	}
	
	public override void OnDeserializationComplete()
	{
		// A position of exactly (0, 0, 0) is treated as a bad load, and the object is destroyed.
		if (transform.position == Vector3.zero)
		{
			Debug.LogWarning("Loaded CollectableObject at 0,0,0. Destroying.");
			Destroy(gameObject);
		}
	}
	
	public override bool IsMainSerializable()
	{
		return true;
	}
}
