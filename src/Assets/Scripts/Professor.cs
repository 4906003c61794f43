/*
 * Drives a story NPC frame by frame. Update runs a priority chain that picks one of these: play
 * the potion cutscene, go home, idle without a tent, or queue randomized work. OnMouseDown moves
 * the conversation forward through a matching ladder of conditions. Progress is held in bool flags
 * and two game-time stamps, which OnSerialize and OnDeserialize save and restore by key. Upgrading
 * the bench starts a 600-second wait before the woods trip, a zombie on the treadmill starts 480
 * seconds of research, and a handed-over Potion2 leads to a scripted throw whose result
 * ItWorkedCutscene plays out before loading the credits. Almost all movement is expressed as tasks
 * queued on Character rather than by moving the transform directly.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class Professor : MonoBehaviour
{
	/// <summary>
	/// Writes each persisted progress field under its own string key. HasThrownPotion and
	/// IsStoryFinished come last, matching the version gate on the reading side.
	/// </summary>
	public void OnSerialize(SerializerBaseWriter writer)
	{
		writer.Write("IntroDialogShowed", IntroDialogShowed);
		writer.Write("ThankedPlayerForTable", ThankedPlayerForTable);
		writer.Write("MumbleTextIndex", MumbleTextIndex);
		writer.Write("WentToWoods", WentToWoods);
		writer.Write("HasExplainedItem", HasExplainedItem);
		writer.Write("TimeLabratoryBenchWasUpgraded", TimeLabratoryBenchWasUpgraded);
		writer.Write("TimeZombieResearchStarted", TimeZombieResearchStarted);
		writer.Write("HasThrownPotion", HasThrownPotion);
		writer.Write("IsStoryFinished", IsStoryFinished);
	}
	
	/// <summary>
	/// Reads the fields back by key. Saves older than version 4 lack the potion and story-finished
	/// keys, so those two flags keep their current values, which are false on a freshly created
	/// component.
	/// </summary>
	public void OnDeserialize(SerializerBaseReader reader, int id, int version)
	{
		IntroDialogShowed = reader.ReadBool("IntroDialogShowed");
		ThankedPlayerForTable = reader.ReadBool("ThankedPlayerForTable");
		MumbleTextIndex = reader.ReadInt("MumbleTextIndex");
		WentToWoods = reader.ReadBool("WentToWoods");
		HasExplainedItem = reader.ReadBool("HasExplainedItem");
		TimeLabratoryBenchWasUpgraded = reader.ReadFloat("TimeLabratoryBenchWasUpgraded");
		TimeZombieResearchStarted = reader.ReadFloat("TimeZombieResearchStarted");
		
		if (version >= 4)
		{
			HasThrownPotion = reader.ReadBool("HasThrownPotion");
			IsStoryFinished = reader.ReadBool("IsStoryFinished");
		}
	}
	
	/// <summary>
	/// Idle activities chosen by GetRandomWorkAction. WorkAtZombie is offered only while the
	/// treadmill holds a zombie.
	/// </summary>
	private enum WorkActions
	{
		WorkAtBench,
		WalkAround,
		LookIntoWater,
		WorkAtZombie
	}

	/// <summary>
	/// Bench spot the professor returns to. Update and OnMouseDown compare transform.position to it
	/// with ==, so "at the bench" means standing on this exact point.
	/// </summary>
	private Vector3 WorkAtBenchPosition = new Vector3(64.0f, 0.0f, 17.0f);
	
	private BaseCharacter Character = null;
	private Tent HomeTent = null;
	
	private DialogObject IntroDialog = null;
	private DialogObject NeedZombieDialog = null;
	private DialogObject ExplainItemDialog = null;
	private DialogObject NeedPlantDialog = null;
	
	/// <summary>
	/// Story progress flags. Nothing here sets them back to false except OnDeserialize, so each
	/// stage, once passed, stays passed.
	/// </summary>
	private bool IntroDialogShowed = false;
	private bool ThankedPlayerForTable = false;
	private bool WentToWoods = false;
	private bool HasExplainedItem = false;
	private bool HasThrownPotion = false;
	private bool IsStoryFinished = false;
	
	/// <summary>
	/// Starts far in the past so the first exclamation can fire immediately. OnMouseDown moves it
	/// into the future to hold the popup back during the intro dialog.
	/// </summary>
	private float LastTimeYelledOut = -100.0f;
	
	private Upgrade LaboratoryBench = null;
	private Upgrade TreadmillUpgrade = null;
	private Treadmill Treadmill = null;
	
	/// <summary>
	/// Non-null once the NPC has been found in the treadmill area after the throw. Keeping it set
	/// stops Update from repeating the poof and restarting the cutscene.
	/// </summary>
	private BaseCharacter NpcOnTreadmill = null;
	
	/// <summary>
	/// Shared by both mumble arrays and incremented before use, so the first line shown is index 1
	/// and index 0 appears only after wrapping.
	/// </summary>
	private int MumbleTextIndex = 0;
	private string[] WorkingMumbleTextIds = new string[]
	{
		"TEXT_PROFESSOR_MUMBLE_1",
		"TEXT_PROFESSOR_MUMBLE_2",
		"TEXT_PROFESSOR_MUMBLE_3",
		"TEXT_PROFESSOR_MUMBLE_4",
		"TEXT_PROFESSOR_MUMBLE_5",
		"TEXT_PROFESSOR_MUMBLE_6",
	};
	
	/// <summary>
	/// -1 means not started; any other value is a GameState.Time stamp. Both stamps are compared to
	/// -1.0f exactly.
	/// </summary>
	private float TimeLabratoryBenchWasUpgraded = -1.0f;
	private float TimeZombieResearchStarted = -1.0f;
	
	private string[] ZombieWorkingMumbleTextIds = new string[]
	{
		"TEXT_PROFESSOR_MUMBLE_ZOMBIE_1",
		"TEXT_PROFESSOR_MUMBLE_ZOMBIE_2",
		"TEXT_PROFESSOR_MUMBLE_ZOMBIE_3",
		"TEXT_PROFESSOR_MUMBLE_ZOMBIE_4",
		"TEXT_PROFESSOR_MUMBLE_ZOMBIE_5",
		"TEXT_PROFESSOR_MUMBLE_ZOMBIE_6",
	};
	
	/// <summary>
	/// Caches scene objects by tag and loads the dialog assets. Update and OnMouseDown use
	/// LaboratoryBench, Treadmill and these dialogs directly, so the tagged objects and resources
	/// must exist.
	/// </summary>
	void Start()
	{
		Character = GetComponent<BaseCharacter>();
		SetupClothsAndAttachments();
		
		LaboratoryBench = GameObject.FindGameObjectWithTag("Labortisch").GetComponent<Upgrade>();
		TreadmillUpgrade = GameObject.FindGameObjectWithTag("Laufband").GetComponent<Upgrade>();
		// The Treadmill component sits on the same object as the treadmill upgrade.
		Treadmill = TreadmillUpgrade.GetComponent<Treadmill>();
		
		IntroDialog = (DialogObject)Resources.Load("Dialoges/ProfessorIntro");
		NeedZombieDialog = (DialogObject)Resources.Load("Dialoges/ProfessorNeedZombie");
		ExplainItemDialog = (DialogObject)Resources.Load("Dialoges/ProfessorExplainItemDialog");
		NeedPlantDialog = (DialogObject)Resources.Load("Dialoges/ProfessorNeedPlant");
	}
	
	/// <summary>
	/// Dresses the character. The hair prefab must be attached before its child "Haare_Male_06" can
	/// be found and given the researcher hair texture.
	/// </summary>
	private void SetupClothsAndAttachments()
	{
		Character.AddClothTexture("Shirts\\Body_Shirt_08.png");
		Character.AddClothTexture("Pants\\Body_Forscher_Hose.png");
		Character.AddClothTexture("Shoes\\Body_Schuhe_02.png");
		Character.AddClothTexture("Jackets\\Body_Forscher.png");
		Character.AddAttachment("Hair\\Male\\Haare_Male_06.prefab", 1, true);
		Character.AddAttachment("Face\\ForscherBrille.prefab", -1, false);
		Character.RemoveAttachment(AttachmentPosition.FacialHair);
		
		Texture2D haareForscher = (Texture2D)Resources.Load("Haare_Forscher");
		Transform haare = Helper.GetChildRecursively(this.transform, "Haare_Male_06");
		haare.renderer.material.mainTexture = haareForscher;
	}
	
	/// <summary>
	/// Coroutine started through CM.Start once the zombie is found after the throw. It alternates
	/// speech lines with WaitForKeypress pauses and walks the recovered NPC off the treadmill. It
	/// then hands the player Potion3 and sends the NPC away to be destroyed. Finally it marks the
	/// story finished, autosaves and loads the Credits level.
	/// </summary>
	private IEnumerable ItWorkedCutscene()
	{
		yield return new CM.WaitForSeconds(3.0f);
		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_PROFESSOR_SUCCESS_1"), Character.gameObject, true);
		yield return CM.Start(BaseStoryChapter.WaitForKeypress(3.5f, Character.gameObject));
		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_PROFESSOR_SUCCESS_2"), Character.gameObject, true);
		yield return CM.Start(BaseStoryChapter.WaitForKeypress(6.0f, Character.gameObject));
		
		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_EX_ZOMBIE_1"), NpcOnTreadmill.gameObject, true);
		yield return CM.Start(BaseStoryChapter.WaitForKeypress(2.5f, NpcOnTreadmill.gameObject));
		NpcOnTreadmill.PlayAnimation("idle", 0.1f);
		// Nudges the NPC 0.2 units along its facing before the slow walk starts.
		NpcOnTreadmill.transform.position = NpcOnTreadmill.transform.position + NpcOnTreadmill.transform.forward * 0.2f;
		
		// MoveTowards returns the target exactly once it is within one step, so on a straight path
		// x equals 64 exactly on arrival. The speed is 0.66 units per second.
		while (NpcOnTreadmill.transform.position.x != 64.0f)
		{
			NpcOnTreadmill.transform.position = 
				Vector3.MoveTowards(NpcOnTreadmill.transform.position, new Vector3(64.0f, NpcOnTreadmill.transform.position.y, 13.0f), Time.deltaTime * 0.66f);
			yield return null;
		}
		// The walk target kept the raised y of 0.6 set in Update, so this snaps the NPC down to
		// the ground at (64, 0, 13).
		NpcOnTreadmill.transform.position = new Vector3(64.0f, 0.0f, 13.0f);
		NpcOnTreadmill.AddTask(new RotateTowardsTask(0.0f, 220.0f, NpcOnTreadmill), false);
		yield return new CM.WaitForSeconds(0.2f);
		
		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_EX_ZOMBIE_2"), NpcOnTreadmill.gameObject, true);
		yield return CM.Start(BaseStoryChapter.WaitForKeypress(5.0f, NpcOnTreadmill.gameObject));
		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_EX_ZOMBIE_3"), NpcOnTreadmill.gameObject, true);
		yield return CM.Start(BaseStoryChapter.WaitForKeypress(5.0f, NpcOnTreadmill.gameObject));
		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_EX_ZOMBIE_4"), NpcOnTreadmill.gameObject, true);
		yield return CM.Start(BaseStoryChapter.WaitForKeypress(4.0f, NpcOnTreadmill.gameObject));
		
		Control.GetPlayer().AddTask(new RotateTowardsTask(Quaternion.Euler(0.0f, 90.0f, 0.0f), 250.0f, Control.GetPlayer()), false);
		Character.AddTask(new RotateTowardsTask(Quaternion.Euler(0.0f, 270.0f, 0.0f), 250.0f, Character), false);
		
		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_PROFESSOR_SUCCESS_3"), Character.gameObject, true);
		yield return CM.Start(BaseStoryChapter.WaitForKeypress(7.0f, Character.gameObject));
		
		// Give hint
		Character.DestroyObjectInHand();
		// The professor's held item was just destroyed, so this clears its carry pose before
		// Potion3 goes to the player.
		Character.PlayAnimation("idle", 0.1f);
		Character.StopCarryAnimation(0.2f);
		Control.GetPlayer().CreateObjectInHand(ItemType.Potion3);

		Control.GetSpeechPopup().ShowText(Language.Get("TEXT_PROFESSOR_SUCCESS_4"), Character.gameObject, true);
		yield return CM.Start(BaseStoryChapter.WaitForKeypress(6.0f, Character.gameObject));
		
		
		// Remove exhausted zombie from treadmill and credits
		NpcOnTreadmill.AddTask(new GotoTask(GameObject.Find("WoodEast2").transform.position, NpcOnTreadmill, false), false);
		// Queued behind the walk to WoodEast2, so the NPC removes itself after leaving the scene.
		NpcOnTreadmill.AddTask(new DestroySelfTask(NpcOnTreadmill), false);
		
		// Set before the autosave so the saved game records the finished story. On load, that
		// makes Update return early and clicks give only the final line.
		IsStoryFinished = true;
		GameState.Mode = GameMode.Normal;
		
		Settings.SetString("GotoGameAfterCredits", "Weeeeee you did it! :)");
		Control.GetSavegameManager().SaveGame("Autosave");
		LevelLoader.LoadLevel("Credits");
	}
	
	/// <summary>
	/// Runs a first-match chain each frame. In order it checks: finished story, waiting for the
	/// cutscene, handling a received Potion2, busy task queue, no tent, off-hours, research
	/// complete, research running, after the woods trip, bench upgraded. From the busy-queue check
	/// onward, branches queue tasks only when the current task is null or a TaskQueueTask. That way
	/// each plan is queued once per idle moment rather than every frame.
	/// </summary>
	void Update()
	{
		if (GameState.IsDeserializing)
		{
			return;
		}
		
		if (IsStoryFinished)
		{
			return;
		}
		
		UpdateYellOut();
		UpdateDrawAlarm();
		
		if (!enabled)
		{
			return;
		}
		
		if (HasThrownPotion) // Wait for zombie to be in position, cutscene
		{
			// Polls every frame until some NPC stands in the treadmill area. The poof and cutscene
			// start exactly once because NpcOnTreadmill stays set afterward.
			if (NpcOnTreadmill == null)
			{
				NpcOnTreadmill = FindNpcOnTreadmill();
				if (NpcOnTreadmill != null)
				{
					DebugUtil.Log(DebugType.NPC);
					
					// Zombie poof!
					GameObject.Instantiate(Control.GetEffectsManager().PoofFx,
						NpcOnTreadmill.transform.position + new Vector3(-1.0f, 2.0f, -1.0f), Quaternion.identity);
					
					// Puts the NPC at (63, 0.6, 13), inside the box FindNpcOnTreadmill checks,
					// un-stunned and running.
					NpcOnTreadmill.transform.position = new Vector3(63.0f, 0.6f, 13.0f);
					NpcOnTreadmill.StunRecover(0.0f);
					NpcOnTreadmill.PlayAnimation("run", 0.1f);
					
					CM.Start(ItWorkedCutscene());
				}
			}
			// Returns whether or not an NPC was found, so nothing below runs after the throw.
			return;
		}
		
		if (Character.GetObjectInHandType() == ItemType.Potion2) // Wait for player to give potion
		{
			// Setting the flag first makes this branch run once; from the next frame on, the
			// polling branch above takes over. Cutscene mode also makes OnMouseDown ignore clicks.
			HasThrownPotion = true;
			GameState.Mode = GameMode.Cutscene;
			
			Control.GetCameraControls().MoveCameraTowardsPosition(new Vector3(63.0f, 0.0f, 16.0f), 5.0f);
			Control.GetPlayer().GetTaskQueue().AbortAllTasks();
			// The player is held for 14 s, then walks to (61, 16) and turns to 180° to watch.
			Control.GetPlayer().AddTask(new WaitTask(14.0f, Control.GetPlayer()), true, true);
			Control.GetPlayer().AddTask(new GotoTask(61.0f, 16.0f, Control.GetPlayer(), false), true, true);
			Control.GetPlayer().AddTask(new RotateTowardsTask(Quaternion.Euler(0.0f, 180.0f, 0.0f), 250.0f, Control.GetPlayer()), true, true);
			
			// The professor's script: wait, go to the bench, swap Potion2 for Potion3 with the
			// washing animation, turn, speak, step to (63, 16), speak, throw, then wait. The
			// zombie target passed to ThrowAtZombieTask is read now, when it is queued, not when
			// the throw runs.
			Character.AddTask(new WaitTask(3.0f, Character));
			Character.AddTask(new GotoTask(WorkAtBenchPosition, Character, false));
			Character.AddTask(new RotateTowardsTask(Quaternion.Euler(0.0f, 90.0f, 0.0f), 250.0f, Character));
			Character.AddTask(new DestroyObjectInHandTask(Character));
			Character.AddTask(new PlayAnimationTask("washDishes", 0.2f, Character));
			Character.AddTask(new WaitTask(2.0f, Character));
			Character.AddTask(new CreateObjectInHandTask(ItemType.Potion3, Character, false));
			Character.AddTask(new RotateTowardsTask(Quaternion.Euler(0.0f, 270.0f, 0.0f), 250.0f, Character));
			
			Character.AddTask(new ShowTextTask(Language.Get("TEXT_PROFESSOR_GOT_POTION_1"), 3.0f, 3.5f, Character));
			Character.AddTask(new GotoTask(63.0f, 16.0f, Character, false));
			Character.AddTask(new RotateTowardsTask(Quaternion.Euler(0.0f, 180.0f, 0.0f), 250.0f, Character));
			Character.AddTask(new ShowTextTask(Language.Get("TEXT_PROFESSOR_GOT_POTION_2"), 5.0f, 5.5f, Character));
			Character.AddTask(new ThrowAtZombieTask(Treadmill.GetTreadingZombie(), Character, 3.0f, false));
			Character.AddTask(new WaitTask(5.5f, Character)); // Wait for cutscene to start in next step
			
			return;
		}
		
		// Waits for any running task to finish. A current TaskQueueTask is treated as idle.
		if (Character.GetTaskQueue().GetCurrentTask() != null &&
			Character.GetTaskQueue().GetCurrentTask().GetType() != typeof(TaskQueueTask))
		{
			return;
		}
		
		if (HomeTent == null)
		{
			UpdateHasNoTentActions();
			return;
		}
		
		// Outside working hours the professor walks home. Once it stands exactly on the wait spot,
		// the branches below run as usual.
		if (!IsWorkingTime() && !IsAtTent())
		{
			GotoTent();
			return;
		}
		
		// With research complete, the professor only stays at the bench until the player brings
		// Potion2.
		if (IsZombieResearchComplete())
		{
			if (transform.position != WorkAtBenchPosition)
			{
				Character.AddTask(new GotoTask(WorkAtBenchPosition, Character, false));
			}
			return;
		}
		
		if (Treadmill.GetTreadingZombie() != null)
		{
			// Stamped on the first frame a zombie is on the treadmill. Because it is saved,
			// research time carries over between sessions.
			if (TimeZombieResearchStarted == -1.0f)
			{
				TimeZombieResearchStarted = GameState.Time;
			}
			DoRandomWorkAction();
			return;
		}
		
		// After the woods trip, the professor waits at the bench until a zombie is on the
		// treadmill.
		if (WentToWoods)
		{
			if (transform.position != WorkAtBenchPosition)
			{
				Character.AddTask(new GotoTask(WorkAtBenchPosition, Character, false));
			}
			return;
		}
		
		// If player upgraded bench:
		if (LaboratoryBench.GetWasUpgraded())
		{
			// The first frame after the upgrade records the time. For example, a stamp of 200
			// sends the professor to the woods once the time passes 800.
			if (TimeLabratoryBenchWasUpgraded == -1.0f)
			{
				TimeLabratoryBenchWasUpgraded = GameState.Time;
			}
			
			// Go to woods
			else if (GameState.Time - TimeLabratoryBenchWasUpgraded > 600.0f)
			{
				// Set before queuing so the trip is planned once. The trip hides the professor at
				// the origin for 120 s, then places it back at (72, 63) and walks it to the bench.
				WentToWoods = true;
				
				Control.GetSpeechPopup().ShowText(Language.Get("TEXT_PROFESSOR_GOTO_WOODS"), gameObject, 10.0f, true);
				// Go back into labratory
				Character.AddTask(new GotoTask(72.0f, 63.0f, Character, false));
				// Tele out of existence
				Character.AddTask(new TeleportTask(0.0f, 0.0f, Character));
				// Wait some time
				Character.AddTask(new WaitTask(120.0f, Character));
				// Tele to wood NE
				Character.AddTask(new TeleportTask(72.0f, 63.0f, Character));
				// Go to bench
				Character.AddTask(new GotoTask(WorkAtBenchPosition, Character, false));
			}
			// Else make random work actions
			else
			{
				DoRandomWorkAction();
			}
		}
	}
	
	/// <summary>
	/// Returns the first NPC-tagged object found in the 2-by-2 area x 62–64, z 12–14, or null. Any
	/// NPC standing there counts, not just the one the potion hit.
	/// </summary>
	private BaseCharacter FindNpcOnTreadmill()
	{
		GameObject[] npcs = GameObject.FindGameObjectsWithTag("NPC");
		foreach (GameObject go in npcs)
		{
			Vector3 pos = go.transform.position;
			if (pos.x >= 62.0f && pos.x <= 64.0f && pos.z <= 14.0f && pos.z >= 12.0f)
			{
				return go.GetComponent<BaseCharacter>();
			}
		}
		return null;
	}
	
	/// <summary>
	/// Shows an exclamation at most once every 12 seconds while ShouldDrawAlarm is true.
	/// </summary>
	private void UpdateYellOut()
	{
		if (LastTimeYelledOut + 12.0f < GameState.Time && ShouldDrawAlarm())
		{
			Control.GetSpeechPopup().Show(SpeechPopupType.Speech, SpeechPopupImages.Exclamation, gameObject);
			LastTimeYelledOut = GameState.Time;
		}
	}
	
	public bool GetHasThrownPotion()
	{
		return HasThrownPotion;
	}
	
	private void DoRandomWorkAction()
	{
		WorkActions action = GetRandomWorkAction();
		switch (action)
		{
			case WorkActions.WorkAtBench: DoWorkAtBenchAction(); break;
			case WorkActions.WalkAround: DoWalkAroundAction(); break;
			case WorkActions.LookIntoWater: DoLookIntoWaterAction(); break;
			case WorkActions.WorkAtZombie: DoWorkAtZombieAction(); break;
		}
	}
	
	/// <summary>
	/// Walk to the bench, face 90°, play the washing animation, then hold for 10–30 s.
	/// </summary>
	private void DoWorkAtBenchAction()
	{
		Character.AddTask(new GotoTask(WorkAtBenchPosition, Character, false));
		Character.AddTask(new RotateTowardsTask(Quaternion.Euler(0.0f, 90.0f, 0.0f), 250.0f, Character));
		Character.AddTask(new PlayAnimationTask("washDishes", 0.2f, Character));
		Character.AddTask(new WaitTask(UnityEngine.Random.Range(10.0f, 30.0f), Character));
	}
	
	private void DoWalkAroundAction()
	{
		// The integer Range excludes its maximum, giving 5–11 candidate points. Blocked points are
		// skipped, so fewer walks may be queued, possibly none.
		int steps = UnityEngine.Random.Range(5, 12);
		for (int i = 0; i < steps; i++)
		{
			// Integer ranges give whole-number x from 55 to 69 and z from 14 to 24.
			Vector3 pos = new Vector3(UnityEngine.Random.Range(55, 70), 0.0f, UnityEngine.Random.Range(14, 25));
			if (!AStar.Instance.IsPositionBlocked(pos))
			{
				Character.AddTask(new GotoTask(pos, Character, false));
				Character.AddTask(new WaitTask(UnityEngine.Random.Range(1.0f, 4.0f), Character));
			}
		}
	}
	
	private void DoLookIntoWaterAction()
	{
		List<Vector3> lookPositions = new List<Vector3>();
		List<float> lookRotations = new List<float>();
		
		lookPositions.Add(new Vector3(65.0f, 0.0f, 18.0f)); lookRotations.Add(270.0f);
		lookPositions.Add(new Vector3(57.0f, 0.0f, 11.0f)); lookRotations.Add(180.0f);
		lookPositions.Add(new Vector3(61.0f, 0.0f, 11.0f)); lookRotations.Add(180.0f);
		lookPositions.Add(new Vector3(68.0f, 0.0f, 13.0f)); lookRotations.Add(135.0f);
		
		// The integer Range excludes Count, so the index is 0–3 and picks a matching position and
		// rotation pair.
		int index = UnityEngine.Random.Range(0, lookPositions.Count);
		
		Character.AddTask(new GotoTask(lookPositions[index], Character, false));
		Character.AddTask(new RotateTowardsTask(Quaternion.Euler(0.0f, lookRotations[index], 0.0f), 250.0f, Character));
		Character.AddTask(new WaitTask(UnityEngine.Random.Range(10.0f, 20.0f), Character));
	}
	
	private void DoWorkAtZombieAction()
	{
		Character.AddTask(new GotoTask(63.0f, 15.0f, Character, false));
		Character.AddTask(new RotateTowardsTask(Quaternion.Euler(0.0f, 180.0f, 0.0f), 250.0f, Character));
		Character.AddTask(new WaitTask(UnityEngine.Random.Range(10.0f, 30.0f), Character));
	}
	
	/// <summary>
	/// Weighted pick by duplicate entries: bench 2, walk 1, water 1, plus zombie 3 when a zombie is
	/// present. With a zombie that is 7 entries, so zombie work has a 3/7 chance and bench work
	/// 2/7.
	/// </summary>
	private WorkActions GetRandomWorkAction()
	{
		List<WorkActions> possibleActions = new List<WorkActions>();
		possibleActions.Add(WorkActions.WorkAtBench);
		possibleActions.Add(WorkActions.WorkAtBench);
		possibleActions.Add(WorkActions.WalkAround);
		possibleActions.Add(WorkActions.LookIntoWater);
		
		if (Treadmill.GetTreadingZombie() != null)
		{
			possibleActions.Add(WorkActions.WorkAtZombie);
			possibleActions.Add(WorkActions.WorkAtZombie);
			possibleActions.Add(WorkActions.WorkAtZombie);
		}
		
		return possibleActions[UnityEngine.Random.Range(0, possibleActions.Count)];
	}
	
	/// <summary>
	/// Copies the alarm state onto the character, which must be a BaseNpc for the cast to yield an
	/// object.
	/// </summary>
	private void UpdateDrawAlarm()
	{
		(Character as BaseNpc).ShouldDrawAlarm = ShouldDrawAlarm();
	}
	
	/// <summary>
	/// True while the professor waits on the player. The checks run in order (no tent, bench not
	/// upgraded, treadmill needed after the woods, research done but Plant2 missing) and the first
	/// hit wins.
	/// </summary>
	private bool ShouldDrawAlarm()
	{
		if (HomeTent == null)
		{
			return true;
		}
		
		if (LaboratoryBench != null && !LaboratoryBench.GetWasUpgraded())
		{
			return true;
		}
		
		if (TreadmillUpgrade != null && WentToWoods && !TreadmillUpgrade.GetWasUpgraded())
		{
			return true;
		}
		
		if (IsZombieResearchComplete() && !Control.GetPlayer().HasTool(ItemType.Plant2))
		{
			return true;
		}
		
		return false;
	}
	
	public void SetTent(Tent tent)
	{
		HomeTent = tent;
	}
	
	/// <summary>
	/// Working time is day progress below 0.68 or above 0.85. A value such as 0.75 sends the
	/// professor home.
	/// </summary>
	private bool IsWorkingTime()
	{
		return Control.GetDaycycle().GetProgress() < 0.68f ||
				Control.GetDaycycle().GetProgress() > 0.85f;
	}
	
	/// <summary>
	/// Exact vector equality, so only a completed walk to the wait spot counts.
	/// </summary>
	private bool IsAtTent()
	{
		return transform.position == GetTentWaitPosition();
	}
	
	public Tent GetHomeTent()
	{
		return HomeTent;
	}
	
	/// <summary>
	/// The wait spot is three units along the tent's negative right axis. Without a tent it is the
	/// origin.
	/// </summary>
	private Vector3 GetTentWaitPosition()
	{
		if (HomeTent == null)
		{
			return Vector3.zero;
		}
		
		return HomeTent.transform.position - HomeTent.transform.right * 3.0f;
	}
	
	/// <summary>
	/// Faces 90° left of the tent's yaw. For example, a tent yaw of 180 gives 90.
	/// </summary>
	private Quaternion GetTentWaitRotation()
	{
		if (HomeTent == null)
		{
			return Quaternion.identity;
		}
		
		return Quaternion.Euler(0.0f, HomeTent.transform.rotation.eulerAngles.y - 90.0f, 0.0f);
	}
	
	/// <summary>
	/// Only the object named "Tent 4" is considered. It is returned once it has been upgraded and
	/// has no inhabitant; otherwise null.
	/// </summary>
	private Tent GetAvailableTent4()
	{
		GameObject tentGameObject = GameObject.Find("Tent 4");
		Tent tent = tentGameObject.GetComponent<Tent>();
		
		if (tentGameObject.GetComponent<Upgrade>().GetWasUpgraded() && tent.GetInhabitant() == null)
		{
			return tent;
		}
		
		return null;
	}
	
	/// <summary>
	/// Unless already exactly at (56, 41), the professor walks there through (65, 45) and faces
	/// 270°.
	/// </summary>
	private void UpdateHasNoTentActions()
	{
		Vector3 idlePosition = new Vector3(56.0f, 0.0f, 41.0f);
		if (transform.position != idlePosition)
		{
			Character.AddTask(new GotoTask(new Vector3(65.0f, 0.0f, 45.0f), Character, false));
			Character.AddTask(new GotoTask(idlePosition, Character, false));
			Character.AddTask(new RotateTowardsTask(Quaternion.Euler(0.0f, 270.0f, 0.0f), 220.0f, Character));
			return;
		}
	}
	
	/// <summary>
	/// Click handler whose else-if ladder follows story progress: the first unmet stage decides the
	/// reply. Every branch that acts reaches MouseDownUsed at the end; only the final else leaves
	/// the click unconsumed.
	/// </summary>
	void OnMouseDown()
	{
		if (GameState.Mode != GameMode.Normal)
		{
			return;
		}
		
		if (GameState.IsMouseDownUsed || GameState.IsMouseOverGui)
		{
			return;
		}
		
		if (!enabled)
		{
			return;
		}
		
		if (IsStoryFinished)
		{
			Control.GetPlayer().AddTask(new TalkToTask(Character, Control.GetPlayer(), Language.Get("TEXT_PROFESSOR_SUCCESS_5"), true), false);
			GameState.MouseDownUsed();
			return;
		}
		
		if (!IntroDialogShowed)
		{
			IntroDialogShowed = true;
			// Moves the last yell time forward by the dialog length, so the 12-second exclamation
			// cooldown also covers the intro.
			LastTimeYelledOut = GameState.Time + IntroDialog.GetTotalDuration();
			Control.GetPlayer().AddTask(new TalkToTask(Character, Control.GetPlayer(), IntroDialog, true), false);
		}
		
		else if (HomeTent == null)
		{
			InhabitAvailableTent();
		}
		
		else if (!LaboratoryBench.GetWasUpgraded())
		{
			Control.GetPlayer().AddTask(new TalkToTask(
				Character, Control.GetPlayer(), Language.Get("TEXT_PROFESSOR_NEED_BENCH"), true), false);
		}
		
		else if (!ThankedPlayerForTable)
		{
			Control.GetPlayer().AddTask(new TalkToTask(
				Character, Control.GetPlayer(), Language.Get("TEXT_PROFESSOR_GOT_BENCH"), true), false);
			ThankedPlayerForTable = true;
		}
		
		else if (!WentToWoods)
		{
			// Increment, then wrap: with six lines, index 5 becomes 0.
			MumbleTextIndex = (MumbleTextIndex + 1) % WorkingMumbleTextIds.Length;
			Control.GetPlayer().AddTask(new TalkToTask(
				Character, Control.GetPlayer(), Language.Get(WorkingMumbleTextIds[MumbleTextIndex]), true), false);
		}
		
		else if (transform.position != WorkAtBenchPosition && !HasExplainedItem) // !Working
		{
			// During the woods trip the direction is judged from the yaw: within 60° of 0 counts
			// as heading toward the woods.
			if (IsGoingTowardsWoods())
			{
				Control.GetSpeechPopup().ShowText(Language.Get("TEXT_PROFESSOR_GOTO_WOODS"), gameObject, 5.0f);
			}
			else
			{
				Control.GetSpeechPopup().ShowText(Language.Get("TEXT_PROFESSOR_RETURN_FROM_WOODS"), gameObject, 4.0f);
			}
		}
		
		else if (DoesNeedZombie())
		{
			Control.GetPlayer().AddTask(new TalkToTask(Character, Control.GetPlayer(), NeedZombieDialog, true), false);
		}
		
		else if (!HasExplainedItem)
		{
			// Set before queuing so the explanation and the first Potion1 are given once.
			HasExplainedItem = true;
			Control.GetPlayer().AddTask(new TalkToTask(Character, Control.GetPlayer(), ExplainItemDialog, true), false);
			Control.GetPlayer().AddTask(new CreateObjectInHandTask(ItemType.Potion1, Control.GetPlayer()), false);
		}
		
		else if (Treadmill.GetTreadingZombie() == null) // Well, duh
		{
			// Hands over a new Potion1 only when the player is not estimated to hold one;
			// otherwise the professor repeats the hint.
			if (Control.GetPlayer().EstimatedObjectInHand != ItemType.Potion1)
			{
				Control.GetPlayer().AddTask(new TalkToTask(
					Character, Control.GetPlayer(), Language.Get("TEXT_PROFESSOR_EXPLAIN_ITEM_NEW"), true), false);
				Control.GetPlayer().AddTask(new CreateObjectInHandTask(ItemType.Potion1, Control.GetPlayer()), false);
			}
			else
			{
				Control.GetPlayer().AddTask(new TalkToTask(
					Character, Control.GetPlayer(), Language.Get("TEXT_PROFESSOR_EXPLAIN_ITEM_REPEAT"), true), false);
			}
		}
		
		else if (!IsZombieResearchComplete())
		{
			// Shares MumbleTextIndex with the first set. Both arrays have six entries, so the
			// index stays in range.
			MumbleTextIndex = (MumbleTextIndex + 1) % ZombieWorkingMumbleTextIds.Length;
			Control.GetPlayer().AddTask(new TalkToTask(
				Character, Control.GetPlayer(), Language.Get(ZombieWorkingMumbleTextIds[MumbleTextIndex]), true), false);
		}
		
		else if (!Control.GetPlayer().HasTool(ItemType.Plant2))
		{
			Control.GetPlayer().AddTask(new TalkToTask(Character, Control.GetPlayer(), NeedPlantDialog, true), false);
			Control.GetPlayer().AddTask(new CreateObjectInHandTask(ItemType.Plant2, Control.GetPlayer()), false);
		}
		
		else if (Control.GetPlayer().GetObjectInHandType() != ItemType.Potion2)
		{
			Control.GetPlayer().AddTask(new TalkToTask(
				Character, Control.GetPlayer(), Language.Get("TEXT_PROFESSOR_NEED_PLANT_REPEAT"), true), false);
		}
		
		else if (Control.GetPlayer().GetObjectInHandType() == ItemType.Potion2)
		{
			// The handed Potion2 ends up in the professor's hand, which Update detects to start
			// the throw sequence.
			Control.GetPlayer().AddTask(new TalkToTask(
				Character, Control.GetPlayer(), Language.Get("TEXT_PROFESSOR_GOT_PLANT"), true), false);
			Control.GetPlayer().AddTask(new GiveObjectToCharacterTask(Character, ItemType.Potion2, Control.GetPlayer()), false);
		}
		
		else
		{
			return;
		}
		
		GameState.MouseDownUsed();
	}
	
	/// <summary>
	/// True between the woods trip and the treadmill upgrade.
	/// </summary>
	public bool DoesNeedZombie()
	{
		return WentToWoods && !TreadmillUpgrade.GetWasUpgraded();
	}
	
	private bool IsZombieResearchComplete()
	{
		// For example, research started at 1000 is complete once the time exceeds 1480.
		return TimeZombieResearchStarted != -1.0f && GameState.Time - TimeZombieResearchStarted > 480.0f;
	}
	
	private bool IsGoingTowardsWoods()
	{
		return transform.rotation.eulerAngles.y < 60.0f || transform.rotation.eulerAngles.y > 300.0f;
	}
	
	/// <summary>
	/// Claims Tent 4, then queues a 5 s pause, the usual walk home and a final step one unit
	/// further along the negative right axis. Without an available tent it tells the player
	/// instead.
	/// </summary>
	private void InhabitAvailableTent()
	{
		Tent tent = GetAvailableTent4();
		if (tent != null)
		{
			tent.SetInhabitant(Character);
			HomeTent = tent;
			
			Character.AddTask(new WaitTask(5.0f, Character));
			GotoTent();
			Character.AddTask(new GotoTask(GetTentWaitPosition() - HomeTent.transform.right, Character, false));
			Control.GetSpeechPopup().ShowText(Language.Get("TEXT_PROFESSOR_MOVE_IN"), gameObject, 7.0f);
		}
		else
		{
			Control.GetPlayer().AddTask(new TalkToTask(Character, Control.GetPlayer(), Language.Get("TEXT_PROFESSOR_NO_TENT"), true), false);
		}
	}
	
	/// <summary>
	/// Drops the held item at the nearest patch without soil, walks to the wait spot, turns and
	/// waits 5 s. Does nothing without a tent.
	/// </summary>
	private void GotoTent()
	{
		if (HomeTent == null)
		{
			return;
		}
		
		Character.AddTask(new DropObjectTask(FarmTerrain.FindNearestPatchWithoutSoil(Character.transform.position), Character, false), false);
		Character.AddTask(new GotoTask(GetTentWaitPosition(), Character, false, false));
		Character.AddTask(new RotateTowardsTask(GetTentWaitRotation(), 220.0f, Character));
		Character.AddTask(new WaitTask(5.0f, Character));
	}
	
}
