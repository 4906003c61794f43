/*
 * Runs the opening story chapter. Dialog, quest, trade, stun and trigger callbacks move it from
 * clearing obstacles, through farming corn, the corn theft, the fence and the biker fight, to the
 * zombie finale, mostly by adding quests, handing over tools and starting CM coroutines. Update
 * polls each frame for mentor chores, biker chatter, hint bubbles and a timed grow-speed boost.
 * Progress lives in stage flags plus dialog and quest state, which RequestMentorDialog and
 * RequestTravelerDialog read newest stage first. Cutscene routines set GameState.Mode to Cutscene
 * and register a skip function that reproduces their end state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * In this chapter the necessary tools are given to the player
 * The player makes 4 corns and makes a fence against attackers
 * Apples start to grow and a zombie attack appears.
 */
public class StoryChapter020Intro : BaseStoryChapter
{
	public AudioClip ThunderClapClip;
	public DialogObject MentorNeedHammer;
	public DialogObject MentorCollectWood;
	public DialogObject MentorCollectedWood;
	public DialogObject MentorHasHammer;
	public DialogObject MentorDig;
	public DialogObject MentorSow;
	public DialogObject MentorWater;
	public DialogObject MentorFertilize;
	public DialogObject MentorHarvest;
	public DialogObject MentorWasRobbed;
	public DialogObject MentorCornBuyerCollect;
	public DialogObject MentorCornBuyerSold;
	public DialogObject MentorBikerAttack;
	public DialogObject MentorZombieAttack;
	
	public DialogObject TravelerNeedWood;
	public DialogObject TravelerHasWood;
	public DialogObject TravelerHasCoins;
	
	public DialogObject CornBuyerWantsCorn;
	public DialogObject CornBuyerGetsCorn;

	public DialogObject[] BumCrazyTalk;

	public AudioClip SlowMotionWoosh;
	public AudioClip Hearbeat;
	
	/// <summary>
	/// Cleaning flags pick which group of registered obstacles FillObstacleList loads. While any
	/// flag is set, Update makes the mentor clear one obstacle after another, and all three flags
	/// are reset once no listed obstacle has hitpoints left.
	/// </summary>
	private bool IsMentorCleaningWeed;
	private bool IsMentorCleaningWood;
	private bool IsMentorCleaningStone;
	private bool IsPlayerInBikerHuddle;
	/// <summary>
	/// Looping heartbeat created by SlowMotionEffectRoutine. OnCloseChapter silences it and
	/// destroys its object when the slow-motion routine was started.
	/// </summary>
	private AudioSource HeartBeatSource;
	/// <summary>
	/// GameState.Time of the last biker line. A new line is spoken once more than 6 seconds have
	/// passed. Entering the huddle sets this to negative infinity so the next Update speaks at
	/// once.
	/// </summary>
	private float LastBikerHuddleSpeech;
	/// <summary>
	/// Index into BikerHuddleComplains for the next line spoken in the huddle. It wraps to 0 after
	/// the last entry.
	/// </summary>
	private int NextBikerHuddleComplain;
	/// <summary>
	/// Index into BumCrazyTalk for the next dialog of the Merchant character. It is advanced when
	/// any of those dialogs finishes, wraps to 0, and is saved.
	/// </summary>
	private int NextBumCrazyTalk;
	/// <summary>
	/// Limits the mentor's exclamation bubble to one per 7 seconds of GameState.Time. Starting at
	/// 0, the first bubble can appear once the game time passes 7.
	/// </summary>
	private float LastMentorExclamationTime;
	/// <summary>
	/// -1 means no countdown is running. Any other value is the seconds left until
	/// GrowSpeedModifier is put back to 1. OnDialogStarted sets it to 3 together with a modifier of
	/// 50.
	/// </summary>
	private float DisablePlantGrowTime = -1f;

	/// <summary>
	/// Stage quests, built in OnRegister and added and removed one after another as the mentor's
	/// dialogs finish.
	/// </summary>
	private HaveItemsQuest HaveWoodQuest;
	private HaveSoilsQuest HaveSoilsQuest;
	private HavePlantsQuest HaveCornQuest;
	private PlantsIrrigatedQuest IrrigatePlantsQuest;
	private PlantsFertilizedQuest FertilizePlantsQuest;
	private HaveItemsQuest HarvestCornQuest;
	private ClosePathQuest BuildWestFenceQuest;
	
	/// <summary>
	/// Characters spawned by this chapter. They are saved by reference, and after loading they are
	/// re-linked from the Deserialized*Id fields.
	/// </summary>
	private Merchant Traveler;
	private BaseCharacter Biker1;
	private BaseCharacter Biker2;
	private BaseCharacter Biker3;
	private BaseCharacter CornBuyer;

	private Zombie Zombie1;
	private Zombie Zombie2;
	private Zombie Zombie3;
	private Zombie Zombie4;
	
	private AppleTree appleTree;
	/// <summary>
	/// Stage flags. Each is set once, when its routine begins, and nothing here clears it. The
	/// dialog selectors, Update and OnStun branch on them, and the first three are saved.
	/// </summary>
	private bool StealCornRoutineStarted;
	private bool BikerAttackRoutineStarted;
	private bool ZombieAttackRoutineStarted;
	private bool IntroFinaleRoutineStarted;
	/// <summary>
	/// Set by OnStun when the player is stunned during the finale. It keeps IntroFinaleRoutine from
	/// starting the camera zoom.
	/// </summary>
	private bool IsPlayerKnockedOut;
	/// <summary>
	/// Each tutorial hint in OnEvent shows only once per session, because these flags are not
	/// saved.
	/// </summary>
	private bool TutorialPickedUpCornToDefend;
	private bool TutorialPickedUpWood;

	/// <summary>
	/// Cache filled lazily by FillObstacleList with the groups for every cleaning flag set at that
	/// moment. It is cleared each time a new cleaning kind starts, so the next fill picks up that
	/// kind's obstacles.
	/// </summary>
	private List<EnvironmentObstacle> Obstacles = new List<EnvironmentObstacle>();

	/// <summary>
	/// Filled with localized lines by AddBikerComplains from OnOpenChapter on both the new-game and
	/// the loaded-game path, since the list itself is not saved.
	/// </summary>
	private List<string> BikerHuddleComplains = new List<string>();
	
	// Objects needed for sound change.
	public AudioClip TalkingChicken1;
	public AudioClip TalkingChicken2;

	public GameObject Chicken;
	
	/// <summary>
	/// Handles of running routines, kept so that skip functions, OnSkipChapter and
	/// EndChapterRoutine can Destroy them. A null handle means that routine was never started.
	/// </summary>
	private CoroutineBase IntroFinale;
	private CoroutineBase IntroFinaleCameraZoom;
	private CoroutineBase Intro;
	private CoroutineBase SlowMotionEffect;
	private CoroutineBase MerchantIntro;
	private CoroutineBase StealCorn;
	private CoroutineBase ZombieAttack;
	
	//serialization variables:
	private int DeserializedTravelerId = -1;
	private int DeserializedBiker1Id = -1;
	private int DeserializedBiker2Id = -1;
	private int DeserializedBiker3Id = -1;
	private int DeserializedCornBuyerId = -1;

	/// <summary>
	/// Finds the scene object named AppleTree on first use and caches its AppleTree component. The
	/// lookup runs again whenever the cached reference compares equal to null.
	/// </summary>
	private AppleTree AppleTree
	{
		get { 
			if (appleTree == null)
			{
				appleTree = GameObject.Find ("AppleTree").GetComponent<AppleTree>();
			}
			return appleTree;
		}
	}
	
	/// <summary>
	/// Resolves the id "Traveler" to this chapter's traveler. Every other id goes to the base
	/// chapter.
	/// </summary>
	public override BaseCharacter GetCharacterFromIdString(string id)
	{		
		switch (id)
		{
		case "Traveler":
			return this.Traveler;
		}
		
		return base.GetCharacterFromIdString(id);
	}

	public override int GetChapterNumber()
	{
		return 20;
	}
	
	public override string GetName()
	{
		return "CHAPTER_020_INTRO";
	}
	
	protected override void OnRegister()
	{
		// The 20 planks this quest asks for match the 20 that TravelerHasWood removes from the
		// inventory in OnDialogFinished.
		HaveWoodQuest = new HaveItemsQuest("QUEST_HAVE_WOOD_FOR_MERCHANT", ItemType.WoodPlank, 20);
		HaveSoilsQuest = new HaveSoilsQuest("QUEST_HAVE_4_SOILS", 4, true);
		HaveCornQuest = new HavePlantsQuest("QUEST_HAVE_4_CORN", PlantType.Corn, 4, false, true);
		IrrigatePlantsQuest = new PlantsIrrigatedQuest("QUEST_IRRIGATE_ALL_PLANTS", 0.5f, true);
		FertilizePlantsQuest = new PlantsFertilizedQuest("QUEST_FERTILIZE_ALL_PLANTS", 0.5f, true);
		// The 4 corn harvested here match the 4 that CornBuyerGetsCorn takes from the player.
		HarvestCornQuest = new HaveItemsQuest("QUEST_HARVEST_CORN", ItemType.Corn, 4, "", true);
		// The fence quest is defined by two world points. Completing it starts
		// BikersAttackFenceRoutine through OnQuestCompleted.
		BuildWestFenceQuest = new ClosePathQuest("QUEST_BUILD_FENCE", new Vector3(9, 0, 52), new Vector3(29, 0, 49));
		
		RegisterDialogsAndQuests<StoryChapter020Intro>();
	}
	
	/// <summary>
	/// Returns at once unless this chapter is the storyteller's current chapter, so a chapter that
	/// is not active does nothing each frame.
	/// </summary>
	private void Update()
	{
		// make sure this is the current active chapter
		if (Control.GetStoryteller().CurrentChapter != this)
		{
			return;
		}
		
		base.Update();
		
		// nothing is updated during deserialization since this data is taken from
		// The serializer
		if (GameState.IsDeserializing)
		{
			return;
		}
				
		// The mentor keeps clearing obstacles for as long as any cleaning flag is set.
		if (IsMentorCleaningWeed || IsMentorCleaningWood || IsMentorCleaningStone)
		{
			UpdateMentorCleaningObstacles();
		}
		
		// Between the start of the biker attack and the start of the zombie attack, the mentor
		// keeps throwing at the bikers.
		if (BikerAttackRoutineStarted && !ZombieAttackRoutineStarted)
		{
			UpdateMentorAttackBiker();
		}

		UpdateMentorExclamation();
		UpdateBikerHuddleSpeech();
		UpdateDisablePlantGrowTime();
	}

	/// <summary>
	/// Acts only in Normal mode and when the mentor is idle, meaning it has no current task or only
	/// a plain TaskQueueTask. It queues this sequence: create corn in hand, walk 7 units left,
	/// throw at the target, return to the position captured now, face yaw 270, then wait 8 seconds.
	/// That wait keeps the mentor busy, so the next volley comes roughly 8 seconds plus the walk
	/// later.
	/// </summary>
	private void UpdateMentorAttackBiker()
	{
		if (GameState.Mode != GameMode.Normal)
		{
			return;
		}
		
		if (Mentor.GetTaskQueue().GetCurrentTask() != null &&
		    !(Mentor.GetTaskQueue().GetCurrentTask().GetType() == typeof(TaskQueueTask)))
		{
			return;
		}
		
		BaseCharacter target = GetNextMentorAttackBikerTarget();
		if (target != null)
		{
			Control.GetSpeechPopup().ShowText(Language.Get("TEXT_INTRO_BIKER_ATTACK_MENTOR_3"), Mentor.gameObject, 5f, true);
			Mentor.AddTask(new CreateObjectInHandTask(ItemType.Corn, Mentor));
			Mentor.AddTask(new GotoTask(Mentor.transform.position + Vector3.left * 7, Mentor));
			Mentor.AddTask(new ThrowAtZombieTask(target, Mentor));
			Mentor.AddTask(new GotoTask(Mentor.transform.position, Mentor));
			Mentor.AddTask(new RotateTowardsTask(Quaternion.Euler(0, 270, 0), 220, Mentor));
			Mentor.AddTask(new WaitTask(8, Mentor));
		}
	}

