/*
 * Runs the day-cycle and spawning logic for a chapter that mixes farming, a restaurant and
 * zombies. Per-frame callers drive UpdateDays, which detects when the day wraps around, and
 * UpdateSpawnTimes, which counts down timers for customers and three zombie levels. Spawn rates
 * come from the dish progress database, keyed by the number of dishes accepted; peaceful mode
 * overrides the zombie rates. Both update methods do nothing unless this chapter is the
 * storyteller's current one. Trade and build hooks turn bought deeds into animals and stock the
 * merchant as upgrades or dishes are unlocked.
 */
using UnityEngine;
using System;

public abstract class BaseFFYLChapter : BaseChapter
{
	/// <summary>
	/// Used only by OnUpgradeBuilt; each stocking case calls it directly, so it has to be set
	/// before any of those upgrades is built.
	/// </summary>
	protected Merchant						Merchant;

	/// <summary>
	/// Cached on first use by GetNumberOfZombies, together with the Treadmill component below.
	/// </summary>
	private UpgradeData						TreadmillUpgrade;
	private Treadmill						Treadmill;
	

	protected BaseFFYLChapter()
	{
	}


	protected void UpdateDays()
	{
		if ( Control.GetStoryteller().CurrentChapter != this )
		{
			return;
		}

		// A wrap from above 0.9 to below 0.1 marks a new day, e.g. 0.95 on one call then 0.02 on
		// the next fires OnNextDay once. The initial -1 prevents a trigger on the very first call.
		if(LastDayProgress != -1f && LastDayProgress > 0.9f && Control.GetDaycycle().GetProgress() < 0.1f)
		{
			OnNextDay();
		}
		LastDayProgress = Control.GetDaycycle().GetProgress();
	}


	protected virtual float GetNumberOfCustomers()	
	{
		return Control.GetDishManager().ProgressDatabase.GetNumberOfCustomers( GameState.DishesAccepted );
	}

	/// <summary>
	/// In peaceful mode, level-1 zombies come only at a rate of 2, and only while the treadmill is
	/// built and has no treading zombie; otherwise the rate is 0.
	/// </summary>
	protected virtual float GetNumberOfZombies()
	{
		if ( GameState.PeacefulMode )
		{
			if ( TreadmillUpgrade == null )
			{
				TreadmillUpgrade = Control.GetUpgradeDatabase().GetEntry( "UPGRADE_TREADMILL" );
			}
			if ( TreadmillUpgrade != null && TreadmillUpgrade.Upgrade.GetWasUpgraded() )
			{
				if ( Treadmill == null )
				{
					Treadmill = TreadmillUpgrade.Upgrade.GetComponent<Treadmill>();
				}
				if( Treadmill.GetTreadingZombie() == null )
				{
					return 2;
				}
			}
			return 0;
		}
		return Control.GetDishManager().ProgressDatabase.GetNumberOfZombies( GameState.DishesAccepted );
	}

	protected virtual float GetNumberOfZombies2()
	{
		if ( GameState.PeacefulMode )
		{
			return 0;
		}
		return Control.GetDishManager().ProgressDatabase.GetNumberOfZombies2( GameState.DishesAccepted );
	}

	protected virtual float GetNumberOfZombies3()
	{
		if ( GameState.PeacefulMode )
		{
			return 0;
		}
		return Control.GetDishManager().ProgressDatabase.GetNumberOfZombies3( GameState.DishesAccepted );
	}

	/// Prevents the upgrade from appearing in the hint upgrades. Also prevents the build button from appearing in the upgrade menu.
	/// Returning true will allow both events.
	public override bool IsUpgradeAllowed( string upgrade )
	{
		// Both listed upgrades are hidden from hints and have no build button in this chapter.
		switch ( upgrade )
		{
			case "UPGRADE_LABORATORY_BENCH":
				return false;
			case "UPGRADE_TREADMILL":
				return false;
			default:
				return true;
		}
	}



	/// <summary>
	/// Timers count down by GameState.deltaTime. The customer timer starts at 1, so the first
	/// customer check comes shortly after start. A zombie timer at -1 is idle until
	/// UpdateZombieSpawnTime sees a positive rate.
	/// </summary>
	protected float TimeUntilNextCustomer		= 1;
	protected float TimeUntilNextZombie			= -1;
	protected float TimeUntilNextZombie2		= -1;
	protected float TimeUntilNextZombie3		= -1;
	protected float LastDayProgress				= -1;


