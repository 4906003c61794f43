/*
 * Runs the endless game mode. On a fresh start it begins a new game, creates the scrap merchant
 * and the craftsman, and hands out starting tools and items. As accepted dishes pass set
 * thresholds, it spawns three minions and then a professor, each one only after the one before it
 * has a home tent. Building both the kitchen and the seats starts customers and unpauses the day
 * cycle, and the zombie count follows the dish progress database, capped by the day number. Saving
 * writes the character references as serializable objects; loading keeps only their ids until
 * OnDeserializationComplete resolves them back into components.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EndlessChapter : BaseFFYLChapter
{
	#region Members
	
	/// <summary>
	/// Null means the character has not been spawned yet. OnDishCooked and IsUpgradeAllowed rely on
	/// that, so a loaded game must restore these fields through DeserializeNpc or the spawns would
	/// repeat.
	/// </summary>
	private Craftsman Craftsman;
	private BaseCharacter Minion1;
	private BaseCharacter Minion2;
	private BaseCharacter Minion3;
	private BaseCharacter Professor;
	
	// dialogs
	public DialogObject MerchantIntro;
	public DialogObject CraftsmanIntro;
	public DialogObject CraftsmanKitchenBuilt;
	public DialogObject CraftsmanSeatsBuilt;
	
	/// <summary>
	/// Ids read in OnDeserialize and held until OnDeserializationComplete. -1 means no id was read,
	/// for example from a version 0 save, and DeserializeNpc then leaves the matching field
	/// untouched.
	/// </summary>
	private int DeserializedCraftsmanId = -1;
	private int DeserializedMerchantId = -1;
	private int DeserializedMinion1Id = -1;
	private int DeserializedMinion2Id = -1;
	private int DeserializedMinion3Id = -1;
	private int DeserializedProfessorId = -1;
	
	/// <summary>
	/// Starts at 1 and OnNextDay increments it. GetNumberOfZombies uses it as a cap. It is saved
	/// only from serialization version 3 on, so older saves keep the initial value.
	/// </summary>
	private int DayNumber = 1;
	
	#endregion
	
	#region Overrides
	
	public override string GetName()
	{
		return "CHAPTER_ENDLESS";
	}
	
	protected override void OnRegister()
	{
		RegisterDialog(MerchantIntro, "MerchantIntro");
		RegisterDialog(CraftsmanIntro, "CraftsmanIntro");
		RegisterDialog(CraftsmanKitchenBuilt, "CraftsmanKitchenBuilt");
		RegisterDialog(CraftsmanSeatsBuilt, "CraftsmanSeatsBuilt");
	}
	
	/// <summary>
	/// Creation is skipped while a save is loading or after one was loaded, because the merchant,
	/// craftsman and items then come from the save; running it anyway would add a second set.
	/// </summary>
	protected override void OnOpenChapter(BaseChapter oldChapter)
	{
		if (!GameState.IsDeserializing && !WasDeserialized)
		{
			GameState.OnStartNewGame();

			CreateMerchant();
			CreateCraftsman();
			
			CreateInitialItems();
		}
	}
	
	protected override void OnCloseChapter()
	{
	}
	
	protected override void OnSkipChapter()
	{
	}
	
	/// <summary>
	/// Runs after every cooked dish, so a spawn that was held back is retried on the next dish.
	/// Example: at 30 accepted dishes, if Minion1 has no home tent yet, Minion2 waits; once the
	/// tent exists, the next dish spawns it. The professor at 87 needs Minion3's tent in the same
	/// way. All of them spawn at "WoodNorthEast".
	/// </summary>
	public override void OnDishCooked(ItemType type)
	{
		if (GameState.DishesAccepted >= 15)
		{
			if (Minion1 == null)
				Minion1 = Control.GetStoryteller().SpawnMinion("WoodNorthEast");
		}
		if (GameState.DishesAccepted >= 30)
		{
			if (Minion2 == null && Minion1 != null && Minion1.GetComponent<Minion>().GetHomeTent() != null)
				Minion2 = Control.GetStoryteller().SpawnMinion("WoodNorthEast");
		}

		if (GameState.DishesAccepted >= 70)
		{
			if (Minion3 == null && Minion2 != null && Minion2.GetComponent<Minion>().GetHomeTent() != null)
				Minion3 = Control.GetStoryteller().SpawnMinion("WoodNorthEast");
		}
		if (GameState.DishesAccepted >= 87)
		{
			if (Professor == null && Minion3 != null && Minion3.GetComponent<Minion>().GetHomeTent() != null)
				Professor = Control.GetStoryteller().SpawnProfessor("WoodNorthEast");
		}
	}
	
	/// <summary>
	/// Per-frame Unity callback. It advances the spawn timers, the dev keys and the day progression
	/// in this order.
	/// </summary>
	private void Update()
	{
		UpdateSpawnTimes();
		UpdateDevKeys();

		UpdateDays();
	}
	
	/// <summary>
	/// The laboratory bench needs the professor to exist. The treadmill also needs the professor to
	/// report that it needs a zombie. Any other upgrade name is always allowed.
	/// </summary>
	public override bool IsUpgradeAllowed(string upgrade)
	{
		switch (upgrade)
		{
		case "UPGRADE_LABORATORY_BENCH":
			if (Professor != null)
				return true;
			else
				return false;
		case "UPGRADE_TREADMILL":
			if (Professor != null && Professor.GetComponent<Professor>().DoesNeedZombie())
				return true;
			else
				return false;
		default:
			return true;
		}
	}
	
	/// <summary>
	/// Each intro dialog is offered only until it has been started once. After that, and for any
	/// other NPC, no dialog is returned.
	/// </summary>
	public override DialogObject RequestDialog(BaseCharacter npc)
	{
		if (npc == Merchant && !IsDialogStarted(MerchantIntro))
			return MerchantIntro;
		if (npc == Craftsman && !IsDialogStarted(CraftsmanIntro))
			return CraftsmanIntro;
		
		return null;
	}
	
	protected override void OnDialogStarted(DialogObject dialog, bool isStartedForFirstTime)
	{
	}
	
	protected override void OnDialogFinished(DialogObject dialog, bool isFinishedForFirstTime)
	{
	}
	
	protected override void OnQuestCompleted(BaseQuest quest)
	{
	}
	
	/// <summary>
	/// The base handler runs first. Each restaurant upgrade queues its craftsman dialog for when
	/// the game is back in walking mode, then checks whether both restaurant upgrades now exist.
	/// </summary>
	public override void OnUpgradeBuilt(string upgrade)
	{
		base.OnUpgradeBuilt(upgrade);
		
		switch (upgrade)
		{
		case "UPGRADE_KITCHEN":
			StartCoroutine(StartDialogWhenGameMode(CraftsmanKitchenBuilt, Craftsman));
			OnInitialRestaurantsUpgradeBuilt();
			break;
		case "UPGRADE_SEATS":
			StartCoroutine(StartDialogWhenGameMode(CraftsmanSeatsBuilt, Craftsman));
			OnInitialRestaurantsUpgradeBuilt();
			break;
		}
	}
	
	public override void OnDig(Vector3 position)
	{
		HandleGoldenShovelDig(position);
	}
	
	/// <summary>
	/// Also lets the merchant run its end-of-day logic.
	/// </summary>
	protected override void OnNextDay()
	{
		DayNumber += 1;
		
		Merchant.OnDayFinished();
	}


	
	/// <summary>
	/// Peaceful mode uses the base count. Otherwise the database value for the accepted-dish count
	/// is capped only from day 2 on. Example: a database value of 5 gives 5 on day 1, 1 on day 2
	/// and 3 on day 4; a value of 2 on day 3 stays 2.
	/// </summary>
	protected override float GetNumberOfZombies()
	{
		if (GameState.PeacefulMode)
			return base.GetNumberOfZombies();
		float result = Control.GetDishManager().ProgressDatabase.GetNumberOfZombies(GameState.DishesAccepted);
		
		if (DayNumber == 2)
			result = Mathf.Min(1, result);
		if (DayNumber >= 3)
			result = Mathf.Min(3, result);
		
		return result;
	}
	
	#endregion
	#region Initial
	
	/// <summary>
	/// Called after either restaurant upgrade, so the order of building does not matter. Only when
	/// the upgrade database records both does it put the first customer 3 seconds away and resume
	/// day-cycle progress.
	/// </summary>
	private void OnInitialRestaurantsUpgradeBuilt()
	{
		if (Control.GetUpgradeDatabase().WasUpgraded("UPGRADE_KITCHEN") && Control.GetUpgradeDatabase().WasUpgraded("UPGRADE_SEATS"))
		{
			// both restaurant buildings upgraded, start customers
			TimeUntilNextCustomer = 3f;
			Control.GetDaycycle().UnsetPauseProgress();			
		}
	}
	
	/// <summary>
	/// Polls once per frame until the mode is Walking, so the dialog does not start during another
	/// mode. If walking mode never returns, the dialog never starts.
	/// </summary>
	private IEnumerator StartDialogWhenGameMode(DialogObject dialog, BaseCharacter owner)
	{
		while (GameState.Mode != GameMode.Walking)
			yield return null;
		
		Dialog.Start(dialog, owner);
	}
	
	/// <summary>
	/// Sets GrowSpeedModifier to 0. It then lays short rows of soil around x 31–43, z 46–51, one
	/// row per plant type, with each patch in a row getting a different pair of the last two
	/// CreateSoil arguments.
	/// </summary>
	private void CreateTestPatches()
	{
		GameState.GrowSpeedModifier = 0;

		Control.GetTerrain().CreateSoil(new Vector3(32, 0, 49), PlantType.Corn, 0.1f, 0f);
		Control.GetTerrain().CreateSoil(new Vector3(33, 0, 49), PlantType.Corn, 0.9f, 0f);
		Control.GetTerrain().CreateSoil(new Vector3(34, 0, 49), PlantType.Corn, 1f, 0f);
		Control.GetTerrain().CreateSoil(new Vector3(35, 0, 49), PlantType.Corn, 1f, 0.5f);
		Control.GetTerrain().CreateSoil(new Vector3(36, 0, 49), PlantType.Corn, 1f, 1f);
		
		Control.GetTerrain().CreateSoil(new Vector3(37, 0, 49), PlantType.Tomato, 0.1f, 0f);
		Control.GetTerrain().CreateSoil(new Vector3(38, 0, 49), PlantType.Tomato, 0.9f, 0f);
		Control.GetTerrain().CreateSoil(new Vector3(39, 0, 49), PlantType.Tomato, 1f, 0f);
		Control.GetTerrain().CreateSoil(new Vector3(40, 0, 49), PlantType.Tomato, 1f, 0.5f);
		Control.GetTerrain().CreateSoil(new Vector3(41, 0, 49), PlantType.Tomato, 1f, 1f);
		
		Control.GetTerrain().CreateSoil(new Vector3(35, 0, 50), PlantType.Potato, 0.1f, 0f);
		Control.GetTerrain().CreateSoil(new Vector3(36, 0, 50), PlantType.Potato, 0.9f, 0f);
		Control.GetTerrain().CreateSoil(new Vector3(37, 0, 50), PlantType.Potato, 1f, 0.7f);
		Control.GetTerrain().CreateSoil(new Vector3(38, 0, 50), PlantType.Potato, 1f, 1f);
		
		Control.GetTerrain().CreateSoil(new Vector3(39, 0, 50), PlantType.Wheat, 0.1f, 0f);
		Control.GetTerrain().CreateSoil(new Vector3(40, 0, 50), PlantType.Wheat, 1f, 0.2f);
		Control.GetTerrain().CreateSoil(new Vector3(41, 0, 50), PlantType.Wheat, 1f, 0.7f);
		Control.GetTerrain().CreateSoil(new Vector3(42, 0, 50), PlantType.Wheat, 1f, 1f);
		
		Control.GetTerrain().CreateSoil(new Vector3(31, 0, 48), PlantType.Grape, 0.1f, 0f);
		Control.GetTerrain().CreateSoil(new Vector3(32, 0, 48), PlantType.Grape, 0.9f, 0f);
		Control.GetTerrain().CreateSoil(new Vector3(33, 0, 48), PlantType.Grape, 1f, 0f);
		Control.GetTerrain().CreateSoil(new Vector3(34, 0, 48), PlantType.Grape, 1f, 0.5f);
		Control.GetTerrain().CreateSoil(new Vector3(35, 0, 48), PlantType.Grape, 1f, 1f);
		
		Control.GetTerrain().CreateSoil(new Vector3(36, 0, 48), PlantType.Salad, 0.1f, 0f);
		Control.GetTerrain().CreateSoil(new Vector3(37, 0, 48), PlantType.Salad, 0.9f, 0f);
		Control.GetTerrain().CreateSoil(new Vector3(38, 0, 48), PlantType.Salad, 1f, 0f);
		Control.GetTerrain().CreateSoil(new Vector3(39, 0, 48), PlantType.Salad, 1f, 0.5f);
		Control.GetTerrain().CreateSoil(new Vector3(40, 0, 48), PlantType.Salad, 1f, 1f);
		
		Control.GetTerrain().CreateSoil(new Vector3(33, 0, 51), PlantType.Pumpkin, 0.1f, 0f);
		Control.GetTerrain().CreateSoil(new Vector3(34, 0, 51), PlantType.Pumpkin, 0.9f, 0f);
		Control.GetTerrain().CreateSoil(new Vector3(35, 0, 51), PlantType.Pumpkin, 1f, 0f);
		Control.GetTerrain().CreateSoil(new Vector3(36, 0, 51), PlantType.Pumpkin, 1f, 0.5f);
		Control.GetTerrain().CreateSoil(new Vector3(37, 0, 51), PlantType.Pumpkin, 1f, 1f);
		
		Control.GetTerrain().CreateSoil(new Vector3(39, 0, 51), PlantType.SugarBeet, 0.1f, 0f);
		Control.GetTerrain().CreateSoil(new Vector3(40, 0, 51), PlantType.SugarBeet, 0.9f, 0f);
		Control.GetTerrain().CreateSoil(new Vector3(41, 0, 51), PlantType.SugarBeet, 1f, 0f);
		Control.GetTerrain().CreateSoil(new Vector3(42, 0, 51), PlantType.SugarBeet, 1f, 0.5f);
		Control.GetTerrain().CreateSoil(new Vector3(43, 0, 51), PlantType.SugarBeet, 1f, 1f);
		
		Control.GetTerrain().CreateSoil(new Vector3(36, 0, 47), PlantType.Carrot, 0.1f, 0f);
		Control.GetTerrain().CreateSoil(new Vector3(37, 0, 47), PlantType.Carrot, 0.9f, 0f);
		Control.GetTerrain().CreateSoil(new Vector3(38, 0, 47), PlantType.Carrot, 1f, 0f);
		Control.GetTerrain().CreateSoil(new Vector3(39, 0, 47), PlantType.Carrot, 1f, 1f);
		
		Control.GetTerrain().CreateSoil(new Vector3(33, 0, 46), PlantType.Gras, 0.1f, 0f);
		Control.GetTerrain().CreateSoil(new Vector3(34, 0, 46), PlantType.Gras, 0.9f, 0f);
		Control.GetTerrain().CreateSoil(new Vector3(35, 0, 46), PlantType.Gras, 1f, 0.5f);
		Control.GetTerrain().CreateSoil(new Vector3(36, 0, 46), PlantType.Gras, 1f, 1f);
	}
	
	/// <summary>
	/// Gives the player four tools and places three items at fixed grid positions.
	/// </summary>
	private void CreateInitialItems()
	{
		Control.GetPlayer().AddTool(ItemType.GoldenShovel);
		Control.GetPlayer().AddTool(ItemType.Watercan);
		Control.GetPlayer().AddTool(ItemType.Fertilizer);
		Control.GetPlayer().AddTool(ItemType.GemRake);
		Control.GetItemManager().CreateItem(ItemType.StoneTop, 26, 51);
		
		Control.GetItemManager().CreateItem(ItemType.Scrap_Stew, 29, 49);
		
		Control.GetItemManager().CreateItem(ItemType.Scrap_Wrench, 47, 15);
	}
	
	/// <summary>
	/// The character is created as the Craftsman type, but its appearance is randomized with the
	/// Npc type. It stands at (56, 0, 47) and faces the negative x direction, because it looks at
	/// its own position plus Vector3.left.
	/// </summary>
	private void CreateCraftsman()
	{
		GameObject newCharacter = Control.GetCharacterManager().CreateCharacter(CharacterManager.CharacterType.Craftsman, BaseCharacter.GenderType.Male);
		newCharacter.name = Language.Get("NAME_CRAFTSMAN");
		this.Craftsman = newCharacter.GetComponent<Craftsman>();
		Control.GetCharacterManager().RandomizeAppearance(this.Craftsman, CharacterManager.CharacterType.Npc, false);
		
		this.Craftsman.transform.position = new Vector3(56, 0, 47);
		this.Craftsman.LookAt(this.Craftsman.transform.position + Vector3.left);
	}

	/// <summary>
	/// Unlike the craftsman, the merchant gets a fixed look: female, set cloth textures and hair,
	/// stock from the scrap merchant items. It stands at (56, 0, 31), turned 225 degrees around the
	/// y axis.
	/// </summary>
	private void CreateMerchant()
	{
		GameObject newCharacter = Control.GetCharacterManager().CreateCharacter(CharacterManager.CharacterType.Merchant, BaseCharacter.GenderType.Female);
		newCharacter.name = Language.Get("NAME_MERCHANT");
		this.Merchant = newCharacter.GetComponent<Merchant>();
		this.Merchant.Gender = BaseCharacter.GenderType.Female;
		this.Merchant.AddScrapMerchantItems();
		
		this.Merchant.transform.position = new Vector3(56, 0, 31);
		this.Merchant.transform.rotation = Quaternion.Euler(0, 225, 0);

		this.Merchant.AddClothTexture("Shirts\\Body_Shirt_06.png");
		this.Merchant.AddClothTexture("Pants\\Body_Hose_05.png");
		this.Merchant.AddClothTexture("Shoes\\Body_Schuhe.png");
		this.Merchant.AddAttachment("Hair\\Female\\Haare_Female_05.prefab", (int)AttachmentPosition.Head, false);
		this.Merchant.SetMerchantType(global::Merchant.MerchantType.ScrapMerchant);
	}

	public override void OnSceneTriggerEnter(string trigger, Collider other)
	{

	}
	
	public override void OnSceneTriggerExit(string trigger, Collider other)
	{
	}
	
	/// <summary>
	/// Returns true for every pair of fighters.
	/// </summary>
	public override bool OnFightFinished(BaseCharacter fighter1, BaseCharacter fighter2)
	{
		return true;
	}

	#endregion

	#region Serialization
	
	/// <summary>
	/// OnDeserialize gates each group of reads on this number. Adding a saved field means raising
	/// it and reading the new field under the new version.
	/// </summary>
	public override int GetSerializationVersion()
	{
		return 3;
	}
	
	/// <summary>
	/// These keys must match the ones OnDeserialize reads. The professor is stored under
	/// "WaitingMinion4".
	/// </summary>
	public override void OnSerialize(SerializerBaseWriter writer)
	{
		base.OnSerialize(writer);
		
		writer.Write("Merchant", Merchant);
		writer.Write("Craftsman", Craftsman);
		writer.Write("WaitingMinion1", Minion1);
		writer.Write("WaitingMinion2", Minion2);
		writer.Write("WaitingMinion3", Minion3);
		writer.Write("WaitingMinion4", Professor);
		writer.Write("TimeUntilNextCustomer", TimeUntilNextCustomer);
		writer.Write("TimeUntilNextZombie", TimeUntilNextZombie);
		writer.Write("TimeUntilNextZombie2", TimeUntilNextZombie2);
		writer.Write("TimeUntilNextZombie3", TimeUntilNextZombie3);
		writer.Write("DayNumber", DayNumber);
	}
	
	/// <summary>
	/// Version 1 reads the six character ids and the customer and first zombie timers. Version 2
	/// adds the second and third zombie timers, and version 3 adds DayNumber. Fields missing from
	/// an older save keep their current values.
	/// </summary>
	protected override void OnDeserialize(SerializerBaseReader reader, int version)
	{
		base.OnDeserialize(reader, version);
		
		if (version >= 1)
		{
			DeserializedMerchantId = reader.ReadSerializable("Merchant");
			DeserializedCraftsmanId = reader.ReadSerializable("Craftsman");
			DeserializedMinion1Id = reader.ReadSerializable("WaitingMinion1");
			DeserializedMinion2Id = reader.ReadSerializable("WaitingMinion2");
			DeserializedMinion3Id = reader.ReadSerializable("WaitingMinion3");
			DeserializedProfessorId = reader.ReadSerializable("WaitingMinion4");
			TimeUntilNextCustomer = reader.ReadFloat("TimeUntilNextCustomer");
			TimeUntilNextZombie = reader.ReadFloat("TimeUntilNextZombie");
		}
		if (version >= 2)
		{
			TimeUntilNextZombie2 = reader.ReadFloat("TimeUntilNextZombie2");
			TimeUntilNextZombie3 = reader.ReadFloat("TimeUntilNextZombie3");
		}
		if (version >= 3)
		{
			DayNumber = reader.ReadInt("DayNumber");
		}
		
	}
	
	/// <summary>
	/// Each stored id is turned back into a component reference here rather than in OnDeserialize,
	/// where only the ids are read.
	/// </summary>
	public override void OnDeserializationComplete()
	{
		DeserializeNpc<Merchant>(DeserializedMerchantId, ref Merchant);
		DeserializeNpc<Craftsman>(DeserializedCraftsmanId, ref Craftsman);
		DeserializeNpc<BaseCharacter>(DeserializedMinion1Id, ref Minion1);
		DeserializeNpc<BaseCharacter>(DeserializedMinion2Id, ref Minion2);
		DeserializeNpc<BaseCharacter>(DeserializedMinion3Id, ref Minion3);
		DeserializeNpc<BaseCharacter>(DeserializedProfessorId, ref Professor);
		
		LoadWoodGameData();
	}
	
	/// <summary>
	/// Looks the id up in the serialize manager's registry and takes the component of type T from
	/// the object found. An id of -1, or an id the registry does not return, leaves target
	/// unchanged.
	/// </summary>
	private void DeserializeNpc<T>(int deserializedId, ref T target) where T : Component
	{
		if (deserializedId != -1)
		{
			SerializableBase registeredObject = StandardControl.GetSerializeManager().GetRegisteredObject(deserializedId);
			
			if (registeredObject != null)
			{
				target = registeredObject.GetComponent<T>();
			}
		}
	}
	
	#endregion
}
