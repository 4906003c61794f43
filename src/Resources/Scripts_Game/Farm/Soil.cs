/*
 * Models one tile of farm soil that holds at most one plant and tracks humidity and fertility,
 * both kept in 0..1. Start hides the stone borders shared with neighbouring soil tiles found
 * through the terrain. It then loads five soil materials and picks one from the current humidity.
 * Remove shows those borders on the neighbours again before the terrain forgets the position.
 * Update drains both values each frame while a NormalPlant grows here, toggles withering and
 * destroys the plant at zero. OnMouseDown turns a click into queued player tasks chosen from the
 * plant's kind and the item the player is expected to hold.
 */
using UnityEngine;
using System;

public class Soil : Serializable {
	
	private enum DoTask { Harvest, Fertilize, Water }

	/// <summary>
	/// Set through SetPlant. A null value means an empty tile, which OnMouseDown treats as ready
	/// for sowing or for removal with a shovel.
	/// </summary>
	private BasePlant Plant;

	/// <summary>
	/// Starts full, and SetPlant resets it to 1 when a plant is placed outside deserialization.
	/// Below GameState.WitheredThreshold the plant is marked withered, and at exactly 0 it dies.
	/// </summary>
	public float Humidity = 1f;
	/// <summary>
	/// SetPlant raises it to a random value between the minimum and maximum initial fertility when
	/// it is below the minimum. A value already above the minimum is kept.
	/// </summary>
	public float Fertility = 0f;


	/// <summary>
	/// Border meshes on each side. Start and Remove toggle their renderers so that two adjacent
	/// soil tiles show no stones between them.
	/// </summary>
	public GameObject TopStones;
	public GameObject LeftStones;
	public GameObject RightStones;
	public GameObject BottomStones;

	public Color HumidColor;
	public Color DryColor;
	
	/// <summary>
	/// Loaded in Start and chosen by OnHumidityUpdate in 0.2-wide humidity bands.
	/// </summary>
	private Material Soil10;
	private Material Soil08;
	private Material Soil06;
	private Material Soil04;
	private Material Soil02;


	
	/// <summary>
	/// Each of the four neighbour checks hides the border on both tiles, so the tile placed later
	/// fixes the seam for both. For example, a new tile at (5,0,3) with soil at (6,0,3) hides its
	/// own RightStones and that neighbour's LeftStones.
	/// </summary>
	void Start () {
		if(Control.GetTerrain().HasSoil(transform.position+new Vector3(1, 0, 0))) {
			RightStones.renderer.enabled = false;
			Control.GetTerrain().GetSoil(transform.position + new Vector3(1, 0, 0)).LeftStones.renderer.enabled = false;
		}
		if(Control.GetTerrain().HasSoil(transform.position+new Vector3(-1, 0, 0))) {
			LeftStones.renderer.enabled = false;
			Control.GetTerrain().GetSoil(transform.position + new Vector3(-1, 0, 0)).RightStones.renderer.enabled = false;
		}
		if(Control.GetTerrain().HasSoil(transform.position+new Vector3(0, 0, 1))) {
			TopStones.renderer.enabled = false;
			Control.GetTerrain().GetSoil(transform.position + new Vector3(0, 0, 1)).BottomStones.renderer.enabled = false;
		}
		if(Control.GetTerrain().HasSoil(transform.position+new Vector3(0, 0, -1))) {
			BottomStones.renderer.enabled = false;
			Control.GetTerrain().GetSoil(transform.position + new Vector3(0, 0, -1)).TopStones.renderer.enabled = false;
		}
		
		// These must be loaded before OnHumidityUpdate runs, otherwise the material fields would
		// still be null when assigned.
		Soil10 = (Material)Resources.Load("Soil/Soil10");
		Soil08 = (Material)Resources.Load("Soil/Soil08");
		Soil06 = (Material)Resources.Load("Soil/Soil06");
		Soil04 = (Material)Resources.Load("Soil/Soil04");
		Soil02 = (Material)Resources.Load("Soil/Soil02");
		
		
		OnHumidityUpdate();
	}
	

