/*
 * Shows one of four child gate meshes, one per orientation, for a gate placed on the fence grid.
 * The orientation comes from which neighbouring cells in GameState.Fences hold a fence, and it is
 * recomputed on drop; while carried, the north-south variant is shown. A placed gate blocks all
 * AStar movement on its cell. Start sets this in normal play, OnDeserializationComplete sets it
 * after a load, and pickup and drop remove and restore it. FenceGateTrigger children call OnOpen
 * and OnClose to play the sounds.
 */
using UnityEngine;

public class FenceGate : Serializable
{
	private enum GateDirection
	{
		/// <summary>
		/// Saved as its int value, so reordering these members changes how stored games load.
		/// </summary>
		EW,
		NESW,
		NS,
		SENW
	}
	
	private FenceGateTrigger GateEW;
	private FenceGateTrigger GateNESW;
	private FenceGateTrigger GateNS;
	private FenceGateTrigger GateSENW;
	
	private GateDirection Direction = GateDirection.EW;
	
	public AudioClip OpenClip;
	public AudioClip CloseClip;
	
	private void Awake()
	{
		GateEW = transform.Find("Gate EW").GetComponent<FenceGateTrigger>();
		GateNESW = transform.Find("Gate NESW").GetComponent<FenceGateTrigger>();
		GateNS = transform.Find("Gate NS").GetComponent<FenceGateTrigger>();
		GateSENW = transform.Find("Gate SENW").GetComponent<FenceGateTrigger>();
		
		UpdateVisibility();
	}
	
	private void Start()
	{
		// During a load this is skipped, and OnDeserializationComplete registers the cell once the
		// saved state is in place.
		if(!GameState.IsDeserializing && !GetComponent<HandHeldObject>().IsPickedUp())
		{
			AStar.Instance.AddToBlockingList((int)transform.position.x, (int)transform.position.z, AStar.BlockingType.BlockEverything);
		}
	}

	private void UpdateVisibility()
	{
		HideAllGates();
		
		int x = (int)transform.position.x;
		int z = (int)transform.position.z;
		
		// Pairs on opposite sides are checked before single neighbours, and straight before
		// diagonal. Fences at x+1 and x-1 give EW, and a lone fence at z+1 gives NS. Only the +x
		// and +z sides are tested singly, so a lone fence at x-1 or z-1, or none at all, ends in
		// EW.
		if(GetComponent<HandHeldObject>().IsPickedUp() || (x == 0 && z == 0))
		{
			Direction = GateDirection.NS;
			GateNS.SetVisibility(true);
		}
		else if(GameState.Fences[x+1,z] != null && GameState.Fences[x-1,z] != null)
		{
			Direction = GateDirection.EW;
			GateEW.SetVisibility(true);
		}
		else if(GameState.Fences[x,z+1] != null && GameState.Fences[x,z-1] != null)
		{
			Direction = GateDirection.NS;
			GateNS.SetVisibility(true);
		}
		else if(GameState.Fences[x+1,z+1] != null && GameState.Fences[x-1,z-1] != null)
		{
			Direction = GateDirection.NESW;
			GateNESW.SetVisibility(true);
		}
		else if(GameState.Fences[x+1,z-1] != null && GameState.Fences[x-1,z+1] != null)
		{
			Direction = GateDirection.SENW;
			GateSENW.SetVisibility(true);
		}
		else if(GameState.Fences[x+1,z] != null)
		{
			Direction = GateDirection.EW;
			GateEW.SetVisibility(true);
		}
		else if(GameState.Fences[x,z+1] != null)
		{
			Direction = GateDirection.NS;
			GateNS.SetVisibility(true);
		}
		else if(GameState.Fences[x+1,z+1] != null)
		{
			Direction = GateDirection.NESW;
			GateNESW.SetVisibility(true);
		}
		else if(GameState.Fences[x+1,z-1] != null)
		{
			Direction = GateDirection.SENW;
			GateSENW.SetVisibility(true);
		}
		else
		{
			Direction = GateDirection.EW;
			GateEW.SetVisibility(true);
		}
	}
	
	private void HideAllGates()
	{
		GateEW.SetVisibility(false);
		GateNESW.SetVisibility(false);
		GateNS.SetVisibility(false);
		GateSENW.SetVisibility(false);		
	}
	
	private void SetDirection(GateDirection direction)
	{
		HideAllGates();
		Direction = direction;
		switch(Direction)
		{
			case GateDirection.EW:
				GateEW.SetVisibility(true);
				break;
			case GateDirection.NS:
				GateNS.SetVisibility(true);
				break;
			case GateDirection.NESW:
				GateNESW.SetVisibility(true);
				break;
			case GateDirection.SENW:
				GateSENW.SetVisibility(true);
				break;
		}
	}
	
	private void OnPickedUp()
	{
		AStar.Instance.RemoveFromBlockingList((int)transform.position.x, (int)transform.position.z);

		HideAllGates();
		GateNS.SetVisibility(true);
	}
	
	private void OnDropped()
	{
		AStar.Instance.AddToBlockingList((int)transform.position.x, (int)transform.position.z, AStar.BlockingType.BlockEverything);

		UpdateVisibility();
	}
	
	public override string GetSerializationName ()
	{
		return "FenceGate";
	}
	
	public override int GetSerializationVersion ()
	{
		return 1;
	}
	
	protected override void OnSerialize (SerializerBaseWriter writer)
	{
		writer.Write("Direction", (int)Direction);
	}
	
	protected override void OnDeserialize (SerializerBaseReader reader, int id, int version)
	{
		if(version >= 1)
		{
			// The saved direction is applied directly instead of being recomputed from neighbours.
			SetDirection((GateDirection)reader.ReadInt("Direction"));
		}
	}
	
	public override bool IsMainSerializable ()
	{
		return true;
	}
	
	public override void OnDeserializationComplete ()
	{
		if(!GetComponent<HandHeldObject>().IsPickedUp())
		{
			AStar.Instance.AddToBlockingList((int)transform.position.x, (int)transform.position.z, AStar.BlockingType.BlockEverything);
		}
	}
	
	public void OnOpen()
	{
		Control.GetAudio().PlayOneShot(OpenClip, transform.position, 0.5f, false);
	}
	
	public void OnClose()
	{
		Control.GetAudio().PlayOneShot(CloseClip, transform.position, 0.5f, false);
	}
}
