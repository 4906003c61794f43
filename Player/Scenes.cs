// The scenes the game loads, built by the start in place of Unity's scene files: the objects the game looks up,
// with the game's own components, and the prefabs it instantiates. Art is blank.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	public const string Boot = "Boot";

	/// <summary>
	/// Maps each scene name to the method that builds its objects, and resource paths to the type
	/// they load as or to a factory that makes them. The prefab registrations at the end come after
	/// the backgrounds and the level loader.
	/// </summary>
	public static void Register()
	{
		Host.RegisterScene(Boot, BuildBoot);
		Host.RegisterScene("MainMenu", BuildMainMenu);
		Host.RegisterScene("CharacterDesigner", BuildCharacterDesigner);
		Host.RegisterScene("Game", BuildGame);
		Host.RegisterScene("CookingGame", BuildCookingGame);
		Host.RegisterScene("Credits", BuildCredits);
		Host.RegisterScene("Woods", BuildWoods);

		// Resources under each of these path prefixes are registered as textures. Fonts, materials
		// and audio clips follow, one folder each.
		foreach(string folder in new[] { "UI/", "TaskIcons/", "Haare_Forscher" })
			Host.RegisterResourceType(folder, typeof(Texture2D));
		Host.RegisterResourceType("Fonts/", typeof(Font));
		Host.RegisterResourceType("Soil/", typeof(Material));
		Host.RegisterResourceType("Audio/", typeof(AudioClip));
		// blank backgrounds of the sizes the menus are laid out for
		foreach(var background in new (string name, int width, int height)[] {
			("MainMenu", 206, 360), ("MainMenuBig", 206, 410), ("ModalDialog", 500, 300), ("LanguageSelect", 300, 100),
			("SerializationMenu", 742, 517), ("Options", 420, 440), ("Resolution", 420, 420), ("CharacterDesigner", 480, 860),
			("IngameMenu", 300, 460), ("IngameMenuWoods", 300, 460), ("Inventory", 600, 400), ("Trade", 800, 500),
			("UpgradeMenu", 800, 600), ("CookingGame", 600, 500) })
		{
			// Each factory closes over its own copy of the entry, so the texture made later keeps
			// that entry's name and size.
			var b = background;
			// The texture is made only when the factory runs: "UI/Backgrounds/Options" gives a
			// 420×440 texture named "Options".
			Host.RegisterResource("UI/Backgrounds/" + b.name, () => Blank(b.name, b.width, b.height));
		}
		Host.RegisterResource("Prefabs/LevelLoader", () => new GameObject("LevelLoader").AddComponent<LevelLoader>().gameObject);
		RegisterGamePrefabs();
		RegisterCookingGamePrefabs();
	}

	/// <summary>
	/// No pixels are written, so only the size and the name carry meaning.
	/// </summary>
	public static Texture2D Blank(string name, int width, int height)
	{
		Texture2D texture = new Texture2D(width, height);
		texture.name = name;
		return texture;
	}

	/// <summary>
	/// Adds the component types in the order given; with none, the object has only its transform.
	/// </summary>
	public static GameObject Make(string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		foreach(Type type in components)
			go.AddComponent(type);
		return go;
	}

	/// <summary>
	/// The "MainCamera" tag is what makes Camera.main return this camera, which VisibleTexts and
	/// VisibleObjects rely on.
	/// </summary>
	public static Camera MakeCamera(string name, Vector3 position, Vector3 lookAt)
	{
		Camera camera = Make(name, typeof(Camera)).GetComponent<Camera>();
		camera.tag = "MainCamera";
		camera.transform.position = position;
		camera.transform.LookAt(lookAt);
		return camera;
	}

	public static SpeechPopup MakeSpeechPopup(Camera camera)
	{
		SpeechPopup speech = Make("Speech Popup", typeof(SpeechPopup)).GetComponent<SpeechPopup>();
		speech.GameCamera = camera;
		// Fills every public Texture2D field of the popup: 32×32 when the field name contains
		// "Small", otherwise 64×64.
		foreach(System.Reflection.FieldInfo field in typeof(SpeechPopup).GetFields())
			if(field.FieldType == typeof(Texture2D))
				field.SetValue(speech, Blank(field.Name, field.Name.Contains("Small") ? 32 : 64, field.Name.Contains("Small") ? 32 : 64));
		return speech;
	}

	// 3-D texts (TextMesh) in front of the main camera, as the screen shows them
	public static IEnumerable<string> VisibleTexts()
	{
		Camera camera = Camera.main;
		// Without a tagged main camera the sequence is simply empty.
		if(camera == null)
			yield break;
		foreach(TextMesh text in UnityEngine.Object.FindObjectsOfType<TextMesh>())
		{
			Vector3 screen = camera.WorldToScreenPoint(text.transform.position);
			// Skips texts behind the camera, off screen or empty, and joins lines with " / " so
			// each text stays on one line: "A\nB" becomes "text3d 100,50 A / B".
			if(InView(screen) && !string.IsNullOrEmpty(text.text))
				yield return "text3d " + GuiPoint(screen) + " " + text.text.Replace("\n", " / ");
		}
	}

	// the objects in front of the main camera that a click reaches (an enabled collider on an active object, on a
	// layer the camera's mouse ray takes), at the GUI pixel of the collider's centre
	public static IEnumerable<string> VisibleObjects()
	{
		Camera camera = Camera.main;
		if(camera == null)
			yield break;
		foreach(Collider collider in UnityEngine.Object.FindObjectsOfType<Collider>())
		{
			// The layer bit must be in both the camera's culling mask and
			// Physics.DefaultRaycastLayers, which excludes layer 2 (Ignore Raycast). That is why
			// the story triggers and turret ranges set to that layer never show.
			if(!collider.enabled || !collider.gameObject.activeInHierarchy || (camera.cullingMask & Physics.DefaultRaycastLayers & (1 << collider.gameObject.layer)) == 0)
				continue;
			// Only the centre of the bounds is tested, so a collider that is partly on screen but
			// has its centre off screen is left out.
			Vector3 screen = camera.WorldToScreenPoint(collider.bounds.center);
			if(InView(screen))
				yield return "object " + GuiPoint(screen) + " " + collider.name;
		}
	}

	private static bool InView(Vector3 screen)
	{
		// z > 0 means in front of the camera; both screen edges count as inside.
		return screen.z > 0 && screen.x >= 0 && screen.x <= Screen.width && screen.y >= 0 && screen.y <= Screen.height;
	}

	private static string GuiPoint(Vector3 screen)
	{
		// Screen y grows upward, GUI y downward, so y is flipped: on a 600-pixel-high screen, y
		// 150.4 becomes 449.6 and rounds to 450.
		return Mathf.RoundToInt(screen.x) + "," + Mathf.RoundToInt(Screen.height - screen.y);
	}

	private static void BuildBoot()
	{
		MakeCamera("Main Camera", new Vector3(0, 0, -10), Vector3.zero);
		Make("Resolution Changer", typeof(ResolutionChanger));
	}

	private static void BuildMainMenu()
	{
		// the options' shadow checkbox changes what the camera shows (Control.GetMainCamera)
		MakeSpeechPopup(MakeCamera("Camera Main", new Vector3(0, 1.5f, -6), new Vector3(0, 1, 0)));
		Make("Music Manager", typeof(AudioSource), typeof(MusicManager));
		MainMenuGui menu = Make("Main Menu", typeof(MainMenuGui)).GetComponent<MainMenuGui>();
		menu.LogoTexture = Blank("Logo", 512, 256);

		// The clip and both collarbone children exist before MainMenuCharacter is added, and that
		// component's Awake runs inside AddComponent.
		GameObject character = Make("Main Menu Character", typeof(Animation));
		character.animation.AddClip(new AnimationClip { name = "carryCrate" }, "carryCrate");
		foreach(string bone in new[] { "CATRigRArmCollarbone", "CATRigLArmCollarbone" })
			new GameObject(bone).transform.parent = character.transform;
		character.AddComponent<MainMenuCharacter>();

		// the splash of the PellaRa build: each time the main menu opens, it shows itself once a run
		PellaRaSplashScreen splash = Make("PellaRa Splash").AddComponent<PellaRaSplashScreen>();
		// One splash per screen size, with width and height as in the field name.
		splash.Splash1024 = Blank("Splash1024", 1024, 768);
		splash.Splash1280 = Blank("Splash1280", 1280, 800);
		splash.Splash1366 = Blank("Splash1366", 1366, 768);
		splash.Splash1920 = Blank("Splash1920", 1920, 1080);
		splash.Splash2560 = Blank("Splash2560", 2560, 1440);
	}

	private static void BuildCredits()
	{
		MakeCamera("Main Camera", new Vector3(0, 0, -10), Vector3.zero);
		Make("Credits", typeof(Credits));
		// Parallel arrays of equal length: index i pairs a language id with a fixed text.
		string[] lines = { "MAIN_MENU_CREDITS", "", "" };
		string[] texts = { "", "Alex Sample (Art)\nChris Sample (Code)", "Thank you for your support" };
		for(int i = 0; i < lines.Length; i++)
		{
			GameObject go = Make("Credits Text " + (i + 1), typeof(MeshRenderer), typeof(TextMesh));
			go.renderer.material = new Material(Shader.Find("GUI/Text Shader"));
			go.GetComponent<TextMesh>().text = texts[i];
			CreditsEventText credit = go.AddComponent<CreditsEventText>();
			credit.LanguageId = lines[i];
			// Entry i starts at 1 + 40·i seconds and lasts 40, so the texts follow one another at
			// 1, 41 and 81 s. Each fades over 2 s and rises from y −1 to 1 at a constant size of
			// 0.1.
			credit.StartTime = 1f + i * 40f;
			credit.Duration = 40f;
			credit.FadeInTime = 2f;
			credit.FadeOutTime = 2f;
			credit.StartPosition = new Vector3(0, -1, 0);
			credit.EndPosition = new Vector3(0, 1, 0);
			credit.StartCharacterSize = 0.1f;
			credit.EndCharactertSize = 0.1f;
		}
	}
}
