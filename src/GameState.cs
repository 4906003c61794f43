using UnityEngine;

/// <summary>
/// The state of the running game that every script reads: the play mode, the game clock
/// (stops while the game is paused), the mouse click of this frame, the difficulty and the
/// per-game values that are written into the savegame.
/// </summary>
public static class GameState
{
	// savegames carry these; a savegame counts as valid from version 0.8 on (LanguageMenu)
	public const float Version = 1.0f;
	public const int MinorVersion = 0;

#if PELLARA
	public static readonly bool IsPellaRaBuild = true;
#else
	public static readonly bool IsPellaRaBuild = false;
#endif

	// the farm grid: AStar paths use byte coordinates (IntVector2(byte, byte)), so 256 cells a side hold every cell
	public const int GridSize = 256;

	// a plant withers below this humidity, and is hungry below this fertility
	public const float WitheredThreshold = 0.25f;

	// fresh soil that is poorer than the minimum gets a fertility between these two
	public const float MinimumInitialFertility = 0.5f;
	public const float MaximumInitialFertility = 0.8f;

	// the outline drawn around a plant under the mouse and the outline taken off an object the player picks up
	public static readonly Color PlantOutlineColor = new Color(0.55f, 1.0f, 0.35f, 1.0f);
	public static readonly Color PlayerOutlineColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

	// how much the difficulty may be lowered at most and how fast (per second of game time) it comes back
	private const float MaximumDifficultyReduction = 0.5f;
	private const float DifficultyRecoveryPerSecond = 0.002f;

	private const float DefaultGrowSpeedModifier = 1.0f;
	private const float DefaultHumidityLossModifier = 0.001f;
	private const float DefaultFertilityLossModifier = 0.00015f;

	public static GameMode Mode = GameMode.Normal;
	public static TutorialMode TutorialMode = TutorialMode.Active;
	public static bool PeacefulMode = false;
	public static bool DeveloperMode = false;
	public static string PlayerName = string.Empty;

	public static bool IsDeserializing = false;
	public static bool IsFinishingDeserialization = false;
	public static bool IsLoadingLevel = false;
	public static bool IsGoingInMouseDirection = false;
	public static bool UseInstantiate = true;

	public static SkipCutscene SkipCutsceneFunction;

	public static int DishesAccepted = 0;
	public static float GrowSpeedModifier = DefaultGrowSpeedModifier;
	public static float HumdidityLossModifier = DefaultHumidityLossModifier;
	public static float FertilityLossModifier = DefaultFertilityLossModifier;
	public static bool DrawPlantsFertility = true;
	public static bool DrawPlantsHumidity = true;

	// the fence standing on each grid cell [x, z], kept by the fences themselves
	public static Fence[,] Fences = new Fence[GridSize, GridSize];

	private static float GameTime = 0.0f;
	private static float LastEngineTime = 0.0f;
	private static float TimeScale = 1.0f;

	private static float DifficultyReduction = 0.0f;
	private static float DifficultyReductionTime = 0.0f;

	private static int MouseDownUsedFrame = -1;
	private static int MouseOverGuiFrame = -1;

	// Game clock

	// seconds of game time: runs with UnityEngine.Time (and its timeScale) times the game's own time scale
	public static float Time
	{
		get
		{
			UpdateGameTime();
			return GameTime;
		}
	}

	public static float deltaTime
	{
		get { return UnityEngine.Time.deltaTime * TimeScale; }
	}

	public static float GameTimeScale
	{
		get { return TimeScale; }
	}

	// 0 stops the game (menus, dialogs, tutorial pauses), 1 lets it run
	public static void SetTimeScale(float scale)
	{
		UpdateGameTime();

		if(TimeScale == scale)
			return;

		TimeScale = scale;

		foreach(BaseCharacter character in Object.FindObjectsOfType(typeof(BaseCharacter)))
		{
			character.OnGameTimeScaleChange();
		}
	}

	private static void UpdateGameTime()
	{
		float engineTime = UnityEngine.Time.time;
		if(engineTime > LastEngineTime)
		{
			GameTime += (engineTime - LastEngineTime) * TimeScale;
		}
		LastEngineTime = engineTime;
	}

	// Mouse

	// a click that something has acted on: nothing else should act on it during this frame
	public static void MouseDownUsed()
	{
		MouseDownUsedFrame = UnityEngine.Time.frameCount;
	}

	public static bool IsMouseDownUsed
	{
		get { return MouseDownUsedFrame == UnityEngine.Time.frameCount; }
	}