	/// <summary>
	/// Only soil holding a NormalPlant changes. Empty soil and other plant kinds keep their values.
	/// Each loss is GameState.deltaTime times the product of the global, difficulty and per-plant
	/// modifiers.
	/// </summary>
	void Update () {
		if(Plant != null && Plant.GetComponent<NormalPlant>() != null) {
			NormalPlantData plantData = Plant.GetComponent<NormalPlantData>();
			
			Humidity -= GameState.deltaTime * GameState.HumdidityLossModifier * GameState.DifficultyModifier * plantData.HumidityLossModifier;

			// Fertility drains only while the plant is growing. Once GetGrowProgress reaches 1,
			// fertility holds steady.
			if(Plant.GetComponent<NormalPlant>().GetGrowProgress() < 1)
				Fertility -= GameState.deltaTime * GameState.FertilityLossModifier * GameState.DifficultyModifier * plantData.FertilityLossModifier;
			
			// Clamping before the checks below makes the == 0 test reachable, because any
			// overshoot below zero becomes exactly 0.
			Humidity = Mathf.Clamp01(Humidity);
			OnHumidityUpdate();
			
			Fertility = Mathf.Clamp01(Fertility);
			
			// At exactly the threshold neither branch runs, so the withered flag keeps its
			// previous state.
			if(Humidity < GameState.WitheredThreshold && !Plant.IsWithered)
				Plant.IsWithered = true;
			else if(Humidity > GameState.WitheredThreshold && Plant.IsWithered)
				Plant.IsWithered = false;
			
			
			// Plant is not cleared here. Unity's overloaded null comparison treats the destroyed
			// object as null once destruction completes, so draining stops and difficulty is
			// reduced only for that frame's check.
			if(Humidity == 0 || Fertility == 0) {
				// death of plant
				Destroy(Plant.gameObject);
				GameState.ReduceDifficulty(0.2f);
			}
		}
	}
	
	
	/// <summary>
	/// While GameState.IsFinishingDeserialization is set, the loaded humidity and fertility are
	/// kept. Otherwise a fresh plant gets full humidity and at least the minimum initial fertility.
	/// </summary>
	public void SetPlant(BasePlant plant) {
		Plant = plant;
		if(!GameState.IsFinishingDeserialization) {
			Humidity = 1f;
			
			if(Fertility < GameState.MinimumInitialFertility)
				Fertility = UnityEngine.Random.Range(GameState.MinimumInitialFertility, GameState.MaximumInitialFertility);
		}
	}
	public BasePlant GetPlant() {
		return Plant;
	}
	
	
	public float GetFertility() {
		return Fertility;
	}
	public float GetHumidity() {
		return Humidity;
	}
	
	/// <summary>
	/// Adds and clamps. For example, 0.9 plus 0.3 gives 1, and a negative amount can lower the
	/// value to 0 but not below. Fertility has no visual, so no material refresh follows.
	/// </summary>
	public void AddFertility(float amount) {
		Fertility = Mathf.Clamp01(Fertility + amount);
	}
	/// <summary>
	/// Humidity changes also refresh the soil material, unlike the fertility setters.
	/// </summary>
	public void AddHumidity(float amount) {
		Humidity = Mathf.Clamp01(Humidity + amount);
		OnHumidityUpdate();
	}
	