	protected void UpdateSpawnTimes()
	{
		if ( Control.GetStoryteller().CurrentChapter != this )
		{
			return;
		}

		if ( TimeUntilNextCustomer > 0 )
		{
			TimeUntilNextCustomer -= GameState.deltaTime;
			if ( TimeUntilNextCustomer <= 0 )
			{
				// A customer only appears early in the day (progress 0.1 to 0.5) and once both
				// kitchen and seats are built, but the timer is rescheduled either way.
				if( Control.GetDaycycle().GetProgress() > 0.1f && Control.GetDaycycle().GetProgress() < 0.5f
					&& Control.GetUpgradeDatabase().WasUpgraded("UPGRADE_KITCHEN") 
					&& Control.GetUpgradeDatabase().WasUpgraded("UPGRADE_SEATS"))
				{
					SpawnCustomer();
				}
				float numberOfCustomers = GetNumberOfCustomers();
				if ( numberOfCustomers == 0 )
				{
					// An infinite timer never reaches zero again, so customer spawning stays off
					// even if the rate later rises.
					TimeUntilNextCustomer = float.PositiveInfinity;
				}
				else
				{
					// E.g. 4 customers gives an average of 60, so the next wait is drawn between
					// 45 and 75.
					float averageWaitTate = 240 / numberOfCustomers;
					TimeUntilNextCustomer = UnityEngine.Random.Range( averageWaitTate - 15, averageWaitTate + 15 );
				}
			}
		}

		UpdateZombieSpawnTime( ref TimeUntilNextZombie, GetNumberOfZombies(), 1 );
		UpdateZombieSpawnTime( ref TimeUntilNextZombie2, GetNumberOfZombies2(), 2 );
		UpdateZombieSpawnTime( ref TimeUntilNextZombie3, GetNumberOfZombies3(), 3);

	}

	/// <summary>
	/// The timer is passed by ref so one routine can drive all three zombie levels. A positive
	/// value counts down; a value of 0 or below is idle and restarts at 15 once numberOfZombies
	/// becomes positive.
	/// </summary>
	private void UpdateZombieSpawnTime( ref float timeUntilNextZombie, float numberOfZombies, int zombieLevel)
	{
		if ( timeUntilNextZombie > 0 )
		{
			timeUntilNextZombie -= GameState.deltaTime;
			if ( timeUntilNextZombie <= 0 )
			{
				// Zombies only appear in the late part of the day (progress 0.64 to 0.82); outside
				// that window a firing timer is just rescheduled.
				if ( Control.GetDaycycle().GetProgress() > 0.64f && Control.GetDaycycle().GetProgress() < 0.82f )
				{
					Control.GetStoryteller().SpawnZombie( 1, zombieLevel );
				}
				if ( numberOfZombies == 0 )
				{
					timeUntilNextZombie = -1;
				}
				else
				{
					// E.g. 3 zombies with DifficultyModifier 1.5: 108/3 = 36, 36/1.5 = 24, so the
					// next wait is drawn between 14 and 34.
					float averageWaitTate = 108 / numberOfZombies;
					averageWaitTate /= GameState.DifficultyModifier;
					timeUntilNextZombie = UnityEngine.Random.Range( averageWaitTate - 10, averageWaitTate + 10 );
				}
			}
		}
		else if ( numberOfZombies > 0 )
		{
			timeUntilNextZombie = 15;
		}
	}


	protected void HandleGoldenShovelDig( Vector3 digPosition )
	{
		Vector3 goldenShovelPosition = new Vector3( 75, 0, 35 );
		// do the secret shovel placement
		goldenShovelPosition = new Vector3( 17, 0, 34);
		// The golden shovel drops only when this exact dig position is hit, the player has no
		// equipped golden shovel, and the nearest-object search finds no golden-tool shovel.
		if ( digPosition == goldenShovelPosition && !Control.GetPlayer().HasTool( ItemType.TOOL_SHOVEL_GOLDEN_EQUIPPED ) )
		{
			if ( Helper.FindNearestGameObjectWithTag<HandHeldObject>( Control.GetPlayer().transform.position, "GoldenTool", item => item.ItemType == ItemType.TOOL_SHOVEL_GOLDEN ) == null )
			{
				LootDropper.Drop( ItemType.TOOL_SHOVEL_GOLDEN, digPosition );
			}
		}
	}

	protected virtual void OnNextDay()
	{

	}

	public override void OnTradeFinished( BaseCharacter trader )
	{
		// we need to do this after trading because otherwise the NPCs get holes in their textures, which will then flicker on the upgrade result screen!
		while ( Control.GetPlayer().GetInventory().GetAmount( ItemType.DEED_CHICKEN_COOP ) > 0 )
		{
			Control.GetPlayer().GetInventory().TakeItem( ItemType.DEED_CHICKEN_COOP, 1 );
			Control.GetCharacterManager().CreateChicken( new Vector3( 45, 0, 36 ) );	// just a guess for the final position
		}
		while ( Control.GetPlayer().GetInventory().GetAmount( ItemType.DEED_COW_TROUGH ) > 0 )
		{
			Control.GetPlayer().GetInventory().TakeItem( ItemType.DEED_COW_TROUGH, 1 );
			Control.GetCharacterManager().CreateCow( new Vector3( 33, 0, 33 ) );			// just a guess for the final position
		}
	}