	public static bool IsMouseDown(int button)
	{
		return Input.GetMouseButtonDown(button);
	}

	// set by OnGUI code while the mouse is over a window or button; it holds for the frame that
	// drew it and the next one, so that the next frame's clicks do not reach the world behind it
	public static bool IsMouseOverGui
	{
		get { return MouseOverGuiFrame >= 0 && MouseOverGuiFrame >= UnityEngine.Time.frameCount - 1; }
		set { MouseOverGuiFrame = value ? UnityEngine.Time.frameCount : -1; }
	}

	// Difficulty

	// scales how fast soils dry out and lose fertility and how often zombies come; lowered when
	// the player loses plants or fruit, and slowly back to 1 afterwards
	public static float DifficultyModifier
	{
		get
		{
			UpdateDifficulty();
			return 1.0f - DifficultyReduction;
		}
	}

	public static void ReduceDifficulty(float amount)
	{
		UpdateDifficulty();
		DifficultyReduction = Mathf.Clamp(DifficultyReduction + amount, 0.0f, MaximumDifficultyReduction);
	}

	private static void UpdateDifficulty()
	{
		float now = Time;
		if(now > DifficultyReductionTime)
		{
			DifficultyReduction = Mathf.Max(0.0f, DifficultyReduction - (now - DifficultyReductionTime) * DifficultyRecoveryPerSecond);
		}
		DifficultyReductionTime = now;
	}

	// Game flow

	// a new game starts: the progress of the last game is gone; the player's choices made on the
	// way to it (name, tutorial, peaceful mode) stay
	public static void OnStartNewGame()
	{
		DishesAccepted = 0;
		GrowSpeedModifier = DefaultGrowSpeedModifier;
		HumdidityLossModifier = DefaultHumidityLossModifier;
		FertilityLossModifier = DefaultFertilityLossModifier;
		DrawPlantsFertility = true;
		DrawPlantsHumidity = true;
		DifficultyReduction = 0.0f;
		DifficultyReductionTime = Time;
		SkipCutsceneFunction = null;
	}

	// called by LevelLoader when a level (and the savegame asked for) has been loaded
	public static void OnLevelWasLoaded()
	{
		IsLoadingLevel = false;
		IsGoingInMouseDirection = false;
		IsMouseOverGui = false;
		SetTimeScale(1);
	}

	public static void Quit()
	{
		Settings.Save();
		Application.Quit();
	}

	public static void SetResolution(int width, int height, bool fullscreen)
	{
		Screen.SetResolution(width, height, fullscreen);
	}

	// Savegame

	public static void OnSerialize(SerializerBaseWriter writer)
	{
		writer.WriteStartElement("GameState");
		writer.Write("PlayerName", PlayerName);
		writer.Write("Time", Time);
		writer.Write("TutorialMode", (int)TutorialMode);
		writer.Write("PeacefulMode", PeacefulMode);
		writer.Write("DishesAccepted", DishesAccepted);
		writer.Write("GrowSpeedModifier", GrowSpeedModifier);
		writer.Write("HumidityLossModifier", HumdidityLossModifier);
		writer.Write("FertilityLossModifier", FertilityLossModifier);
		writer.Write("DifficultyReduction", DifficultyReduction);
		writer.Write("DrawPlantsFertility", DrawPlantsFertility);
		writer.Write("DrawPlantsHumidity", DrawPlantsHumidity);
		writer.WriteEndElement();
	}

	public static void OnDeserialize(SerializerBaseReader reader)
	{
		if(!reader.ReadToFollowing("GameState"))
		{
			return;
		}

		PlayerName = reader.ReadString("PlayerName");

		GameTime = reader.ReadFloat("Time");
		LastEngineTime = UnityEngine.Time.time;

		TutorialMode = (TutorialMode)reader.ReadInt("TutorialMode");
		PeacefulMode = reader.ReadBool("PeacefulMode");
		DishesAccepted = reader.ReadInt("DishesAccepted");
		GrowSpeedModifier = reader.ReadFloat("GrowSpeedModifier");
		HumdidityLossModifier = reader.ReadFloat("HumidityLossModifier");
		FertilityLossModifier = reader.ReadFloat("FertilityLossModifier");
		DifficultyReduction = reader.ReadFloat("DifficultyReduction");
		DifficultyReductionTime = GameTime;
		DrawPlantsFertility = reader.ReadBool("DrawPlantsFertility");
		DrawPlantsHumidity = reader.ReadBool("DrawPlantsHumidity");
	}
}
