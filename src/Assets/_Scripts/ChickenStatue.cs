/*
 * Turns a stone chicken statue into a live golden chicken. A click in normal mode queues a player
 * task, but only while the stone child still exists. DestroyChicken shatters the stone and spawns
 * the chicken in front of the statue. It then sends the chicken toward a free spot near (46, 0,
 * 36) before letting it wander. Whether the stone is gone is saved and reapplied on load.
 */
using UnityEngine;

public class ChickenStatue : Serializable
{
	private GameObject StoneChicken;
	
	void Start()
	{
		// The first child is the stone figure; once destroyed it compares equal to null, which the
		// click check and OnSerialize rely on.
		StoneChicken = transform.GetChild(0).gameObject;
	}
	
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
		
		if(StoneChicken != null)
		{
			Control.GetPlayer().AddTask(new DestroyChickenStatueTask(this, Control.GetPlayer(), true), false);
			GameState.MouseDownUsed();
		}
	}
	
	public void DestroyChicken()
	{
		DebugUtil.Log(DebugType.Player);
		
		Instantiate(Control.GetEffectsManager().StoneFx, StoneChicken.transform.position, Quaternion.identity);
		Destroy(StoneChicken);
		Control.GetAudio().GetOneShotManager().PlayStoneImpact(transform.position);
		
		GameObject newChicken = Control.GetCharacterManager().CreateChicken(transform.position + transform.forward);
		Chicken chicken = newChicken.GetComponent<Chicken>();
		Invoke("PlayChickenSound", 0.3f);
		chicken.MakeGolden();
		// Wandering stays off while the wait and goto tasks run; the chicken's own
		// EnableMoveAround is invoked after 5 seconds.
		chicken.MoveAround = false;
		chicken.AddTask(new WaitTask(1.0f, chicken), false);
		chicken.AddTask(new GotoTask(Helper.FindNearestFreePosition(new Vector3(46, 0, 36)), chicken, false), false);
		chicken.Invoke("EnableMoveAround", 5f);
	}

	private void PlayChickenSound()
	{
		Control.GetAudio().GetOneShotManager().PlayChicken(transform.position);
	}
	
	public override string GetSerializationName ()
	{
		return "ChickenStatue";
	}
	
	public override int GetSerializationVersion ()
	{
		return 1;
	}
	
	protected override void OnSerialize (SerializerBaseWriter writer)
	{
		writer.Write("IsDestroyed", StoneChicken == null);
	}
	
	protected override void OnDeserialize (SerializerBaseReader reader, int id, int version)
	{
		if(version >= 1 && reader.ReadBool("IsDestroyed"))
		{
			Destroy(StoneChicken);
		}
	}
	
	public override bool IsMainSerializable ()
	{
		return true;
	}
}