	public override void OnUpgradeBuilt( string upgrade )
	{
		// Cases cover both upgrade ids and dish ids. The kitchen gives the player starter items
		// directly; the other cases add stock to the merchant, and spaghetti and pancake add
		// nothing.
		switch ( upgrade )
		{
			case "UPGRADE_KITCHEN":
				Control.GetPlayer().GetInventory().PutItem( ItemType.SEED_CUCUMBER, 3, false );
				Control.GetPlayer().GetInventory().PutItem( ItemType.SEEDLING_TREE_PUMPKIN, 2, false );
				Control.GetPlayer().GetInventory().PutItem( ItemType.TOOL_GRAPE_HARVESTER, 1, false );
				break;
			case "UPGRADE_CHICKEN_COOP":
				Merchant.AddItem( ItemType.DEED_CHICKEN_COOP, 10, 4 );
				Merchant.AddItem( ItemType.SEED_GARLIC, 50, 30 );
				break;
			case "UPGRADE_COW_TROUGH":
				Merchant.AddItem( ItemType.DEED_COW_TROUGH, 5, 2 );
				Merchant.AddItem( ItemType.SEED_CORN, 10, 4 );
				break;
			case "UPGRADE_APPLE_JUICER":
				Merchant.AddItem( ItemType.SEED_TOMATO_CHERRY, 50, 30 );
				break;
			case "UPGRADE_GRAPE_JUICER":
				Merchant.AddItem( ItemType.SEED_GRAPE, 10, 4 );
				break;
			case "ITEM_DISH_BAKED_CORN":
				Merchant.AddItem( ItemType.SEED_CARROT, 10, 4 );
				Merchant.AddItem( ItemType.SEED_PEPPER, 50, 30 );
				Merchant.AddItem( ItemType.TOOL_HOE_GOLDEN, 1, 0 );
				break;
			case "ITEM_DISH_BAKED_POTATO":
				Merchant.AddItem( ItemType.SEED_ONION, 10, 4 );
				Merchant.AddItem( ItemType.SEED_TOMATO, 50, 30 );
				Merchant.AddItem( ItemType.TOOL_PATTERN_GOLDEN, 1, 0 );
				break;
			case "ITEM_DISH_MIXED_VEGGIES":
				Merchant.AddItem( ItemType.SEED_BEAN, 10, 4 );
				Merchant.AddItem( ItemType.SEED_PUMPKIN_GIANT, 50, 30 );
				Merchant.AddItem( ItemType.TOOL_WATERING_CAN_GOLDEN, 1, 0 );
				break;
			case "ITEM_DISH_TOMATO_SALAD":
				Merchant.AddItem( ItemType.SEED_RADISH, 10, 4 );
				Merchant.AddItem( ItemType.SEED_SALAD, 50, 30 );
				Merchant.AddItem( ItemType.TOOL_TROWEL_GOLDEN, 1, 0 );
				break;
			case "ITEM_DISH_FRIED_EGG":
				Merchant.AddItem( ItemType.SEED_CHILI, 10, 4 );
				Merchant.AddItem( ItemType.SEED_SUNFLOWER, 50, 30 );
				Merchant.AddItem( ItemType.TOOL_PICKAXE_GOLDEN, 1, 0 );
				break;
			case "ITEM_DISH_PUMPKIN_SOUP":
				Merchant.AddItem( ItemType.SEED_ZUCCHINI, 10, 4 );
				Merchant.AddItem( ItemType.SEED_EGGPLANT, 50, 30 );
				Merchant.AddItem( ItemType.TOOL_TREE_TRIMMING_SHEARS_GOLDEN, 1, 0 );
				break;
			case "ITEM_DISH_MIXED_SALAD":
				Merchant.AddItem( ItemType.SEED_STRAWBERRY, 10, 4 );
				Merchant.AddItem( ItemType.TOOL_AXE_GOLDEN, 1, 0 );
				break;
			case "ITEM_DISH_HOTPOT":
				Merchant.AddItem( ItemType.SEED_RAKE, 10, 4 );
				Merchant.AddItem( ItemType.TOOL_STEAMING_DEVICE_GOLDEN, 1, 0 );
				break;
			case "ITEM_DISH_SPAGHETTI":
				break;
			case "ITEM_DISH_PANCAKE":
				break;
		}
	}
}