	public void SetFertility(float amount) {
		Fertility = Mathf.Clamp01(amount);
	}
	public void SetHumidity(float amount) {
		Humidity = Mathf.Clamp01(amount);
		OnHumidityUpdate();
	}
	
	
	/// <summary>
	/// Sprinklers drop their reference to this tile first. Then the neighbours get their facing
	/// borders back and the terrain position is removed, with Destroy coming last.
	/// </summary>
	public void Remove() {
	
		// remove this soil from any sprinklers that are serving it
		GameObject[] sprinklers = GameObject.FindGameObjectsWithTag("Sprinkler");
		foreach(GameObject go in sprinklers) {
			go.GetComponent<Sprinkler>().RemoveSoil(this);
		}
		
		
		// Only the neighbour's facing border is re-enabled, because this tile's own borders
		// disappear with its GameObject.
		if(Control.GetTerrain().HasSoil(transform.position + new Vector3(1, 0, 0))) {
			Control.GetTerrain().GetSoil(transform.position + new Vector3(1, 0, 0)).LeftStones.renderer.enabled = true;
		}
		if(Control.GetTerrain().HasSoil(transform.position + new Vector3(-1, 0, 0))) {
			Control.GetTerrain().GetSoil(transform.position + new Vector3(-1, 0, 0)).RightStones.renderer.enabled = true;
		}
		if(Control.GetTerrain().HasSoil(transform.position + new Vector3(0, 0, 1))) {
			Control.GetTerrain().GetSoil(transform.position + new Vector3(0, 0, 1)).BottomStones.renderer.enabled = true;
		}
		if(Control.GetTerrain().HasSoil(transform.position + new Vector3(0, 0, -1))) {
			Control.GetTerrain().GetSoil(transform.position + new Vector3(0, 0, -1)).TopStones.renderer.enabled = true;
		}
		
		
		Control.GetTerrain().RemoveSoilPosition(transform.position);
		Destroy(gameObject);
	}
	
	
	/// <summary>
	/// Maps humidity onto five materials by falling thresholds. For example, 0.65 gives Soil08, 0.8
	/// gives Soil10 and 0.19 gives Soil02.
	/// </summary>
	private void OnHumidityUpdate() {
		if(Humidity >= 0.8) renderer.material=Soil10;
		else if(Humidity >= 0.6) renderer.material=Soil08;
		else if(Humidity >= 0.4) renderer.material=Soil06;
		else if(Humidity >= 0.2) renderer.material=Soil04;
		else renderer.material=Soil02;
	}
	
	
	/// <summary>
	/// Ignored outside normal mode, or when the click was already consumed or lies over the GUI.
	/// Most checks read EstimatedObjectInHand and EstimatedItemAmount rather than the held object
	/// itself. Every path that queues a task marks the click as used and returns.
	/// </summary>
	public void OnMouseDown() {
		if(GameState.Mode != GameMode.Normal) return;
		if(GameState.IsMouseDownUsed || GameState.IsMouseOverGui) return;
		
		
		PlayerBehavior player = Control.GetPlayer();
		
		
		// destroy the empty field if we hold the shovel
		
		if(GetPlant() == null && (player.EstimatedObjectInHand == ItemType.ToolShovelLevel1 || player.EstimatedObjectInHand == ItemType.ToolShovelLevel2)) {
			// An empty tile clicked with either shovel is queued for removal.
			// UpdateEstimatedStates is called only on this path.
			player.AddTask(new DestroySoilTask(this, player, true), false, false);
			player.UpdateEstimatedStates();
			GameState.MouseDownUsed();
			return;
		}
		

		
		
		// The current tool is discarded unless a shovel is actually held over a planted tile. The
		// one exception keeps a scythe when the tile holds a GrasPlant.
		if(GetPlant() == null || (player.GetObjectInHandType() != ItemType.ToolShovelLevel1 && player.GetObjectInHandType() != ItemType.ToolShovelLevel2)) {
			if (GetPlant() != null && GetPlant().GetComponent<GrasPlant>() != null &&
			    (player.EstimatedObjectInHand == ItemType.ToolScytheLevel1 || player.EstimatedObjectInHand == ItemType.ToolScytheLevel2))
				
			{
				// keep scythe
			}
			else
				player.DiscardTool();
		}
		
		
		// When the tile is empty and the hand is empty, control reaches the else branch, but every
		// check there needs a plant. So that case, like a non-seed item on an empty tile, ends at
		// the terrain fallback.
		if(GetPlant() == null && player.EstimatedObjectInHand != ItemType.None) {
			// Seeds are recognised by numeric ItemType range, so every seed type must be declared
			// between CornSeed and SaladSeed.
			if((int)player.EstimatedObjectInHand >= (int)ItemType.CornSeed && (int)player.EstimatedObjectInHand <= (int)ItemType.SaladSeed && player.EstimatedItemAmount > 0) {
				// is seed -> sow task
				player.AddTask(new SowTask(gameObject, player, true), false, false);
				GameState.MouseDownUsed();
				return;
			}
		}
		else {
			// has plant
			if(GetPlant() != null && GetPlant().GetComponent<GrasPlant>() != null) {
				
				// Water
				if((player.EstimatedObjectInHand == ItemType.WateringCanLevel1 || player.EstimatedObjectInHand == ItemType.WateringCanLevel2) && player.EstimatedItemAmount > 0) {
					// water task
					player.AddTask(new WaterTask(this, player, true), false, false);
					GameState.MouseDownUsed();
					return;
				}
				
				
				// Fertilize
				if(player.EstimatedObjectInHand == ItemType.BucketOfWater && player.EstimatedItemAmount > 0) {
					// fertilize task
					player.AddTask(new FertilizeTask(this, player, true), false, false);
					GameState.MouseDownUsed();
					return;
				}
				
				// Destroy with shovel
				if((player.EstimatedObjectInHand == ItemType.ToolShovelLevel1 || player.EstimatedObjectInHand == ItemType.ToolShovelLevel2)) {
					// destroy task
					player.AddTask(new ScrapPlantTask(this, player, true), false, false);
					GameState.MouseDownUsed();
					return;
				}
				
				
				// Harvest
				if(Plant.IsFullyGrown() && Plant.CanBeHarvested()) {
					// Grass harvesting needs a scythe. If none is in hand, a nearby level 1 scythe
					// is preferred over level 2, and the harvest is queued after fetching it. With
					// neither scythe, the player only walks over and shows a cross.
					if(player.EstimatedObjectInHand != ItemType.ToolScytheLevel1 && player.EstimatedObjectInHand != ItemType.ToolScytheLevel2) {
						if(player.HasTool(ItemType.ToolScytheLevel1)) {
							// take scythe that we have close by
							player.AddTask(new CreateObjectInHandTask(ItemType.ToolScytheLevel1, player, false), false, false);
						}
						else if(player.HasTool(ItemType.ToolScytheLevel2)) {
							// take scythe that we have close by
							player.AddTask(new CreateObjectInHandTask(ItemType.ToolScytheLevel2, player, false), false, false);
						}
						else {
							// goto plant first
							player.AddTask(new GotoTask(this.transform.position, player, true, false), false, false);
							// and show cross here
							player.AddTask(new SpeechPopupTask(SpeechPopupType.Speech, SpeechPopupImages.Cross, player, ItemType.ToolScytheLevel1), false, false);
							GameState.MouseDownUsed();
							return;
						}
					}
					
					// harvest task
					player.AddTask(new HarvestGrasTask(this, player, true), false, false);
					GameState.MouseDownUsed();
					return;
				}


				// Every path in this grass block returns, so a click on grass is always consumed.
				// Anything not handled above becomes a talk task.
				player.AddTask(new TalkToPlantTask(this, player, true), false, false);
				GameState.MouseDownUsed();
				return;
			}
			
			// A planted tile with something in hand; grass has already been handled above.
			if(GetPlant() != null && player.EstimatedObjectInHand != ItemType.None) {
				// do basic tasks here
				
				
				// Harvest
				if(player.EstimatedObjectInHand == ItemType.Basket && Plant.IsFullyGrown() &&
				   Plant.CanBeHarvested() && GetPlant().GetComponent<GrasPlant>() == null) {
					// harvest task
					player.AddTask(new HarvestTask(this, player, true, true), false, false);
					GameState.MouseDownUsed();
					return;
				}

				// Destroy with shovel
				if((player.EstimatedObjectInHand == ItemType.ToolShovelLevel1 || player.EstimatedObjectInHand == ItemType.ToolShovelLevel2)) {
					// destroy task
					player.AddTask(new ScrapPlantTask(this, player, true), false, false);
					GameState.MouseDownUsed();
					return;
				}
				
				
				if(player.EstimatedObjectInHand == ItemType.WateringCanLevel1 || player.EstimatedObjectInHand == ItemType.WateringCanLevel2) {
					// A ripe plant above the withered threshold, with the last queued task not a
					// WaterTask, is harvested instead of watered. The can is dropped on the
					// nearest patch without soil, the player walks to a nearest neighbour
					// position, and a forced harvest follows.
					if(Plant.IsFullyGrown() && Plant.CanBeHarvested() && Humidity > GameState.WitheredThreshold && player.GetTaskQueue().GetLastTask().GetType() != typeof(WaterTask)) {
						player.AddTask(new DropObjectTask(FarmTerrain.FindNearestPatchWithoutSoil(this.transform.position), player, false), false, false);
						player.AddTask(new GotoTask(Helper.GetNearestNeighbour(transform.position, player.EstimatedPosition, player.GetCharacterWeight(), true), player, true, false), false, false);
						player.AddTask(new HarvestTask(this, player, true, true), false, false); // force harvest
						GameState.MouseDownUsed();
						return;
					}
					else {
						player.AddTask(new WaterTask(this, player, true), false, false);
						GameState.MouseDownUsed();
						return;
					}
					
				}
				else if(player.EstimatedObjectInHand == ItemType.BucketOfWater) {
					if(GetPlant() != null) {
						// This uses the same harvest-instead rule as the watering can, but
						// compares Fertility and checks for a FertilizeTask as the last queued
						// task.
						if(Plant.IsFullyGrown() && Plant.CanBeHarvested() && Fertility > GameState.WitheredThreshold && player.GetTaskQueue().GetLastTask().GetType() != typeof(FertilizeTask)) {
							player.AddTask(new DropObjectTask(FarmTerrain.FindNearestPatchWithoutSoil(this.transform.position), player, false), false, false);
							player.AddTask(new GotoTask(Helper.GetNearestNeighbour(transform.position, player.EstimatedPosition, player.GetCharacterWeight(), true), player, true, false), false, false);
							player.AddTask(new HarvestTask(this, player, true, true), false, false); // force harvest
							GameState.MouseDownUsed();
							return;
						}
						else {
							player.AddTask(new FertilizeTask(this, player, true), false, false);
							GameState.MouseDownUsed();
							return;
						}
					}
				}
				else {
					// with hands
					
					if(Plant.IsFullyGrown() && Plant.CanBeHarvested()) {
						// A ripe plant clicked with an unrelated item shows the no-hands popup
						// three units above the tile, and the player still walks there.
						Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.NoHands, gameObject, new Vector3(0, 3, 0), new Vector2(0, 0));
					}
					
					player.AddTask(new GotoTask(transform.position, player, true, false), false, false);
					GameState.MouseDownUsed();
					return;
				}
			}
			else if(GetPlant() != null && player.EstimatedObjectInHand == ItemType.None) {
				// with hands
				if(Plant.IsFullyGrown() && Plant.CanBeHarvested()) {
					// With empty hands, a ripe plant is harvested directly. Otherwise the player
					// talks to it.
					player.AddTask(new HarvestTask(this, player, true, true), false, false);
					GameState.MouseDownUsed();
					return;
				}

				player.AddTask(new TalkToPlantTask(this, player, true), false, false);
				GameState.MouseDownUsed();
				return;
			}
		}
		

		
		// Reached only when no branch queued a task, so the click is handled as a plain terrain
		// click at this tile.
		player.OnTerrainMouseDown(gameObject.transform.position);
	}


	#region Serializable


	public override string GetSerializationName() {
		return "Soil";
	}


	public override int GetSerializationVersion() {
		return 1;
	}


	public override bool IsMainSerializable() {
		return true;
	}


	/// <summary>
	/// Only the grid position, Fertility and Humidity are written; the plant reference is not part
	/// of this record.
	/// </summary>
	protected override void OnSerialize(SerializerBaseWriter writer) {
		writer.Write("Position", Helper.GetGridPosition(transform.position));
		writer.Write("Fertility", Fertility);
		writer.Write("Humidity", Humidity);
	}

	protected override void OnDeserialize(SerializerBaseReader reader, int id, int version) {
	}



	#endregion
	#region Callbacks
	
	
	/// <summary>
	/// Clears both the terrain position and the serialize-manager registration before Destroy, so
	/// neither keeps pointing at an object being removed.
	/// </summary>
	protected override void OnPreDeserialize() {
		base.OnPreDeserialize();
		
		// remove soil position from terrain
		Control.GetTerrain().RemoveSoilPosition(transform.position);
		
		//  and deregister go
		StandardControl.GetSerializeManager().Unregister(GetId());
		
		// and then actually destroy this clone
		Destroy(gameObject);
	}

	
	#endregion
}