	/// <summary>
	/// Picks the first fightable biker in fixed order: Biker1, Biker2, Biker3, then MinionBiker. It
	/// returns null once OnStun has made all of them unfightable.
	/// </summary>
	private BaseCharacter GetNextMentorAttackBikerTarget()
	{
		if (Biker1.IsFightable)
		{
			return Biker1;
		}
		if (Biker2.IsFightable)
		{
			return Biker2;
		}
		if (Biker3.IsFightable)
		{
			return Biker3;
		}
		if (MinionBiker.IsFightable)
		{
			return MinionBiker;
		}
		return null;
	}
	
	/// <summary>
	/// Counts down in GameState time. For example, with a value of 3, the value drops below 0 after
	/// 3 seconds, GrowSpeedModifier goes back to 1, and the value is reset to exactly -1 so the !=
	/// -1 check stops the countdown.
	/// </summary>
	private void UpdateDisablePlantGrowTime()
	{
		if (DisablePlantGrowTime != -1)
		{
			DisablePlantGrowTime -= GameState.deltaTime;
			if (DisablePlantGrowTime < 0)
			{
				GameState.GrowSpeedModifier = 1;
				DisablePlantGrowTime = -1;
			}
		}
	}
	
	/// <summary>
	/// Shows the exclamation bubble over the mentor only when 7 seconds have passed, a stage is
	/// waiting for the player, and the mentor exists.
	/// </summary>
	private void UpdateMentorExclamation()
	{
		if (LastMentorExclamationTime + 7 < GameState.Time &&
		    ShouldMentorCallOutExclamation() &&
		    Mentor != null)
		{
			Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.Exclamation, Mentor.gameObject);
			LastMentorExclamationTime = GameState.Time;
		}
	}
	
	/// <summary>
	/// Each clause is true while one step is done and the mentor dialog that follows it has not
	/// been started. For example, once HaveSoilsQuest is complete but MentorSow has not started,
	/// the bubble tells the player to talk to the mentor. The first clause stays false while the
	/// intro weed cleaning runs.
	/// </summary>
	private bool ShouldMentorCallOutExclamation()
	{
		if (GameState.Mode != GameMode.Normal)
		{
			return false;
		}
		
		return (!IsMentorCleaningWeed && !IsDialogStarted(MentorNeedHammer)) || // show: get hammer
		       (IsDialogFinished(TravelerHasWood) && !IsDialogStarted(MentorHasHammer)) || // show: bring wood to mentor
		       (IsQuestCompleted(HaveSoilsQuest) && !IsDialogStarted(MentorSow)) || // show: sow
		       (IsQuestCompleted(HaveCornQuest) && !IsDialogStarted(MentorWater)) || // show: water
		       (IsQuestCompleted(IrrigatePlantsQuest) && !IsDialogStarted(MentorFertilize)) || // show: fertilize
		       (IsQuestCompleted(FertilizePlantsQuest) && !IsDialogStarted(MentorHarvest)) || // show: harvest
		       (StealCornRoutineStarted && !IsDialogStarted(MentorWasRobbed)); // show: if corn got robbed
	}

	/// <summary>
	/// Biker chatter stops for good once the fence quest is complete.
	/// </summary>
	private void UpdateBikerHuddleSpeech()
	{
		if (GameState.Mode != GameMode.Normal)
		{
			return;
		}
		
		if (IsQuestCompleted(BuildWestFenceQuest))
		{
			return;
		}
		
		// While the player stands in the huddle, each idle biker turns toward the player.
		// Rotations are queued only on empty task queues, so they do not pile up frame after
		// frame.
		if (IsPlayerInBikerHuddle)
		{
			if (MinionBiker.GetTaskQueue().IsEmpty())
			{
				MinionBiker.AddTask(new RotateTowardsTask(Quaternion.LookRotation(Control.GetPlayer().transform.position - MinionBiker.transform.position), 210, MinionBiker));
			}
			if (Biker1.GetTaskQueue().IsEmpty())
			{
				Biker1.AddTask(new RotateTowardsTask(Quaternion.LookRotation(Control.GetPlayer().transform.position - Biker1.transform.position), 210, Biker1));
			}
			if (Biker2.GetTaskQueue().IsEmpty())
			{
				Biker2.AddTask(new RotateTowardsTask(Quaternion.LookRotation(Control.GetPlayer().transform.position - Biker2.transform.position), 210, Biker2));
			}
			if (Biker3.GetTaskQueue().IsEmpty())
			{
				Biker3.AddTask(new RotateTowardsTask(Quaternion.LookRotation(Control.GetPlayer().transform.position - Biker3.transform.position), 210, Biker3));
			}
		}
		
		// A line is spoken at most once every 6 seconds of game time.
		if (LastBikerHuddleSpeech + 6 < GameState.Time)
		{
			LastBikerHuddleSpeech = GameState.Time;
			if (IsPlayerInBikerHuddle)
			{
				// The modulo keeps the index inside the list and needs a non-empty list. Trace:
				// index 0 goes to a random one of the three bikers; 1 to 5 go to MinionBiker; 6
				// and 7 go to a random biker again; then the index wraps to 0.
				NextBikerHuddleComplain = NextBikerHuddleComplain % BikerHuddleComplains.Count;
				BaseCharacter bubbleClient = GetRandomBiker(false);
				if (NextBikerHuddleComplain >= 1 && NextBikerHuddleComplain <= 5)
				{
					bubbleClient = MinionBiker;
				}
				Control.GetSpeechPopup().ShowText(BikerHuddleComplains[NextBikerHuddleComplain], bubbleClient.gameObject, 5);
				NextBikerHuddleComplain++;
				if (NextBikerHuddleComplain >= BikerHuddleComplains.Count)
				{
					NextBikerHuddleComplain = 0;
				}
			}
			else
			{
				// Outside the huddle, any of the four bikers may whisper a short 2-second line.
				BaseCharacter bubbleClient = GetRandomBiker(true);
				if (bubbleClient != null)
				{
					Control.GetSpeechPopup().ShowText(Language.Get("TEXT_BIKERS_WHISPER"), bubbleClient.gameObject, 2f);
				}
			}
		}
	}
	
	/// <summary>
	/// UnityEngine.Random.Range with ints excludes the maximum. With includeBoss false, the choice
	/// is 0 to 2, so MinionBiker is never picked. With true, it is 0 to 3, so any of the four can
	/// be picked.
	/// </summary>
	private BaseCharacter GetRandomBiker(bool includeBoss)
	{
		int max = 4;
		if (!includeBoss)
		{
			max = 3;
		}
		int choice = UnityEngine.Random.Range(0, max);
		switch (choice)
		{
		case 0:
			return Biker1;
		case 1:
			return Biker2;
		case 2:
			return Biker3;
		case 3:
			return MinionBiker;
		}
		return null;
	}

	/// <summary>
	/// Runs only in Normal mode and when the mentor is idle, using the same idle test as
	/// UpdateMentorAttackBiker. Each pass queues the work for one obstacle, and that work keeps the
	/// mentor busy until the obstacle is handled. When no obstacle is left, all cleaning flags are
	/// cleared, the tool is discarded, and the mentor walks back to (29,0,50).
	/// </summary>
	private void UpdateMentorCleaningObstacles()
	{
		if (GameState.Mode != GameMode.Normal)
		{
			return;
		}
		
		if (Mentor.GetTaskQueue().GetCurrentTask() != null &&
		    !(Mentor.GetTaskQueue().GetCurrentTask().GetType() == typeof(TaskQueueTask)))
		{
			return;
		}
		
		EnvironmentObstacle target = GetRandomObstacle();
		if (target == null)
		{
			IsMentorCleaningWeed = false;
			IsMentorCleaningWood = false;
			IsMentorCleaningStone = false;
			Mentor.AddTask(new DestroyObjectInHandTask(Mentor));
			Mentor.AddTask(new WaitTask(1, Mentor));
			Mentor.AddTask(new GotoTask(new Vector3(29, 0, 50), Mentor));
			return;
		}

		Mentor.AddTask(new WaitTask(0.5f, Mentor));
		
		// The mentor swaps tools only when the held object is missing or of the wrong type, so a
		// run of obstacles that need the same tool keeps one tool in hand.
		if (Mentor.ObjectInHand == null || Mentor.ObjectInHand.ItemType != target.GetRequiredItemType())
		{
			if (Mentor.ObjectInHand != null)
			{
				Mentor.AddTask(new DestroyObjectInHandTask(Mentor));
			}
			Mentor.AddTask(new CreateObjectInHandTask(target.GetRequiredItemType(), Mentor));
		}
		
		Mentor.AddTask(new DestroyEnvironmentObstacleTask(target, target.GetTaskIconName(), target.GetAnimationName(), Mentor));
	}
	
	/// <summary>
	/// Returns the first obstacle in list order that still has hitpoints, so obstacles are cleared
	/// in the order FillObstacleList added them. It returns null when every one is down.
	/// </summary>
	private EnvironmentObstacle GetRandomObstacle()
	{
		if (Obstacles.Count == 0)
		{
			FillObstacleList();
		}
		
		foreach (EnvironmentObstacle obstacle in Obstacles)
		{
			if (obstacle.Hitpoints > 0)
			{
				return obstacle;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Looks up obstacles by their registered serialize-manager ids and reads each one's
	/// EnvironmentObstacle component. A group is added for each cleaning flag that is currently
	/// set.
	/// </summary>
	private void FillObstacleList()
	{
		if (IsMentorCleaningWeed)
		{
			Obstacles.Add(StandardControl.GetSerializeManager().GetRegisteredObject(-54).GetComponent<EnvironmentObstacle>());
			Obstacles.Add(StandardControl.GetSerializeManager().GetRegisteredObject(-81).GetComponent<EnvironmentObstacle>());
			Obstacles.Add(StandardControl.GetSerializeManager().GetRegisteredObject(-53).GetComponent<EnvironmentObstacle>());
			Obstacles.Add(StandardControl.GetSerializeManager().GetRegisteredObject(-98).GetComponent<EnvironmentObstacle>());
			Obstacles.Add(StandardControl.GetSerializeManager().GetRegisteredObject(-96).GetComponent<EnvironmentObstacle>());
			Obstacles.Add(StandardControl.GetSerializeManager().GetRegisteredObject(-89).GetComponent<EnvironmentObstacle>());
			Obstacles.Add(StandardControl.GetSerializeManager().GetRegisteredObject(-95).GetComponent<EnvironmentObstacle>());
			Obstacles.Add(StandardControl.GetSerializeManager().GetRegisteredObject(-52).GetComponent<EnvironmentObstacle>());
			Obstacles.Add(StandardControl.GetSerializeManager().GetRegisteredObject(-80).GetComponent<EnvironmentObstacle>());
			Obstacles.Add(StandardControl.GetSerializeManager().GetRegisteredObject(-77).GetComponent<EnvironmentObstacle>());
			Obstacles.Add(StandardControl.GetSerializeManager().GetRegisteredObject(-56).GetComponent<EnvironmentObstacle>());
		}
		if (IsMentorCleaningStone)
		{
			Obstacles.Add(StandardControl.GetSerializeManager().GetRegisteredObject(-60).GetComponent<EnvironmentObstacle>());
			Obstacles.Add(StandardControl.GetSerializeManager().GetRegisteredObject(-82).GetComponent<EnvironmentObstacle>());
			Obstacles.Add(StandardControl.GetSerializeManager().GetRegisteredObject(-83).GetComponent<EnvironmentObstacle>());
			Obstacles.Add(StandardControl.GetSerializeManager().GetRegisteredObject(-57).GetComponent<EnvironmentObstacle>());
			Obstacles.Add(StandardControl.GetSerializeManager().GetRegisteredObject(-72).GetComponent<EnvironmentObstacle>());
			Obstacles.Add(StandardControl.GetSerializeManager().GetRegisteredObject(-59).GetComponent<EnvironmentObstacle>());
			Obstacles.Add(StandardControl.GetSerializeManager().GetRegisteredObject(-152).GetComponent<EnvironmentObstacle>());
			Obstacles.Add(StandardControl.GetSerializeManager().GetRegisteredObject(-58).GetComponent<EnvironmentObstacle>());
		}
		if (IsMentorCleaningWood)
		{
			Obstacles.Add(StandardControl.GetSerializeManager().GetRegisteredObject(-31).GetComponent<EnvironmentObstacle>());
			Obstacles.Add(StandardControl.GetSerializeManager().GetRegisteredObject(-104).GetComponent<EnvironmentObstacle>());
			Obstacles.Add(StandardControl.GetSerializeManager().GetRegisteredObject(-29).GetComponent<EnvironmentObstacle>());
			Obstacles.Add(StandardControl.GetSerializeManager().GetRegisteredObject(-30).GetComponent<EnvironmentObstacle>());
			Obstacles.Add(StandardControl.GetSerializeManager().GetRegisteredObject(-68).GetComponent<EnvironmentObstacle>());
			Obstacles.Add(StandardControl.GetSerializeManager().GetRegisteredObject(-75).GetComponent<EnvironmentObstacle>());
			Obstacles.Add(StandardControl.GetSerializeManager().GetRegisteredObject(-74).GetComponent<EnvironmentObstacle>());
			Obstacles.Add(StandardControl.GetSerializeManager().GetRegisteredObject(-66).GetComponent<EnvironmentObstacle>());
			Obstacles.Add(StandardControl.GetSerializeManager().GetRegisteredObject(-61).GetComponent<EnvironmentObstacle>());
		}
	}
	
	/// <summary>
	/// If no object named Dory(Clone) exists, the Chicken prefab is instantiated. Humidity and
	/// fertility loss are set to 0 for this chapter, and OnCloseChapter restores them.
	/// </summary>
	protected override void OnOpenChapter(BaseChapter oldChapter)
	{	
		GameObject dory = GameObject.Find("Dory(Clone)");
		if (dory == null)
		{
			DebugUtil.Log(DebugType.General);
			MonoBehaviour.Instantiate(Chicken);
		}
		
		GameState.HumdidityLossModifier = 0;
		GameState.FertilityLossModifier = 0;

		// World setup, the autosave and the intro run only on a fresh start. On a load, the saved
		// state already holds them.
		if (!GameState.IsDeserializing)
		{
			TransferOldChapter(oldChapter as BaseStoryChapter);
			Craftsman.transform.position = Vector3.zero;
			Merchant.transform.position = new Vector3(58f, 0f, 53f);
			Merchant.LookAt(Merchant.transform.position + Vector3.left);
			// The knife is added only when the player does not already have it, so tools are not
			// duplicated.
			if (!Control.GetPlayer().HasTool(ItemType.Knife))
			{
				Control.GetPlayer().AddTool(ItemType.Knife);
			}
	
			CreateTraveler();
			CreateBiker1();
			CreateBiker2();
			CreateBiker3();
			SetupAppleTree();
			// The autosave is written after the characters and the apple tree are set up and
			// before the intro cutscene begins.
			Control.GetSavegameManager().SaveGame("Autosave");
	
			Intro = CM.Start(IntroRoutine());
		}
		
		if (BikerHuddleComplains.Count == 0)
		{
			AddBikerComplains();
		}
	}

	/// <summary>
	/// Turns off apple growth and gives apple slots 0 to 4 their timings. ZombieAttackRoutine later
	/// turns growth back on with new timings.
	/// </summary>
	private void SetupAppleTree()
	{
		AppleTree.GrowApples = false;
		AppleTree.SetAppleGrowth(0, GameState.Time + 5f, GameState.Time - 600);
		AppleTree.SetAppleGrowth(1, GameState.Time + 4.5f, GameState.Time - 600);
		AppleTree.SetAppleGrowth(2, GameState.Time + 8f, GameState.Time - 600);
		AppleTree.SetAppleGrowth(3, GameState.Time + 6.5f, GameState.Time - 600);
		AppleTree.SetAppleGrowth(4, GameState.Time + 10f, GameState.Time - 600);
	}

	private void AddBikerComplains()
	{
		BikerHuddleComplains.Add(Language.Get("TEXT_BIKERS_COMPLAIN_1"));
		BikerHuddleComplains.Add(Language.Get("TEXT_BIKERS_COMPLAIN_2"));
		BikerHuddleComplains.Add(Language.Get("TEXT_BIKERS_COMPLAIN_3"));
		BikerHuddleComplains.Add(Language.Get("TEXT_BIKERS_COMPLAIN_4"));
		BikerHuddleComplains.Add(Language.Get("TEXT_BIKERS_COMPLAIN_5"));
		BikerHuddleComplains.Add(Language.Get("TEXT_BIKERS_COMPLAIN_6"));
		BikerHuddleComplains.Add(Language.Get("TEXT_BIKERS_COMPLAIN_7"));
		BikerHuddleComplains.Add(Language.Get("TEXT_BIKERS_COMPLAIN_8"));
	}

	/// <summary>
	/// The traveler is created with WantsToTrade false. Trading opens only when CornBuyerGetsCorn
	/// finishes.
	/// </summary>
	private void CreateTraveler()
	{
		GameObject clone = Control.GetCharacterManager().CreateCharacter(CharacterManager.CharacterType.Merchant, BaseCharacter.GenderType.Male);
		Traveler = clone.GetComponent<Merchant>();
		Traveler.name = Language.Get("NAME_TRAVELER");
		Traveler.transform.position = new Vector3(56f, 0f, 31f);
		Traveler.transform.rotation = Quaternion.Euler(0, 225f, 0f);
		Traveler.WantsToTrade = false;
		Traveler.SetMerchantType(global::Merchant.MerchantType.MarketMerchant);
		Control.GetCharacterManager().RandomizeAppearance(Traveler, CharacterManager.CharacterType.Npc);
	}
	
	/// <summary>
	/// Spawned when MentorHarvest first starts. The buyer walks from the east toward the fields at
	/// (36,0,49).
	/// </summary>
	private void CreateCornBuyer()
	{
		GameObject clone = Control.GetCharacterManager().CreateCharacter(CharacterManager.CharacterType.Npc, BaseCharacter.GenderType.Female);
		CornBuyer = clone.GetComponent<BaseNpc>();
		CornBuyer.transform.position = new Vector3(57f, 0f, 46f);
		CornBuyer.AddTask(new GotoTask(new Vector3(36f, 0f, 49f), CornBuyer));
		Control.GetCharacterManager().RandomizeAppearance(CornBuyer, CharacterManager.CharacterType.Npc);
	}
	
	/// <summary>
	/// The biker post positions (64,0,20), (66,0,18) and (68,0,20), and their facings, are repeated
	/// in StealCornRoutine, SkipStealCornRoutine, OnStun and OnBikerHuddleTriggerExit. These must
	/// stay the same everywhere.
	/// </summary>
	private void CreateBiker1()
	{
		GameObject clone = Control.GetCharacterManager().CreateCharacter(CharacterManager.CharacterType.Npc, BaseCharacter.GenderType.Male);
		clone.name = Language.Get("NAME_BIKER");
		Biker1 = clone.GetComponent<BaseNpc>();
		Biker1.transform.position = new Vector3(64, 0, 20);
		Biker1.FightTeam = FightTeamType.Enemy;
		Control.GetCharacterManager().RandomizeAppearance(Biker1, CharacterManager.CharacterType.Npc);
		Biker1.AddClothTexture("Jackets\\Body_Lederjacke.png");
		Biker1.AddClothTexture("Pants\\Body_Hose_04.png");
		Biker1.LookAt(Biker1.transform.position + Vector3.right);
	}
	
	private void CreateBiker2()
	{		
		GameObject clone = Control.GetCharacterManager().CreateCharacter(CharacterManager.CharacterType.Npc, BaseCharacter.GenderType.Male);
		clone.name = Language.Get("NAME_BIKER");
		Biker2 = clone.GetComponent<BaseNpc>();
		Biker2.transform.position = new Vector3(66, 0, 18);
		Biker2.FightTeam = FightTeamType.Enemy;
		Control.GetCharacterManager().RandomizeAppearance(Biker2, CharacterManager.CharacterType.Npc);
		Biker2.AddClothTexture("Jackets\\Body_Lederjacke.png");
		Biker2.AddClothTexture("Pants\\Body_Hose_04.png");
		Biker2.LookAt(Biker2.transform.position + Vector3.forward);
	}
	
	private void CreateBiker3()
	{		
		GameObject clone = Control.GetCharacterManager().CreateCharacter(CharacterManager.CharacterType.Npc, BaseCharacter.GenderType.Male);
		clone.name = Language.Get("NAME_BIKER");
		Biker3 = clone.GetComponent<BaseNpc>();
		Biker3.transform.position = new Vector3(68, 0, 20);
		Biker3.FightTeam = FightTeamType.Enemy;
		Control.GetCharacterManager().RandomizeAppearance(Biker3, CharacterManager.CharacterType.Npc);
		Biker3.AddClothTexture("Jackets\\Body_Lederjacke.png");
		Biker3.AddClothTexture("Pants\\Body_Hose_04.png");
		Biker3.LookAt(Biker3.transform.position + Vector3.left);
	}

	/// <summary>
	/// Acts only while this chapter is current. It stops the intro routine and puts the UI depth,
	/// music limit and game mode into the same state that IntroRoutine leaves at its end.
	/// </summary>
	public bool SkipIntroRoutine()
	{
		if (Control.GetStoryteller().CurrentChapter.GetName() == "CHAPTER_020_INTRO")
		{
			Control.GetSpeechPopup().GuiDepth = -1;
			Control.GetMusicManager().MaximumVolume = 0.5f;
			Control.GetSpeechPopup().HideAllText(Mentor.gameObject);
			if (Intro != null)
			{
				Intro.Destroy();
			}
			GameState.Mode = GameMode.Normal;
		}
		return true;
	}
	
	/// <summary>
	/// Cutscene that opens the chapter. It starts the mentor's weed cleaning, places the mentor and
	/// the player, and starts from a full black fade.
	/// </summary>
	private IEnumerable IntroRoutine()
	{
		GameState.Mode = GameMode.Cutscene;
		GameState.SkipCutsceneFunction = SkipIntroRoutine;
		Control.GetSpeechPopup().GuiDepth = -9999;

		// Start at Mentor's position
		IsMentorCleaningWeed = true;
		Mentor.transform.position = new Vector3(31, 0, 53);
		Mentor.LookAt(Mentor.transform.position + Vector3.back);
		Control.GetPlayer().transform.position = new Vector3(30, 0, 55);
		Control.GetPlayer().LookAt(Control.GetPlayer().transform.position + Vector3.back);
		Control.GetStoryteller().GetComponent<FadeToBlack>().Fade = 1f;
		
		// Play sound of thunder clap
		if (Control.GetMusicManager().EffectsVolume > 0f)
		{
			Control.GetAudio().PlayOneShot(ThunderClapClip, Vector3.zero, 1f, true);
			yield return new CM.WaitForSeconds(4);
		}
		
		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_INTRO_MENTOR_INTRO_1"), Mentor.gameObject, 4);
		yield return new CM.WaitForSeconds(2.5f);
		Control.GetStoryteller().GetComponent<FadeToBlack>().FadeIn(4f, 0);
		Control.GetCameraControls().MoveCameraTowardsPosition(new Vector3(30, 0, 47), 1);
		yield return new CM.WaitForSeconds(2.5f);
		Mentor.AddTask(new GotoTask(new Vector3(31, 0, 52), Mentor));
		yield return new CM.WaitForSeconds(2f);
		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_INTRO_MENTOR_INTRO_2"), Mentor.gameObject, true);
		// Each line is followed by a WaitForKeypress routine that is started through CM and
		// yielded, so the next line appears only after it finishes.
		yield return CM.Start(WaitForKeypress(4.5f, Mentor.gameObject));
		Control.GetPlayer().AddTask(new GotoTask(new Vector3(29, 0, 52), Control.GetPlayer()));
		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_INTRO_MENTOR_INTRO_3"), Mentor.gameObject, true);
		yield return CM.Start(WaitForKeypress(5.5f, Mentor.gameObject));
		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_INTRO_MENTOR_INTRO_4"), Mentor.gameObject, true);
		yield return CM.Start(WaitForKeypress(5.5f, Mentor.gameObject));
		Control.GetPlayer().AddTask(new GotoTask(new Vector3(30, 0, 52), Control.GetPlayer()));
		yield return new CM.WaitForSeconds(2f);
		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_INTRO_MENTOR_INTRO_5"), Mentor.gameObject, true);
		yield return CM.Start(WaitForKeypress(5.5f, Mentor.gameObject));
		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_INTRO_MENTOR_INTRO_6"), Mentor.gameObject, true);
		yield return CM.Start(WaitForKeypress(6.5f, Mentor.gameObject));
		
		
		// This end state must match SkipIntroRoutine, because either one can end the intro.
		Control.GetSpeechPopup().GuiDepth = -1;
		GameState.Mode = GameMode.Normal;
		Control.GetMusicManager().MaximumVolume = 0.5f;

		yield return null;
	}
	
	/// <summary>
	/// Applies the same outcome as the end of MerchantIntroRoutine: the axe, wood cleaning, the
	/// wood quest, Normal mode and the axe tutorial. These two must be kept in step.
	/// </summary>
	public bool SkipMerchantIntroRoutine()
	{
		if (MerchantIntro != null)
		{
			MerchantIntro.Destroy();
		}
		Control.GetSpeechPopup().HideAllText(Traveler.gameObject);
		Control.GetSpeechPopup().HideAllText(Mentor.gameObject);
		Control.GetPlayer().AddTool(ItemType.Axe);
		// Clearing the cache makes FillObstacleList load the wood group on its next call.
		Obstacles.Clear();
		IsMentorCleaningWood = true;
		AddQuest(HaveWoodQuest);
		GameState.Mode = GameMode.Normal;
		
		Tutorial.SelectAxeEvent();
		return true;
	}
	
	/// <summary>
	/// Started from RequestMentorDialog or RequestTravelerDialog once MentorNeedHammer has finished
	/// and before the wood quest is active. It exits at once unless the mode is Normal, so a second
	/// request made during the cutscene does nothing.
	/// </summary>
	private IEnumerable MerchantIntroRoutine()
	{
		if (GameState.Mode != GameMode.Normal)
		{
			yield break;
		}
		
		GameState.Mode = GameMode.Cutscene;
		GameState.SkipCutsceneFunction = SkipMerchantIntroRoutine;
		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_INTRO_MERCHANT_INTRO_1"), Traveler.gameObject, true);
		yield return CM.Start(WaitForKeypress(5.5f, Traveler.gameObject));
		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_INTRO_MERCHANT_INTRO_2"), Traveler.gameObject, true);
		yield return CM.Start(WaitForKeypress(7.5f, Traveler.gameObject));
		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_INTRO_MERCHANT_INTRO_3"), Traveler.gameObject, true);
		yield return CM.Start(WaitForKeypress(6.5f, Traveler.gameObject));
		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_INTRO_MERCHANT_INTRO_4"), Mentor.gameObject, true);
		yield return CM.Start(WaitForKeypress(7.5f, Mentor.gameObject));
		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_INTRO_MERCHANT_INTRO_5"), Mentor.gameObject, true);
		yield return CM.Start(WaitForKeypress(4.5f, Mentor.gameObject));
		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_INTRO_MERCHANT_INTRO_6"), Traveler.gameObject, true);
		yield return CM.Start(WaitForKeypress(5.5f, Traveler.gameObject));
		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_INTRO_MERCHANT_INTRO_7"), Traveler.gameObject, true);
		yield return CM.Start(WaitForKeypress(7.5f, Traveler.gameObject));
		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_INTRO_MERCHANT_INTRO_8"), Traveler.gameObject, true);
		yield return CM.Start(WaitForKeypress(7.5f, Traveler.gameObject));
		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_INTRO_MERCHANT_INTRO_9"), Mentor.gameObject, true);
		yield return CM.Start(WaitForKeypress(3.5f, Mentor.gameObject));
		Mentor.LookAt(Control.GetPlayer());
		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_INTRO_MERCHANT_INTRO_10"), Mentor.gameObject, true);
		yield return CM.Start(WaitForKeypress(6.5f, Mentor.gameObject));
		
		Control.GetPlayer().AddTool(ItemType.Axe);
		Obstacles.Clear();
		IsMentorCleaningWood = true;
		AddQuest(HaveWoodQuest);
		GameState.Mode = GameMode.Normal;
		
		Tutorial.SelectAxeEvent();
	}
	
	/// <summary>
	/// Stops the theft scene and puts the result in place at once. Tasks are aborted, the carried
	/// corn is removed, and each biker is snapped to the post and yaw that the routine's
	/// RotateTowardsTask would have reached.
	/// </summary>
	public bool SkipStealCornRoutine()
	{
		if (StealCorn != null)
		{
			StealCorn.Destroy();
		}
		Biker1.GetTaskQueue().AbortAllTasks(true);
		Biker2.GetTaskQueue().AbortAllTasks(true);
		Biker3.GetTaskQueue().AbortAllTasks(true);
		MinionBiker.GetTaskQueue().AbortAllTasks(true);
		Biker1.DestroyObjectInHand();
		Biker2.DestroyObjectInHand();
		Biker3.DestroyObjectInHand();
		MinionBiker.DestroyObjectInHand();
		Biker1.PlayAnimation("idle");
		Biker2.PlayAnimation("idle");
		Biker3.PlayAnimation("idle");
		MinionBiker.PlayAnimation("idle");
		Biker1.transform.position = new Vector3(64, 0, 20);
		Biker1.transform.rotation = Quaternion.Euler(0, 90, 0);
		Biker2.transform.position = new Vector3(66, 0, 18);
		Biker2.transform.rotation = Quaternion.Euler(0, 0, 0);
		Biker3.transform.position = new Vector3(68, 0, 20);
		Biker3.transform.rotation = Quaternion.Euler(0, 270, 0);
		MinionBiker.transform.position = new Vector3(66, 0, 22);
		MinionBiker.transform.rotation = Quaternion.Euler(0, 180, 0);
		Control.GetSpeechPopup().HideAllText(Biker1.gameObject);
		Control.GetSpeechPopup().HideAllText(Biker2.gameObject);
		Control.GetSpeechPopup().HideAllText(Biker3.gameObject);
		Control.GetSpeechPopup().HideAllText(MinionBiker.gameObject);
		GameState.Mode = GameMode.Normal;
		return true;
	}

	/// <summary>
	/// Started once, from OnTradeFinished with the traveler. Each biker is placed by the fields
	/// holding corn, walks back to its post, turns, and drops the corn object.
	/// </summary>
	private IEnumerable StealCornRoutine()
	{
		if (GameState.Mode != GameMode.Normal)
		{
			yield break;
		}
		GameState.Mode = GameMode.Cutscene;
		GameState.SkipCutsceneFunction = SkipStealCornRoutine;
		Biker1.transform.position = new Vector3(32, 0, 48);
		Biker1.CreateObjectInHand(ItemType.Corn);
		Biker1.AddTask(new GotoTask(new Vector3(64, 0, 20), Biker1));
		Biker1.AddTask(new RotateTowardsTask(Quaternion.Euler(0, 90, 0), 200, Biker1));
		Biker1.AddTask(new DestroyObjectInHandTask(Biker1));
		
		Biker2.transform.position = new Vector3(30, 0, 46);
		Biker2.CreateObjectInHand(ItemType.Corn);
		Biker2.AddTask(new GotoTask(new Vector3(66, 0, 18), Biker2));
		Biker2.AddTask(new RotateTowardsTask(Quaternion.Euler(0, 0, 0), 200, Biker2));
		Biker2.AddTask(new DestroyObjectInHandTask(Biker2));

		Biker3.transform.position = new Vector3(35, 0, 50);
		Biker3.CreateObjectInHand(ItemType.Corn);
		Biker3.AddTask(new GotoTask(new Vector3(68, 0, 20), Biker3));
		Biker3.AddTask(new RotateTowardsTask(Quaternion.Euler(0, 270, 0), 200, Biker3));
		Biker3.AddTask(new DestroyObjectInHandTask(Biker3));

		MinionBiker.transform.position = new Vector3(30, 0, 52);
		MinionBiker.CreateObjectInHand(ItemType.Corn);
		MinionBiker.AddTask(new GotoTask(new Vector3(66, 0, 22), MinionBiker));
		MinionBiker.AddTask(new RotateTowardsTask(Quaternion.Euler(0, 180, 0), 200, MinionBiker));
		MinionBiker.AddTask(new DestroyObjectInHandTask(MinionBiker));

		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_INTRO_BIKER_STEAL_1"), Biker1.gameObject, 4, true);
		yield return new CM.WaitForSeconds(3f);
		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_INTRO_BIKER_STEAL_2"), Biker2.gameObject, 4, true);
		yield return new CM.WaitForSeconds(3f);
		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_INTRO_BIKER_STEAL_4"), MinionBiker.gameObject, 4, true);
		yield return new CM.WaitForSeconds(4f);
		// Control goes back to the player after about 10 seconds, even if the bikers are still
		// walking. Their queued tasks carry on in Normal mode.
		GameState.Mode = GameMode.Normal;
	}

	/// <summary>
	/// Started when the fence quest completes. It registers no skip function, so this scene cannot
	/// be skipped. The bikers spawn west of the fence and are pathed to it, and GrowSpeedModifier
	/// is 50 for about 8 seconds before it goes back to 1.
	/// </summary>
	private IEnumerable BikersAttackFenceRoutine()
	{
		if (GameState.Mode != GameMode.Normal)
		{
			yield break;
		}
		
		BikerAttackRoutineStarted = true;
		GameState.Mode = GameMode.Cutscene;
		GameState.SkipCutsceneFunction = null;
		Control.GetCameraControls().MoveCameraTowardsPosition(new Vector3(26, 0, 49), 30);
		Biker1.transform.position = new Vector3(3, 0, 51);
		// Marking the bikers as fightable enemies makes them targets for
		// GetNextMentorAttackBikerTarget and for the player's throws.
		FindPathToFence(Biker1, new Vector3(30, 0, 53));
		Biker1.IsFightable = true;
		Biker1.FightTeam = FightTeamType.Enemy;
		
		Biker2.transform.position = new Vector3(1, 0, 51);
		FindPathToFence(Biker2, new Vector3(31, 0, 50));
		Biker2.IsFightable = true;
		Biker2.FightTeam = FightTeamType.Enemy;
		
		Biker3.transform.position = new Vector3(5, 0, 47);
		FindPathToFence(Biker3, new Vector3(30, 0, 48));
		Biker3.IsFightable = true;
		Biker3.FightTeam = FightTeamType.Enemy;
		
		MinionBiker.transform.position = new Vector3(3, 0, 47);
		FindPathToFence(MinionBiker, new Vector3(31, 0, 45));
		MinionBiker.IsFightable = true;
		MinionBiker.FightTeam = FightTeamType.Enemy;
		
		GameState.GrowSpeedModifier = 50;
		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_INTRO_BIKER_ATTACK_1"), MinionBiker.gameObject, 4, true);
		yield return new CM.WaitForSeconds(4f);
		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_INTRO_BIKER_ATTACK_2"), Biker1.gameObject, 4, true);
		yield return new CM.WaitForSeconds(4f);
		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_INTRO_BIKER_ATTACK_MENTOR_1"), Mentor.gameObject, 4, true);
		GameState.GrowSpeedModifier = 1;
		Mentor.CreateObjectInHand(ItemType.Corn);
		Mentor.AddTask(new GotoTask(Mentor.transform.position + Vector3.left, Mentor));
		Mentor.AddTask(new ThrowAtZombieTask(Biker1, Mentor));
		Mentor.AddTask(new GotoTask(Mentor.transform.position + Vector3.right * 5, Mentor));
		Mentor.AddTask(new RotateTowardsTask(Quaternion.Euler(0, 270, 0), 220, Mentor));
		Mentor.AddTask(new WaitTask(8, Mentor));
		yield return new CM.WaitForSeconds(4f);
		
		GameState.Mode = GameMode.Normal;
		// The fence quest is removed once the fight hands control back to the player.
		RemoveQuest(BuildWestFenceQuest);
		yield return new CM.WaitForSeconds(1f);
		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_INTRO_BIKER_ATTACK_MENTOR_3"), Mentor.gameObject, 5, true);
		// Highlights the plant nearest the player, leaving out any plant within 0.9 units of the
		// mentor.
		Tutorial.ClickOnObjectEvent(Helper.FindNearestGameObjectWithTag<MonoBehaviour>(Control.GetPlayer().transform.position, "Plant", delegate (MonoBehaviour item) {
			return Vector3.Distance(item.transform.position, Mentor.transform.position) > 0.9f;
		}), Language.Get("TUTORIAL_CLICK_PLANT_TO_GRAB"), true);
	}
	
	/// <summary>
	/// Uses an A* path weighted by BikerAttackWeight. Path cells index GameState.Fences as x and y,
	/// and y maps to world z. The character walks to the cell just before the first fenced cell and
	/// plays the fight animation. If the path crosses no fence, no task is added and the character
	/// stays where it was placed.
	/// </summary>
	private void FindPathToFence(BaseCharacter character, Vector3 gotoTarget)
	{
		IntVector2[] path = AStar.GetPath(character.transform.position, gotoTarget, new BikerAttackWeight());
		for (int i=0; i<path.Length; i++)
		{
			if (GameState.Fences[path[i].x, path[i].y] != null)
			{
				character.AddTask(new GotoTask(new Vector3(path[i-1].x, 0, path[i-1].y), character));
				character.AddTask(new PlayAnimationTask("fight", 0.2f, character));
				return;
			}
		}
	}
	
	/// <summary>
	/// Started from OnStun once all four bikers are unfightable. It registers
	/// SkipIntroFinaleRoutine as its skip, so skipping from here ends the chapter. Apple growth
	/// restarts, the mentor and the player move east, and four zombies are spawned heading for the
	/// traveler.
	/// </summary>
	private IEnumerable ZombieAttackRoutine()
	{
		GameState.Mode = GameMode.Cutscene;
		GameState.SkipCutsceneFunction = SkipIntroFinaleRoutine;
		ZombieAttackRoutineStarted = true;
		AppleTree.GrowApples = true;
		AppleTree.SetAppleGrowth(0, GameState.Time + 4, 0);
		AppleTree.SetAppleGrowth(1, GameState.Time + 6, 0);
		AppleTree.SetAppleGrowth(2, GameState.Time + 22, 0);
		AppleTree.SetAppleGrowth(3, GameState.Time + 18, 0);
		AppleTree.SetAppleGrowth(4, GameState.Time + 30, 0);
		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_INTRO_BIKER_ATTACK_MENTOR_WIN_1"), Mentor.gameObject, true);
		yield return CM.Start(WaitForKeypress(4.5f, Mentor.gameObject));
		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_INTRO_BIKER_ATTACK_MENTOR_WIN_2"), Mentor.gameObject, true);
		yield return CM.Start(WaitForKeypress(5.5f, Mentor.gameObject));
		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_INTRO_BIKER_ATTACK_MENTOR_WIN_3"), Mentor.gameObject, true);
		yield return CM.Start(WaitForKeypress(5.5f, Mentor.gameObject));
		Control.GetPlayer().DropObject();
		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_INTRO_MERCHANT_SCREAM"), Traveler.gameObject, true, true);
		yield return CM.Start(WaitForKeypress(4f, Traveler.gameObject));
		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_INTRO_MENTOR_ZOMBIES_1"), Mentor.gameObject, true);
		yield return CM.Start(WaitForKeypress(3.5f, Mentor.gameObject));
		// The mentor's remaining throw tasks are aborted so the walk to (44,0,39) starts at once.
		Mentor.GetTaskQueue().AbortAllTasks(true);
		
		Mentor.AddTask(new GotoTask(new Vector3(44, 0, 39), Mentor));
		Mentor.AddTask(new RotateTowardsTask(Quaternion.Euler(0, 135, 0), 360, Mentor));
		
		// The player's task queue is enabled before its tasks are aborted and the scripted walk is
		// queued.
		Control.GetPlayer().GetTaskQueue().enabled = true;
		Control.GetPlayer().GetTaskQueue().AbortAllTasks(true);
		Control.GetPlayer().AddTask(new GotoTask(new Vector3(39, 0, 37), Control.GetPlayer()), true);
		Control.GetPlayer().AddTask(new GotoTask(new Vector3(43, 0, 37), Control.GetPlayer()), true);
		Control.GetCameraControls().MoveCameraTowardsPosition(new Vector3(52, 0, 37), 8);
		Zombie1 = CreateNewTravelerAttackingZombie(new Vector3(57, 0, 40));
		Zombie2 = CreateNewTravelerAttackingZombie(new Vector3(62, 0, 35));
		Zombie3 = CreateNewTravelerAttackingZombie(new Vector3(61, 0, 22));
		Zombie4 = CreateNewTravelerAttackingZombie(new Vector3(55, 0, 17));
		
		// From here on the traveler can be fought, so the zombies can engage him.
		Traveler.IsFightable = true;
	}
	
	/// <summary>
	/// The zombie's goal is the traveler's position at spawn time, not a moving target. Alerts and
	/// target search are turned off, so it only follows that walk. Health is set to 10.
	/// </summary>
	private Zombie CreateNewTravelerAttackingZombie(Vector3 startPosition)
	{
		Zombie zombie = Control.GetStoryteller().CreateNewZombie().GetComponent<Zombie>();
		zombie.transform.position = startPosition;
		zombie.AddTask(new GotoTask(Traveler.transform.position, zombie));
		zombie.Health = 10;
		zombie.DrawAlert = false;
		zombie.LookForTargets = false;
		return zombie;
	}
	
	/// <summary>
	/// First, over 0.4 seconds of GameState time, it ramps vignetting from 0 to 4 and the heartbeat
	/// volume from 0 to the effects volume. Then it pulses forever at 4 plus sin(2πt/0.6)·0.5. For
	/// example, at t=0.15 the sine is 1, so the intensity is 4.5. It never ends on its own, so
	/// OnCloseChapter and OnSkipChapter destroy it.
	/// </summary>
	private IEnumerable SlowMotionEffectRoutine()
	{
		Vignetting vignetting = Control.GetMainCamera().GetComponent<Vignetting>();
		vignetting.enabled = true;
		float duration = 0.4f;
		float intensity = 4f;
		float time = 0;
		float pulseLength = 0.6f;
		float pulseIntensity = 0.5f;
		AudioSource woosh = Control.GetAudio().PlayOneShot(SlowMotionWoosh, Vector3.zero, 1f * Control.GetMusicManager().EffectsVolume, true);
		woosh.pitch = 1f;
		HeartBeatSource = Control.GetAudio().PlayOneShot(Hearbeat, Vector3.zero, 0f, true);
		HeartBeatSource.loop = true;
		HeartBeatSource.pitch = 0.6f;
		while (time < duration)
		{
			time += GameState.deltaTime;
			float progress = time/duration;
			vignetting.intensity = progress * intensity;
			HeartBeatSource.volume = progress * Control.GetMusicManager().EffectsVolume;
			yield return null;
		}
		
		time = 0;
		while (true)
		{
			time += GameState.deltaTime;
			vignetting.intensity = intensity + Mathf.Sin(2 * time * Mathf.PI / pulseLength) * pulseIntensity;
			yield return null;
		}
	}
	
	/// <summary>
	/// Static so it can serve as the zombie cutscene's skip function. It asks the current chapter
	/// to skip only while this chapter is current, and it always returns false.
	/// </summary>
	public static bool SkipIntroFinaleRoutine()
	{
		if (Control.GetStoryteller().CurrentChapter.GetName() == "CHAPTER_020_INTRO")
		{
			Control.GetStoryteller().CurrentChapter.SkipChapter();
		}
		return false;
	}

	/// <summary>
	/// Started either when MentorZombieAttack finishes or when the mentor enters the MentorEnter
	/// trigger. It mutes the music, slows time to 0.2 with the slow-motion effect, and scripts the
	/// mentor, player, bikers and craftsman against the zombies. If OnStun fires for the player
	/// after the flag is set, the chapter ends.
	/// </summary>
	private IEnumerable IntroFinaleRoutine()
	{
		IntroFinaleRoutineStarted = true;
		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_INTRO_MENTOR_ZOMBIES_2"), Mentor.gameObject, 3f, true);
		yield return new CM.WaitForSeconds(3f);
		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_INTRO_MERCHANT_ZOMBIES_1"), Traveler.gameObject, 3, true);
		yield return new CM.WaitForSeconds(3f);
		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_INTRO_MENTOR_ZOMBIES_3"), Mentor.gameObject, 3, true);
		yield return new CM.WaitForSeconds(2f);
		Control.GetMusicManager().MaximumVolume = 0f;
		yield return new CM.WaitForSeconds(1f);
		// The apple is looked up near the mentor before slow motion begins. The player later picks
		// it up and throws it at Zombie1.
		GameObject apple = Helper.FindNearestGameObjectWithTag(Mentor.transform.position, "Fruit");
		Mentor.AddTask(new StartFightTask(Mentor, Zombie1, 5, Fight.Winner.Fighter1, Mentor));
		// Effect pitches are refreshed right after the time scale changes, and again wherever the
		// scale is set back to 1.
		Time.timeScale = 0.2f;
		EffectsVolume.UpdateAllEffectsPitches();
		SlowMotionEffect = CM.Start(SlowMotionEffectRoutine());
		yield return new CM.WaitForSeconds(0.2f);
		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_INTRO_MENTOR_ZOMBIES_4"), Mentor.gameObject, 1.5f);
		yield return new CM.WaitForSeconds(0.2f);
		Control.GetPlayer().AddTask(new PickUpObjectTask(apple.GetComponent<HandHeldObject>(), Control.GetPlayer()));
		Control.GetPlayer().AddTask(new ThrowAtZombieTask(Zombie1, Control.GetPlayer(), 15));
		Control.GetPlayer().AddTask(new WaitTask(0.8f, Control.GetPlayer()));
		Control.GetPlayer().AddTask(new GotoTask(new Vector3(54, 0, 35), Control.GetPlayer()));
		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_INTRO_MENTOR_ZOMBIES_5"), Control.GetPlayer().gameObject, 2.5f);
		Biker1.AddTask(new WaitTask(1f, Biker1));
		// The StartFightTask calls name Fighter1, here the biker, as the winner. The mentor fights
		// Zombie1 the same way.
		Biker1.AddTask(new StartFightTask(Biker1, Zombie3, 10, Fight.Winner.Fighter1, Biker1));
		Biker2.AddTask(new WaitTask(1f, Biker2));
		Biker2.AddTask(new StartFightTask(Biker2, Zombie4, 10, Fight.Winner.Fighter1, Biker2));
		Biker3.AddTask(new WaitTask(3f, Biker3));
		Biker3.AddTask(new GotoTask(Traveler.transform.position, Biker3));
		MinionBiker.AddTask(new WaitTask(3f, MinionBiker));
		MinionBiker.AddTask(new GotoTask(Traveler.transform.position, MinionBiker));
		Control.GetCameraControls().MoveCameraTowardsPosition(new Vector3(55, 0, 33), 1);
		yield return new CM.WaitForSeconds(1.2f);
		Craftsman.transform.position = new Vector3(63, 0, 46);
		Craftsman.CreateObjectInHand(ItemType.PlantedWheat);
		// The craftsman is moved in and throws at the player.
		Craftsman.AddTask(new ThrowAtZombieTask(Control.GetPlayer(), Craftsman, 3));
		yield return new CM.WaitForSeconds(3.8f);
		// The camera zoom starts only if the player has not already been knocked out.
		if (!IsPlayerKnockedOut)
		{
			IntroFinaleCameraZoom = CM.Start(IntroFinaleCameraZoomRoutine());
		}
	}
	
	/// <summary>
	/// Moves the camera and narrows the field of view from 31 to 21.1 over 6 seconds, eased with
	/// 0.5 - cos(pπ)·0.5. For example, at 3 seconds p is 0.5, the eased value is 0.5, and the fov
	/// is 26.05. Afterwards the end values are set exactly, so no rounding is left over.
	/// </summary>
	private IEnumerable IntroFinaleCameraZoomRoutine()
	{
		Vector3 cameraStart = new Vector3(37.69883f, 18.86003f, 22.69883f);
		Vector3 cameraEnd = new Vector3(38.83436f, 18.86003f, 20.88638f);
		float startFov = 31.0f;
		float endFov = 21.1f;
		float zoomDuration = 6;
		float timePassed = 0;
		Control.GetMainCamera().fov = startFov;
		while (timePassed < zoomDuration)
		{
			timePassed += GameState.deltaTime;
			float progress = timePassed/zoomDuration;
			progress = 0.5f - Mathf.Cos(progress * Mathf.PI)*0.5f;
			Control.GetMainCamera().fov = Mathf.Lerp(startFov, endFov, progress);
			Control.GetMainCamera().transform.position = Vector3.Lerp(cameraStart, cameraEnd, progress);
			yield return null;
		}
		Control.GetMainCamera().fov = endFov;
		Control.GetMainCamera().transform.position = cameraEnd;
	}

	/// <summary>
	/// Sets soil humidity to 0.45 under every Plant-tagged object except wheat and grass, which is
	/// below the 0.5 passed to IrrigatePlantsQuest. Each such object must carry NormalPlantData and
	/// NormalPlant.
	/// </summary>
	private void WaterPlantsDown()
	{
		GameObject[] plants = GameObject.FindGameObjectsWithTag("Plant");
		foreach (GameObject plant in plants)
		{
			if (plant.GetComponent<NormalPlantData>().Type != PlantType.Wheat &&
			    plant.GetComponent<NormalPlantData>().Type != PlantType.Gras)
			{
				plant.GetComponent<NormalPlant>().GetSoil().SetHumidity(0.45f);
			}
		}
	}

	/// <summary>
	/// Sets soil fertility to 0.2 for the same plants, which is below the 0.5 passed to
	/// FertilizePlantsQuest.
	/// </summary>
	private void MakePlantsUnhealthy()
	{
		GameObject[] plants = GameObject.FindGameObjectsWithTag("Plant");
		foreach (GameObject plant in plants)
		{
			if (plant.GetComponent<NormalPlantData>().Type != PlantType.Wheat &&
			    plant.GetComponent<NormalPlantData>().Type != PlantType.Gras)
			{
				plant.GetComponent<NormalPlant>().GetSoil().SetFertility(0.2f);
			}
		}
	}
	
	/// <summary>
	/// Street access is allowed only once MentorWasRobbed has finished. Because canEnter is true,
	/// the comparison equals that check. Every other feature is always allowed.
	/// </summary>
	public override bool IsFeatureAllowed(BaseChapter.AllowableFeatures feature)
	{
		bool canEnter = true;
		switch(feature)
		{
		case AllowableFeatures.StreetAccess:
			return IsDialogFinished(MentorWasRobbed) == canEnter;
		}
		return true;
	}
	
	/// <summary>
	/// Removes the Dory(Clone) object, destroys the traveler, the three bikers and any zombies,
	/// recovers the player from stun, restores the loss modifiers and resets the day cycle.
	/// MinionBiker is kept and only set to idle.
	/// </summary>
	protected override void OnCloseChapter()
	{	
		GameObject dory = GameObject.Find("Dory(Clone)");
		if (dory != null)
		{
			MonoBehaviour.Destroy(dory);
		}
		DestroyCharacterAndFight(Traveler);
		DestroyCharacterAndFight(Biker1);
		DestroyCharacterAndFight(Biker2);
		DestroyCharacterAndFight(Biker3);
		DestroyCharacterAndFight(Zombie1);
		DestroyCharacterAndFight(Zombie2);
		DestroyCharacterAndFight(Zombie3);
		DestroyCharacterAndFight(Zombie4);
		Control.GetPlayer().StunRecover();
		GameState.HumdidityLossModifier = 0.001f;
		GameState.FertilityLossModifier = 0.00015f;
		MinionBiker.PlayAnimation("idle");
		Control.GetDaycycle().SetProgress(0);
		Control.GetDaycycle().UnsetPauseProgress();
		// The slow-motion cleanup runs only if that routine was started, because HeartBeatSource
		// exists only from then on.
		if (SlowMotionEffect != null)
		{
			SlowMotionEffect.Destroy();
			Control.GetMainCamera().GetComponent<Vignetting>().enabled = false;
			HeartBeatSource.volume = 0;
			MonoBehaviour.Destroy(HeartBeatSource.gameObject);
		}
	}
	
	/// <summary>
	/// Stops every stored routine, grants the hammer, axe and hoe, restores the normal time scale,
	/// and loads the next chapter, the same as the end of EndChapterRoutine.
	/// </summary>
	protected override void OnSkipChapter()
	{
		if (IntroFinale != null)
		{
			IntroFinale.Destroy();
		}
		if (IntroFinaleCameraZoom != null)
		{
			IntroFinaleCameraZoom.Destroy();
		}
		if (Intro != null)
		{
			Intro.Destroy();
		}
		if (ZombieAttack != null)
		{
			ZombieAttack.Destroy();
		}
		if (SlowMotionEffect != null)
		{
			SlowMotionEffect.Destroy();
			Control.GetMainCamera().GetComponent<Vignetting>().enabled = false;
		}
		
		Control.GetPlayer().AddTool(ItemType.Hammer);
		Control.GetPlayer().AddTool(ItemType.Axe);
		Control.GetPlayer().AddTool(ItemType.Hoe);
		Control.GetPlayer().StunRecover(0);
		Control.GetPlayer().PlayAnimation("idle");
		Time.timeScale = 1f;
		EffectsVolume.UpdateAllEffectsPitches();
		Control.GetDaycycle().SetProgress(0.1f);
		Control.GetStoryteller().LoadChapter("CHAPTER_030_AFTERMATH");
	}

	/// <summary>
	/// Shows two one-time tutorials on pickedUp. If the player lifts corn during the biker attack,
	/// it points at the nearest enemy NPC. If the player lifts a wood plank before the attack, it
	/// points at the fence spot.
	/// </summary>
	public override void OnEvent(string eventName, GameObject target)
	{
		if (eventName == "pickedUp")
		{
			if (BikerAttackRoutineStarted && !TutorialPickedUpCornToDefend &&
			    target == Control.GetPlayer().gameObject && Control.GetPlayer().GetObjectInHandType() == ItemType.Corn)
			{
				TutorialPickedUpCornToDefend = true;
				Tutorial.ClickOnObjectEvent(Helper.FindNearestGameObjectWithTag<BaseNpc>(Control.GetPlayer().transform.position, "NPC", delegate (BaseNpc item) {
					return item.FightTeam == FightTeamType.Enemy;
				}), Language.Get("TUTORIAL_CLICK_ENEMY_TO_THROW"), true);
			}
			if (!BikerAttackRoutineStarted && !TutorialPickedUpWood &&
			    target == Control.GetPlayer().gameObject && Control.GetPlayer().GetObjectInHandType() == ItemType.WoodPlank)
			{
				TutorialPickedUpWood = true;
				Tutorial.RightClickOnArea(new Vector3(23, 0, 50), Language.Get("TUTORIAL_DROP_FENCE"));
			}
		}
	}

	/// <summary>
	/// Null characters, such as zombies that were never spawned, are skipped. Any fight is
	/// force-stopped first. Unity destroys the object only after the current update, so the rename
	/// takes effect right away for name lookups.
	/// </summary>
	private void DestroyCharacterAndFight(BaseCharacter character)
	{
		if (character == null)
		{
			return;
		}
		character.name = "DestroyedChar";
		if (character.IsFighting != null)
		{
			character.IsFighting.ForceStop();
		}
		MonoBehaviour.Destroy(character.gameObject);
	}

	/// <summary>
	/// The Merchant character here is not the Traveler. It cycles through BumCrazyTalk by
	/// NextBumCrazyTalk.
	/// </summary>
	public override DialogObject RequestDialog(BaseCharacter npc)
	{
		if (npc == Mentor)
		{
			return RequestMentorDialog();
		}
		if (npc == Traveler)
		{
			return RequestTravelerDialog();
		}
		if (npc == Merchant)
		{
			return BumCrazyTalk[NextBumCrazyTalk];
		}
		if (npc == CornBuyer)
		{
			return RequestCornBuyerDialog();
		}
		
		return null;
	}

	/// <summary>
	/// Checks the stages newest first, so the latest reached stage wins. For example, once
	/// FertilizePlantsQuest is complete and before the corn buyer is met, the result is
	/// MentorHarvest. After MentorNeedHammer finishes, and until the wood quest is active, it
	/// starts MerchantIntroRoutine and returns null instead of a dialog.
	/// </summary>
	private DialogObject RequestMentorDialog()
	{
		if (BikerAttackRoutineStarted)
		{
			return MentorBikerAttack;
		}
		if (StealCornRoutineStarted)
		{
			return MentorWasRobbed;
		}
		if (IsDialogFinished(CornBuyerGetsCorn))
		{
			return MentorCornBuyerSold;
		}
		if (IsDialogFinished(CornBuyerWantsCorn))
		{
			return MentorCornBuyerCollect;
		}
		if (IsQuestCompleted(FertilizePlantsQuest))
		{
			return MentorHarvest;
		}
		if (IsQuestCompleted(IrrigatePlantsQuest))
		{
			return MentorFertilize;
		}
		if (IsQuestCompleted(HaveCornQuest))
		{
			return MentorWater;
		}
		if (IsQuestCompleted(HaveSoilsQuest))
		{
			return MentorSow;
		}
		// MentorDig is offered only after the stone cleaning has finished and MentorHasHammer is
		// done.
		if (!IsMentorCleaningStone && IsDialogFinished(MentorHasHammer))
		{
			return MentorDig;
		}
		if (IsDialogFinished(TravelerHasWood))
		{
			return MentorHasHammer;
		}
		// The wood quest gives one dialog while planks are being gathered and another once 20 are
		// held.
		if (Control.GetQuestControl().IsActiveQuest(HaveWoodQuest))
		{
			if (HaveWoodQuest.IsConditionMet())
			{
				return MentorCollectedWood;
			}
			else
			{
				return MentorCollectWood;
			}
		}
		if (IsDialogFinished(MentorNeedHammer))
		{
			MerchantIntro = CM.Start(MerchantIntroRoutine());
			return null;
		}
		if (!IsMentorCleaningWeed)
		{
			return MentorNeedHammer;
		}
		return null;
	}

	/// <summary>
	/// Returns null after the sale. CornBuyerGetsCorn needs three things: HaveCornQuest complete,
	/// at least 4 corn in the inventory, and CornBuyerWantsCorn finished. Otherwise the request
	/// dialog repeats.
	/// </summary>
	private DialogObject RequestCornBuyerDialog()
	{
		if (IsDialogFinished (CornBuyerGetsCorn))
		{
			return null;
		}
		if (IsQuestCompleted (HaveCornQuest) &&
			Control.GetPlayer ().GetInventory ().GetAmount (ItemType.Corn) >= 4 &&
		    IsDialogFinished (CornBuyerWantsCorn))
		{
			return CornBuyerGetsCorn;
		}
		
		return CornBuyerWantsCorn;
	}

	/// <summary>
	/// Once TravelerHasCoins has started, the traveler offers no more dialogs. Before that, the
	/// finished sale takes priority and also opens the trade tutorial.
	/// </summary>
	private DialogObject RequestTravelerDialog()
	{
		if (IsDialogStarted(TravelerHasCoins))
		{
			return null;
		}
		if (IsDialogFinished(CornBuyerGetsCorn))
		{
			Tutorial.TradeTutorial(Traveler.gameObject);
			return TravelerHasCoins;
		}
		if (IsDialogFinished(TravelerHasWood))
		{
			return TravelerHasWood;
		}
		if (Control.GetQuestControl().IsActiveQuest(HaveWoodQuest))
		{
			if (HaveWoodQuest.IsConditionMet())
			{
				return TravelerHasWood;
			}
			else
			{
				return TravelerNeedWood;
			}
		}
		if (IsDialogFinished(MentorNeedHammer))
		{
			MerchantIntro = CM.Start(MerchantIntroRoutine());
			return null;
		}
		return null;
	}

	/// <summary>
	/// Effects that run the first time a dialog starts. They include flagging the Karren upgrade, a
	/// 3-second grow-speed boost of 50 ended by UpdateDisablePlantGrowTime, and, on MentorHarvest,
	/// dropping the fertilize quest and spawning the corn buyer.
	/// </summary>
	protected override void OnDialogStarted(DialogObject dialog, bool isStartedForFirstTime)
	{
		if (dialog == TravelerHasWood && isStartedForFirstTime)
		{
			GameObject.Find("Karren").GetComponent<Upgrade>().SetWasUpgraded(true);
		}
		if (dialog == CornBuyerWantsCorn && isStartedForFirstTime)
		{
			GameState.GrowSpeedModifier = 50;
			DisablePlantGrowTime = 3;
		}
		if (dialog == MentorHarvest && isStartedForFirstTime)
		{
			RemoveQuest(FertilizePlantsQuest);
			CreateCornBuyer();
		}
	}

	/// <summary>
	/// Effects that run the first time a dialog finishes. Most mentor stages drop whatever the
	/// player holds, have the mentor hand over the next tool through queued tasks, and swap the old
	/// quest for the next one.
	/// </summary>
	protected override void OnDialogFinished(DialogObject dialog, bool isFinishedForFirstTime)
	{
		if (dialog == MentorNeedHammer && isFinishedForFirstTime)
		{
			// Camera control is given to the player here, and OnDeserializationComplete enables
			// the camera controls again after a load past this point.
			Control.GetCameraControls().SetControlsEnabled(true);
			Mentor.AddTask(new GotoTask(new Vector3(53, 0, 31), Mentor));
		}
		if (dialog == MentorHasHammer && isFinishedForFirstTime)
		{
			Obstacles.Clear();
			IsMentorCleaningStone = true;
		}
		if (dialog == MentorDig && isFinishedForFirstTime)
		{
			if (Control.GetPlayer().ObjectInHand != null)
			{
				Control.GetPlayer().DropObject();
			}
			Mentor.AddTask(new CreateObjectInHandTask(ItemType.Hoe, Mentor));
			Mentor.AddTask(new GiveObjectToCharacterTask(Control.GetPlayer(), ItemType.Hoe, Mentor));
			Control.GetPlayer().AddTool(ItemType.Hoe);
			// The day-cycle pause point moves from 0.45 to 0.64 to 0.9 as the stages advance.
			// OnCloseChapter unsets it.
			Control.GetDaycycle().SetPauseProgress(0.45f);
			Tutorial.ClickOnArea(new Vector3(32, 0, 50), Language.Get("TUTORIAL_CLICK_AREA_TO_DIG"));
			AddQuest(HaveSoilsQuest);
		}
		if (dialog == MentorSow && isFinishedForFirstTime)
		{
			if (Control.GetPlayer().ObjectInHand != null)
			{
				Control.GetPlayer().DropObject();
			}
			Mentor.AddTask(new CreateObjectInHandTask(ItemType.PlantedCorn, Mentor));
			Mentor.AddTask(new GiveObjectToCharacterTask(Control.GetPlayer(), ItemType.PlantedCorn, Mentor));
			RemoveQuest(HaveSoilsQuest);
			AddQuest(HaveCornQuest);
		}
		if (dialog == MentorWater && isFinishedForFirstTime)
		{
			if (Control.GetPlayer().ObjectInHand != null)
			{
				Control.GetPlayer().DropObject();
			}
			Mentor.AddTask(new CreateObjectInHandTask(ItemType.Bucket, Mentor));
			Mentor.AddTask(new GiveObjectToCharacterTask(Control.GetPlayer(), ItemType.Bucket, Mentor));
			// The soil is dried before the irrigation quest is added, and MakePlantsUnhealthy does
			// the same for fertility before the fertilize quest.
			WaterPlantsDown();
			RemoveQuest(HaveCornQuest);
			AddQuest(IrrigatePlantsQuest);
		}
		if (dialog == MentorFertilize && isFinishedForFirstTime)
		{
			if (Control.GetPlayer().ObjectInHand != null)
			{
				Control.GetPlayer().DropObject();
			}
			Mentor.AddTask(new CreateObjectInHandTask(ItemType.FertilizerBucket, Mentor));
			Mentor.AddTask(new GiveObjectToCharacterTask(Control.GetPlayer(), ItemType.FertilizerBucket, Mentor));
			MakePlantsUnhealthy();
			RemoveQuest(IrrigatePlantsQuest);
			AddQuest(FertilizePlantsQuest);
		}
		if (dialog == MentorWasRobbed && isFinishedForFirstTime)
		{
			AddQuest(BuildWestFenceQuest);
			Control.GetDaycycle().SetPauseProgress(0.64f);
			if (GameState.TutorialMode == TutorialMode.DemoGame)
			{
				Control.GetPlayer().DropObject();
			}
			Tutorial.ClickOnObjectEvent(Helper.FindNearestGameObjectWithTag<ItemStorage>(Control.GetPlayer().transform.position, "Storage", delegate (ItemStorage item) {
				return item.ItemType == ItemType.WoodPlank;
			}), Language.Get("TUTORIAL_CLICK_ON_WOOD"), 1f, true);
		}
		if (dialog == MentorZombieAttack && isFinishedForFirstTime)
		{
			IntroFinale = CM.Start(IntroFinaleRoutine());
		}
		if (dialog == CornBuyerWantsCorn && isFinishedForFirstTime)
		{
			AddQuest(HarvestCornQuest);
		}
		if (dialog == CornBuyerGetsCorn && isFinishedForFirstTime)
		{
			CornBuyer.AddTask(new GotoTask(new Vector3(79, 0, 49), CornBuyer));
			// The sale gives 10 coins for 4 corn and opens the traveler's trade with 4 corn seeds.
			// The first finished trade with him then starts StealCornRoutine.
			Control.GetPlayer().GetInventory().PutItem(ItemType.Coins, 10);
			Control.GetPlayer().GetInventory().TakeItem(ItemType.Corn, 4);
			ItemPopup.Show(ItemType.Corn, -4, Control.GetPlayer());
			ItemPopup.Show(ItemType.Coins, 10, Control.GetPlayer(), 0.9f);
			RemoveQuest(HarvestCornQuest);
			Traveler.WantsToTrade = true;
			Traveler.GetInventory().PutItem(ItemType.CornSeed, 4);
		}
		if (dialog == TravelerHasWood && isFinishedForFirstTime)
		{
			// The hammer is exchanged for the 20 planks that HaveWoodQuest required.
			Control.GetPlayer().AddTool(ItemType.Hammer);
			ItemPopup.Show(ItemType.WoodPlank, -20, Control.GetPlayer());
			Control.GetPlayer().GetInventory().TakeItem(ItemType.WoodPlank, 20);
			RemoveQuest(HaveWoodQuest);
		}
		
		// Entries 1 and 2 of BumCrazyTalk play chicken sounds at the Merchant, so the array must
		// hold at least three dialogs.
		if (dialog == BumCrazyTalk[1])
		{
			Control.GetAudio().PlayOneShot(TalkingChicken1, Merchant.transform.position, 1f, false);
		}
		if (dialog == BumCrazyTalk[2])
		{
			Control.GetAudio().PlayOneShot(TalkingChicken2, Merchant.transform.position, 1f, false);
		}
		// Each array entry that matches the finished dialog advances the rotation, which wraps to
		// 0 after the last one.
		for (int i=0; i<BumCrazyTalk.Length; i++)
		{
			if (dialog == BumCrazyTalk[i])
			{
				NextBumCrazyTalk++;
				if (NextBumCrazyTalk >= BumCrazyTalk.Length)
				{
					NextBumCrazyTalk = 0;
				}
			}
		}
	}

	/// <summary>
	/// BikersAttackFenceRoutine is started without storing a handle, so no skip path can stop it.
	/// </summary>
	protected override void OnQuestCompleted(BaseQuest quest)
	{
		if (quest == BuildWestFenceQuest)
		{
			CM.Start(BikersAttackFenceRoutine());
			Control.GetDaycycle().SetPauseProgress(0.9f);
		}
	}

	/// <summary>
	/// Only the first finished trade with the traveler starts the theft. The flag blocks any
	/// repeat.
	/// </summary>
	public override void OnTradeFinished(BaseCharacter trader)
	{
		base.OnTradeFinished(trader);
		if (trader == Traveler && !StealCornRoutineStarted)
		{
			StealCornRoutineStarted = true;
			StealCorn = CM.Start(StealCornRoutine());
		}
	}
	
	/// <summary>
	/// Started from OnStun. It stops the finale and the zoom, recovers the player, restores the
	/// normal time scale and the effect pitches, and loads the next chapter after about 2.5 seconds
	/// in total.
	/// </summary>
	private IEnumerable EndChapterRoutine()
	{
		yield return new CM.WaitForSeconds(0.2f);
		if (IntroFinale != null)
		{
			IntroFinale.Destroy();
		}
		if (IntroFinaleCameraZoom != null)
		{
			IntroFinaleCameraZoom.Destroy();
		}
		yield return new CM.WaitForSeconds(1.1f);
		Control.GetPlayer().StunRecover(0);
		Time.timeScale = 1f;
		EffectsVolume.UpdateAllEffectsPitches();
		Control.GetDaycycle().SetProgress(0.1f);
		yield return new CM.WaitForSeconds(1.2f);
		Control.GetStoryteller().LoadChapter("CHAPTER_030_AFTERMATH");
	}

	/// <summary>
	/// Handles two cases. If the player is stunned during the finale, the screen fades and the
	/// chapter ends. If a biker is stunned during the biker attack, that biker retreats to
	/// (1,0,51), becomes unfightable and teleports to its post. When all four are down, the zombie
	/// attack starts.
	/// </summary>
	public override void OnStun(BaseCharacter character)
	{
		if (IntroFinaleRoutineStarted && character == Control.GetPlayer())
		{
			IsPlayerKnockedOut = true;
			Control.GetStoryteller().GetComponent<FadeToBlack>().FadeOut(0.8f, 0.4f);
			CM.Start(EndChapterRoutine());
		}
		
		if (BikerAttackRoutineStarted && !ZombieAttackRoutineStarted)
		{
			if (character == Biker1 ||
			    character == Biker2 ||
			    character == Biker3 ||
			    character == MinionBiker)
			{
				character.AddTask(new GotoTask(new Vector3(1, 0, 51), character));
				character.IsFightable = false;
				character.FightTeam = FightTeamType.Enemy;
			}
			if (character == Biker1)
			{
				character.AddTask(new TeleportTask(new Vector3(64, 0, 20), Quaternion.Euler(0, 90, 0), character));
			}
			if (character == Biker2)
			{
				character.AddTask(new TeleportTask(new Vector3(66, 0, 18), Quaternion.Euler(0, 0, 0), character));
			}
			if (character == Biker3)
			{
				character.AddTask(new TeleportTask(new Vector3(68, 0, 20), Quaternion.Euler(0, 270, 0), character));
			}
			if (character == MinionBiker)
			{
				character.AddTask(new TeleportTask(new Vector3(66, 0, 22), Quaternion.Euler(0, 180, 0), character));
			}
			if (!Biker1.IsFightable &&
			    !Biker2.IsFightable &&
			    !Biker3.IsFightable &&
			    !MinionBiker.IsFightable)
			{
				ZombieAttack = CM.Start(ZombieAttackRoutine());
			}
		}
	}

	public override void OnSceneTriggerEnter(string trigger, Collider other)
	{
		switch (trigger)
		{
		case "BikerHuddle":
			OnBikerHuddleTriggerEnter(other);
			break;
		case "MentorEnter":
			OnMentorEnterTriggerEnter(other);
			break;
		}
	}
	
	/// <summary>
	/// A second way into the finale. It runs only for the mentor, only after the zombie attack has
	/// started, and only while neither MentorZombieAttack nor the finale has started.
	/// </summary>
	private void OnMentorEnterTriggerEnter(Collider other)
	{
		if (Mentor == null)
		{
			return;
		}
		if (other.gameObject != Mentor.gameObject)
		{
			return;
		}
		if (IsDialogStarted(MentorZombieAttack) || !ZombieAttackRoutineStarted || IntroFinale != null)
		{
			return;
		}
		IntroFinale = CM.Start(IntroFinaleRoutine());
	}
	
	public override void OnSceneTriggerExit(string trigger, Collider other)
	{
		switch (trigger)
		{
		case "BikerHuddle":
			OnBikerHuddleTriggerExit(other);
			break;
		}
	}
	
	/// <summary>
	/// Only the player counts. Resetting the timer makes the first complaint come on the next
	/// Update.
	/// </summary>
	private void OnBikerHuddleTriggerEnter(Collider other)
	{
		if (other.tag != "Player")
		{
			return;
		}
		IsPlayerInBikerHuddle = true;
		LastBikerHuddleSpeech = float.NegativeInfinity;
	}
	
	/// <summary>
	/// The bikers turn back to their post facings of 180, 90, 0 and 270 degrees. These match the
	/// directions set at creation and in SkipStealCornRoutine.
	/// </summary>
	private void OnBikerHuddleTriggerExit(Collider other)
	{
		if (other.tag != "Player")
		{
			return;
		}
		IsPlayerInBikerHuddle = false;
		MinionBiker.AddTask(new RotateTowardsTask(Quaternion.Euler(0, 180, 0), 210, MinionBiker));
		Biker1.AddTask(new RotateTowardsTask(Quaternion.Euler(0, 90, 0), 210, Biker1));
		Biker2.AddTask(new RotateTowardsTask(Quaternion.Euler(0, 0, 0), 210, Biker2));
		Biker3.AddTask(new RotateTowardsTask(Quaternion.Euler(0, 270, 0), 210, Biker3));
	}
	
	/// <summary>
	/// Version 2 added IsMentorCleaningStone. Saves of version 1 leave it false.
	/// </summary>
	public override int GetSerializationVersion()
	{
		return 2;
	}
	
	/// <summary>
	/// The key IsMentorCleaningStoneWood holds the wood flag. OnDeserialize reads it under that
	/// same key, so the two must stay matched.
	/// </summary>
	public override void OnSerialize (SerializerBaseWriter writer)
	{
		base.OnSerialize (writer);
		writer.Write("IsMentorCleaningWeed", IsMentorCleaningWeed);
		writer.Write("IsMentorCleaningStoneWood", IsMentorCleaningWood);
		writer.Write("IsPlayerInBikerHuddle", IsPlayerInBikerHuddle);
		writer.Write("NextBumCrazyTalk", NextBumCrazyTalk);
		writer.Write("Traveler", Traveler);
		writer.Write("Biker1", Biker1);
		writer.Write("Biker2", Biker2);
		writer.Write("Biker3", Biker3);
		writer.Write("CornBuyer", CornBuyer);
		writer.Write("StealCornRoutineStarted", StealCornRoutineStarted);
		writer.Write("BikerAttackRoutineStarted", BikerAttackRoutineStarted);
		writer.Write("ZombieAttackRoutineStarted", ZombieAttackRoutineStarted);
		writer.Write("IsMentorCleaningStone", IsMentorCleaningStone);
	}
	
	/// <summary>
	/// Fields are read only for the versions that wrote them. Character references are kept as ids
	/// until OnDeserializationComplete.
	/// </summary>
	protected override void OnDeserialize (SerializerBaseReader reader, int version)
	{
		base.OnDeserialize (reader, version);
		if (version >= 1)
		{
			IsMentorCleaningWeed = reader.ReadBool("IsMentorCleaningWeed");
			IsMentorCleaningWood = reader.ReadBool("IsMentorCleaningStoneWood");
			IsPlayerInBikerHuddle = reader.ReadBool("IsPlayerInBikerHuddle");
			NextBumCrazyTalk = reader.ReadInt("NextBumCrazyTalk");
			DeserializedTravelerId = reader.ReadSerializable("Traveler");
			DeserializedBiker1Id = reader.ReadSerializable("Biker1");
			DeserializedBiker2Id = reader.ReadSerializable("Biker2");
			DeserializedBiker3Id = reader.ReadSerializable("Biker3");
			DeserializedCornBuyerId = reader.ReadSerializable("CornBuyer");
			StealCornRoutineStarted = reader.ReadBool("StealCornRoutineStarted");
			BikerAttackRoutineStarted = reader.ReadBool("BikerAttackRoutineStarted");
			ZombieAttackRoutineStarted = reader.ReadBool("ZombieAttackRoutineStarted");
		}
		if (version >= 2)
		{
			IsMentorCleaningStone = reader.ReadBool("IsMentorCleaningStone");
		}
	}
	
	/// <summary>
	/// Re-links the saved characters and disables the Minion behaviour on MinionBiker. It also
	/// enables the camera again if it had been handed over, and puts any biker still fightable back
	/// into the fight animation, so a save made mid-attack looks the same after loading.
	/// </summary>
	public override void OnDeserializationComplete ()
	{
		base.OnDeserializationComplete ();
		DeserializeNpc<Merchant>(DeserializedTravelerId, ref Traveler);
		DeserializeNpc<BaseCharacter>(DeserializedBiker1Id, ref Biker1);
		DeserializeNpc<BaseCharacter>(DeserializedBiker2Id, ref Biker2);
		DeserializeNpc<BaseCharacter>(DeserializedBiker3Id, ref Biker3);
		DeserializeNpc<BaseCharacter>(DeserializedCornBuyerId, ref CornBuyer);

		if (MinionBiker != null)
		{
			MinionBiker.GetComponent<Minion>().enabled = false;
		}
		if (IsDialogFinished(MentorNeedHammer))
		{
			Control.GetCameraControls().enabled = true;
		}
		if (Biker1 != null && Biker1.IsFightable)
		{
			Biker1.PlayAnimation("fight");
		}
		if (Biker2 != null && Biker2.IsFightable)
		{
			Biker2.PlayAnimation("fight");
		}
		if (Biker3 != null && Biker3.IsFightable)
		{
			Biker3.PlayAnimation("fight");
		}
		if (MinionBiker != null && MinionBiker.IsFightable)
		{
			MinionBiker.PlayAnimation("fight");
		}
	}
}
