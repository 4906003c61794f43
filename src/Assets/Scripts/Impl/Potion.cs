/*
 * A thrown potion that stuns its target, then puts a potion back into the thrower's hand and
 * records whether the player threw it. A Zombie or ZombieWoods target is turned into a survivor
 * after a short delay. Survivors from player throws get queued tasks that walk them away or into
 * the customer queue.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class Potion : Throwable {
	
	public override void Throw (BaseCharacter target, BaseCharacter thrower, float stunTime=3.0f, float throwSpeed=15.0f, bool throwAtHead=true)
	{
		base.Throw (target, thrower, stunTime, throwSpeed, throwAtHead);
		
		
		thrower.CreateObjectInHand(ItemType.Potion);
		thrower.UpdateEstimatedStates();
		
		
		if(thrower == Control.GetPlayer())
		{

			WasThrownByPlayer = true;
		}	
	}
	
	/// <summary>
	/// Read only in TurnZombieIntoHuman, to decide whether the survivor gets follow-up tasks.
	/// </summary>
	bool WasThrownByPlayer = false;
	
	protected override void OnHit(float stunTime)
	{
		TargetZombie.OnThrownHit(0,stunTime);

		if(TargetZombie.GetComponent<Zombie>() != null || TargetZombie.GetComponent<ZombieWoods>() != null)
		{
			Helper.SetVisibilityRecursively(gameObject, false);
			// The potion is only hidden, not destroyed, so this delayed Invoke still runs on it
			// 0.9 s later.
			Invoke("TurnZombieIntoHuman", 0.9f);

			DebugUtil.Log(DebugType.Default);

			Instantiate(Control.GetEffectsManager().PoofFx, TargetZombie.transform.position + new Vector3(0, 1, 0), Quaternion.identity);

		}
		else
		{
			// Targets that are not zombies are only stunned, and the potion is removed after 0.2
			// s.
			Destroy(this.gameObject, 0.2f);
		}
	}

	void TurnZombieIntoHuman()
	{

		GameObject survivor = Control.GetCharacterManager().CreateDezombifiedCharacter(TargetZombie.GetComponent<BaseCharacter>());


		BaseCharacter survivorbase = survivor.GetComponent<BaseCharacter>();

		survivorbase.OnThrownHit(0,3);

		survivor.transform.position = Helper.GetGridPosition(TargetZombie.transform.position.x, TargetZombie.transform.position.z);

		survivor.transform.rotation = TargetZombie.transform.rotation;
		Destroy(this.gameObject);

		Destroy (TargetZombie.gameObject);
		
		
		
		if(WasThrownByPlayer)
		{


			if(Application.loadedLevelName == "Woods")
			{
				// Random.Range with ints excludes the upper bound, so the key ends in 1 to 5.
				survivorbase.AddTask(new ShowTextTask(Language.Get("TEXT_SURVIVOR_" + UnityEngine.Random.Range(1,6)), 5, 5, survivorbase));
				survivorbase.AddTask(new GotoTask(Helper.FindNearestGameObjectWithTag(survivorbase.transform.position, "WoodsEntrance").transform.position, survivorbase));
				survivorbase.AddTask(new DestroySelfTask(survivorbase));
			}
			else
			{
				// Outside the Woods, a 50% roll sends the survivor to the queue start as a
				// customer. Otherwise it walks to the nearest zombie spawner and removes itself.
				if(UnityEngine.Random.Range(0.0f,1.0f) < 0.5f)
				{
					survivorbase.AddTask(new ShowTextTask(Language.Get("TEXT_SURVIVOR_FOOD_" + UnityEngine.Random.Range(1,5)), 5, 5, survivorbase));
					survivorbase.AddTask(new GotoTask(new Vector3(54, 0, 41), survivorbase)); // queue start
					survivorbase.AddTask(new CustomerEnqueueTask(survivorbase));
				}
				else
				{
					survivorbase.AddTask(new ShowTextTask(Language.Get("TEXT_SURVIVOR_" + UnityEngine.Random.Range(1,6)), 5, 5, survivorbase));
					survivorbase.AddTask(new GotoTask(Helper.FindNearestGameObjectWithTag(survivorbase.transform.position, "ZombieSpawner").transform.position, survivorbase));
					survivorbase.AddTask(new DestroySelfTask(survivorbase));
				}
			}
			
			
		}
	}

}
