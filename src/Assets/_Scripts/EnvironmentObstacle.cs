/*
 * Base for obstacles the player clears with a tool; subclasses name the level 1 and level 2 items,
 * the task icon, the animation and the hit reaction. A click equips a suitable owned tool if
 * needed and queues a destroy task, or shows a popup naming the required item. Hits lower
 * Hitpoints, and at zero the obstacle is hidden, its colliders are disabled and its pathfinding
 * blocking is removed. It stays in the scene, so Restore can bring it back. Only Hitpoints is
 * saved, and a loaded value of zero or less hides the obstacle again.
 */
using UnityEngine;

public abstract class EnvironmentObstacle : Serializable
{
	public int Hitpoints;
	public int RequiredLevel = 1;
	public GameObject Particles;
	
	public abstract string GetTaskIconName();
	public abstract string GetAnimationName();
	protected abstract float GetDuration();
	protected abstract ItemType GetLevel1Item();
	protected abstract ItemType GetLevel2Item();
	protected abstract void OnGotHit();
	
	private void OnMouseDown()
	{
		if (GameState.Mode != GameMode.Normal)
		{
			return;
		}

		if (GameState.IsMouseDownUsed || GameState.IsMouseOverGui)
		{
			return;
		}
		
		if(Hitpoints <= 0)
		{
			return;
		}
		
		// If the hand holds nothing suitable but the required tool is owned, a take-in-hand task
		// is queued first; it is upgraded to the level 2 item when the player has that.
		if(!IsRequiredItemType(Control.GetPlayer().EstimatedObjectInHand) && HasRequiredItemAsTool())
		{
			ItemType itemType = GetRequiredItemType();
			if(Control.GetPlayer().HasTool(GetLevel2Item()))
			{
				itemType = GetLevel2Item();
			}
						
			Control.GetPlayer().AddTask(new CreateObjectInHandTask(itemType, Control.GetPlayer(), false), false);
		}
		
		if(IsRequiredItemType(Control.GetPlayer().EstimatedObjectInHand))
		{	
			Control.GetPlayer().AddTask(new DestroyEnvironmentObstacleTask(this, GetTaskIconName(), GetAnimationName(), Control.GetPlayer(), true), false);
		}
		else
		{
			Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.Cross, GetRequiredItemType(), gameObject, new Vector3(0, 2, 0));
		}

		GameState.MouseDownUsed();
	}
	
	private bool HasRequiredItemAsTool()
	{
		return Control.GetPlayer().HasTool(GetRequiredItemType());
	}
	
	public ItemType GetRequiredItemType()
	{
		ItemType itemType = GetLevel1Item();
		if(RequiredLevel == 2)
		{
			itemType = GetLevel2Item();
		}

		return itemType;
	}
	
	/// <summary>
	/// Level 2 accepts only the level 2 item. Any other RequiredLevel accepts either item, matching
	/// GetRequiredItemType, which treats every value except 2 as level 1.
	/// </summary>
	public bool IsRequiredItemType(ItemType type)
	{
		if(RequiredLevel == 2)
		{
			return type == GetLevel2Item();
		}
		
		return type == GetLevel2Item() || type == GetLevel1Item();
	}
	
	public void OnHit(int damage = 1)
	{
		Hitpoints -= damage;
		
		OnGotHit();
		
		if(Hitpoints <= 0)
		{
			SpawnParticles();
			Destroy();
		}
	}
	
	protected void SpawnParticles()
	{
		if(Particles != null)
		{
			DebugUtil.Log(DebugType.Player);
			Instantiate(Particles, transform.position, Quaternion.identity);
		}
	}
	
	public void Destroy()
	{
		// Zero marks the obstacle as cleared, so OnMouseDown ignores further clicks; the object is
		// hidden and made unclickable rather than removed.
		Hitpoints = 0;

		if(this.GetComponent<BlockingObject>() != null)
		{
			this.GetComponent<BlockingObject>().RemoveBlocking();
		}
		if(this.GetComponent<BlockingAreaObject>() != null)
		{
			this.GetComponent<BlockingAreaObject>().RemoveBlocking();
		}

		Helper.SetVisibilityRecursively(gameObject, false);
		
		Helper.SetColliderEnabledRecursively(gameObject, false);
	}
	
	public void Restore(int hitpoints)
	{
		Hitpoints = hitpoints;
	
		if(this.GetComponent<BlockingObject>() != null)
		{
			// Restoring blocks again with BlockViaNormalCharacters.
			this.GetComponent<BlockingObject>().AddBlocking(AStar.BlockingType.BlockViaNormalCharacters);
		}
		if(this.GetComponent<BlockingAreaObject>() != null)
		{
			this.GetComponent<BlockingAreaObject>().AddBlocking();
		}
	
		Helper.SetVisibilityRecursively(gameObject, true);
		
		Helper.SetColliderEnabledRecursively(gameObject, true);
	}
	
	public override bool IsMainSerializable ()
	{
		return true;
	}

	public override string GetSerializationName ()
	{
		return "Obstacle";
	}

	public override int GetSerializationVersion ()
	{
		return 1;
	}

	protected override void OnSerialize (SerializerBaseWriter writer)
	{
		writer.Write("Hitpoints", Hitpoints);
	}

	protected override void OnDeserialize (SerializerBaseReader reader, int id, int version)
	{
		if(version >= 1)
		{
			Hitpoints = reader.ReadInt("Hitpoints");
			
			if(Hitpoints <= 0)
			{
				Destroy();
			}
		}
	}
}
