/*
 * Takes a character to a scene entrance and then switches scenes. When the task is considered, it
 * adds a child GotoTask toward the entrance's outside position. Perform first lets the current
 * story chapter refuse the passage. It then runs whichever transition handler matches the
 * entrance's scene name. Those handlers save state and write values to Settings before loading a
 * level. Finally it clears the player's task queue and queues a walk to the entrance's inside
 * position.
 */
using UnityEngine;

public class GotoSceneTask : BaseTask {
	/// <summary>
	/// Stays null when the constructor receives a null entrance, and Perform then aborts the task.
	/// </summary>
	private SceneEntrance Entrance;
	
	public GotoSceneTask (SceneEntrance entrance, BaseCharacter owner, bool createMarker=false) 
	: base("Goto Woods", "Goto", owner, null) {
		// A null entrance is logged and the constructor returns before any marker is created.
		if(entrance == null) {
			Debug.LogWarning("Entrance is null!");
			return;
		}
		
		Entrance = entrance;
		if(createMarker)
			CreateMarker(Entrance.GetOutsidePosition());
	}
	
	public SceneEntrance GetEntrance() {
		return Entrance;
	}
	
	/// <summary>
	/// The child GotoTask walks the owner up to the entrance from outside.
	/// </summary>
	public override void OnTaskConsidered () {
		AddChild(new GotoTask(Entrance.GetOutsidePosition(), Owner));
	}
	
	public override void Perform (float timePassed) {
		if(Entrance == null) {
			MarkAborted(false);
			return;
		}
		// With no current chapter there is nothing to veto the passage; with a chapter, a false
		// return aborts the task.
		if(Control.GetStoryteller().CurrentChapter != null && !Control.GetStoryteller().CurrentChapter.OnGoingThroughEntrance(Entrance.SceneName, Entrance.EntranceNr)) {
			MarkAborted(false);
			return;
		}
		
		// The scene-name checks are separate ifs, so a name matching none of them goes straight to
		// the queue reset below.
		if(Entrance.SceneName == "Woods")
			OnGoingToWoods();

		if(Entrance.SceneName == "CharacterDesigner")
			OnGoingToCharacterDesigner();
			
		if(Entrance.SceneName == "Game")
			OnGoingToGame();
		
		// These calls act on the player from Control, not on Owner: the queue is emptied and a
		// single walk through to the entrance's inside position is queued.
		Control.GetPlayer().GetTaskQueue().AbortAllTasks(true);
		Control.GetPlayer().AddTask(new GotoTask(Entrance.GetInsidePosition(), Control.GetPlayer()), false);
		MarkFinished();
	}
	
	private void OnGoingToCharacterDesigner() {
		// The skin is preserved and the "Autosave" slot written before the level load.
		PlayerSkinPreserver.Create(GameState.PlayerName, Control.GetPlayer());
		Control.GetSavegameManager().SaveGame("Autosave");
		LevelLoader.LoadLevel("CharacterDesigner");
	}
	
	private void OnGoingToWoods() {
		PlayerSkinPreserver.Create(GameState.PlayerName, Control.GetPlayer());
		Control.GetSavegameManager().SaveGame("Autosave");
		
		// Values for the Woods scene go through Settings, with tool flags stored as 1 or 0; a
		// player holding a Potion, for example, gets WoodsPotionInHand = 1.
		Settings.SetInt("WoodsEntrance", Entrance.EntranceNr);
		Settings.SetInt("WoodsToolShovel", Control.GetPlayer().HasTool(ItemType.ShovelPrimitive)?1:0);
		Settings.SetInt("WoodsToolAxe", Control.GetPlayer().HasTool(ItemType.AxePrimitive)?1:0);
		Settings.SetInt("WoodsToolHammer", Control.GetPlayer().HasTool(ItemType.HammerPrimitive)?1:0);
		Settings.SetInt("WoodsToolScythe", Control.GetPlayer().HasTool(ItemType.Scythe)?1:0);
		Settings.SetInt("WoodsToolGoldenShovel", Control.GetPlayer().HasTool(ItemType.ShovelGolden)?1:0);
		Settings.SetInt("WoodsToolGoldenAxe", Control.GetPlayer().HasTool(ItemType.AxeGolden)?1:0);
		Settings.SetInt("WoodsToolGoldenHammer", Control.GetPlayer().HasTool(ItemType.HammerGolden)?1:0);
		Settings.SetInt("WoodsToolGoldenScythe", Control.GetPlayer().HasTool(ItemType.ScytheGolden)?1:0);
		Settings.SetInt("WoodsPotionInHand", (Control.GetPlayer().GetObjectInHandType() == ItemType.Potion)? 1 : 0);
		Settings.SetFloat("WoodsDaycycleProgress", Control.GetDaycycle().GetProgress());
		LevelLoader.LoadLevel("Woods");
	}
	
	private void OnGoingToGame() {
		// Entering Game does extra work only when the currently loaded level is Woods.
		if(Application.loadedLevelName == "Woods")
			OnGoingToGameFromWoods();
	}
	
	private void OnGoingToGameFromWoods() {
		int woodItemCounter = 0;
		int stoneItemCounter = 0;
		int weedItemCounter = 0;
		// The counters stay 0 without a storyteller or chapter; otherwise they are read from the
		// chapter through an as-cast to WoodsChapter.
		if(Control.GetStoryteller() != null && Control.GetStoryteller().CurrentChapter != null) {
			woodItemCounter = (Control.GetStoryteller().CurrentChapter as WoodsChapter).GetWoodCounter();
			stoneItemCounter = (Control.GetStoryteller().CurrentChapter as WoodsChapter).GetStoneCounter();
			weedItemCounter = (Control.GetStoryteller().CurrentChapter as WoodsChapter).GetWeedCounter();
		}
		Settings.SetInt("WoodsEntrance", Entrance.EntranceNr);
		Settings.SetInt("WoodsItemsWood", woodItemCounter);
		Settings.SetInt("WoodsItemsStone", stoneItemCounter);
		Settings.SetInt("WoodsItemsWeed", weedItemCounter);
		Settings.SetInt("WoodsHaveGoldenHammer", Control.GetPlayer().HasTool(ItemType.HammerGolden)?1:0);
		Settings.SetInt("WoodsHaveHerb", (Control.GetPlayer().GetObjectInHandType() == ItemType.HerbGreen)? 1 : 0);
		
		// Reloads the "Autosave" slot written when entering Woods, while the Settings values
		// written just above carry the Woods results across.
		LevelLoader.LoadSavegame("Autosave");
	}
	
	/// <summary>
	/// Matches the spot Perform sends the player to, the entrance's inside position.
	/// </summary>
	public override void UpdateEstimatedStates (ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount) {
		estimatedPosition = Entrance.GetInsidePosition();
	}
	
	public override bool IsEqual (BaseTask other) {
		// Two tasks count as equal when both are GotoSceneTasks and their entrances compare equal
		// with ==.
		return (other.GetType() == typeof(GotoSceneTask)) && ((other as GotoSceneTask).GetEntrance() == GetEntrance());
	}
}
