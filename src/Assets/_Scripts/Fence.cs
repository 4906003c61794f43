using UnityEngine;

// A fence piece on one grid cell. It enters GameState.Fences (gates and paths look there) and blocks
// its cell for AStar until it is broken down (health 0) or destroyed.
public class Fence : Serializable
{
	public float MaxHealth = 10f;

	private float Health;
	private bool IsRegistered = false;
	private int GridX;
	private int GridZ;

	private void Start()
	{
		if(!IsRegistered)
		{
			OnCreate();
		}
	}

	// called right after the fence was placed
	public void OnCreate()
	{
		Health = MaxHealth;
		Register();
	}

	public float GetHealth()
	{
		return Health;
	}

	public void SetHealth(float health)
	{
		Health = Mathf.Clamp(health, 0f, MaxHealth);
		UpdateBlocking();
	}

	public void SetHealthPercentage(float percentage)
	{
		SetHealth(MaxHealth * percentage);
	}

	public bool IsDestructed()
	{
		return Health <= 0f;
	}

	// take the fence away (chopped, picked up or cleared by the story)
	public void Destroy()
	{
		Unregister();
		Destroy(gameObject);
	}

	private void Register()
	{
		if(IsRegistered)
		{
			Unregister();
		}
		Vector3 gridPosition = Helper.GetGridPosition(transform.position);
		GridX = (int)gridPosition.x;
		GridZ = (int)gridPosition.z;
		if(GridX < 0 || GridZ < 0 || GridX >= GameState.GridSize || GridZ >= GameState.GridSize)
		{
			return;
		}
		GameState.Fences[GridX, GridZ] = this;
		IsRegistered = true;
		UpdateBlocking();
	}

	private void Unregister()
	{
		if(!IsRegistered)
		{
			return;
		}
		IsRegistered = false;
		// another fence may stand here already (e.g. one loaded from a savegame)
		if(GameState.Fences[GridX, GridZ] == this)
		{
			GameState.Fences[GridX, GridZ] = null;
			RemoveBlocking();
		}
	}

	// a broken fence lets everybody through
	private void UpdateBlocking()
	{
		if(!IsRegistered)
		{
			return;
		}
		if(IsDestructed())
		{
			RemoveBlocking();
		}
		else
		{
			AStar.Instance.AddToBlockingList(GridX, GridZ, AStar.BlockingType.Grid);
		}
	}

	private void RemoveBlocking()
	{
		if(AStar.Instance.GetBlockingType(new Vector3(GridX, 0f, GridZ)) == AStar.BlockingType.Grid)
		{
			AStar.Instance.RemoveFromBlockingList(GridX, GridZ);
		}
	}

	private void OnDestroy()
	{
		Unregister();
	}

	public override string GetSerializationName()
	{
		return "Fence";
	}

	public override int GetSerializationVersion()
	{
		return 1;
	}

	public override bool IsMainSerializable()
	{
		return true;
	}

	protected override void OnSerialize(SerializerBaseWriter writer)
	{
		writer.Write("Position", Helper.GetGridPosition(transform.position));
		writer.Write("Health", Health);
	}

	protected override void OnDeserialize(SerializerBaseReader reader, int id, int version)
	{
		if(version >= 1)
		{
			if(!reader.ReadToFollowing("Position"))
			{
				return;
			}
			transform.position = reader.ReadVector();
			Health = reader.ReadFloat("Health");
			Register();
		}
	}

	// the savegame brings its own fences: this one leaves the grid before it is destroyed
	protected override void OnPreDeserialize()
	{
		base.OnPreDeserialize();
		Unregister();
	}
}
