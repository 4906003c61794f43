/*
 * Drives the game as a player would through Start: each test sends input lines such as "frames N",
 * "screen" and "@button Text", and checks the printed screen lines, each screen closing with its
 * "scene Name" line. Settings outlive a run because a second Start given the same DataPath reads
 * the same data folder, which is how the restart tests work. One test plays in this process
 * through Start.Here and reads the engine's audio sources directly. The PellaRa test copies the
 * sources into a temporary folder, builds them there with a build property, and drives the built
 * Player through the Program helper.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

// The boot scene, the main menu and its options, credits and exit, run through the start.
public class MenuTests
{
	/// <summary>
	/// Ninety frames, then one screen dump, whose last line is the scene's name.
	/// </summary>
	private static readonly string[] Boot = { "frames 90", "screen" };

	[Fact]
	public void BootShowsTheMainMenu()
	{
		// Run returns every printed line, so with a single "screen" input the result is exactly
		// that one screen.
		string[] screen = new Start().Run(Boot);
		foreach(string button in new[] { "Story", "Endless game", "Load game", "Options", "Credits", "Exit" })
			Assert.NotNull(Start.Find(screen, "button", button));
		// A new Start gets a fresh data folder, so nothing saved earlier can be on this screen.
		Assert.Null(Start.Find(screen, "button", "Resume"));
		Assert.Contains("scene MainMenu", screen);
	}

	[Fact]
	public void OptionsChangeTheGameAndTheLanguageSurvivesARestart()
	{
		Start start = new Start();
		// Each "@toggle" names the element by its current state, so "[x] Tutorial hints" is the
		// checked box, and after the click it reads "[ ] Tutorial hints".
		string[] screen = start.Run("frames 90", "@button Options", "@toggle [x] Tutorial hints", "@toggle [ ] Peaceful mode (no zombies)",
			"@toggle [ ] Shadows", "screen", "@button Language", "@button DE", "screen");
		Assert.NotNull(Start.Find(screen, "toggle", "[ ] Tutorial hints"));
		Assert.NotNull(Start.Find(screen, "toggle", "[x] Peaceful mode (no zombies)"));
		Assert.NotNull(Start.Find(screen, "toggle", "[x] Shadows"));
		Assert.NotNull(Start.Find(screen, "button", "Sprache"));
		// The new Start shares only the data folder, so finding the German label for Story at boot
		// shows the language choice was stored and read back.
		Assert.NotNull(Start.Find(new Start { DataPath = start.DataPath }.Run(Boot), "button", "Geschichte"));

		// the effects slider set to a half plays a chicken, still heard when the slider goes to a quarter: it follows the new volume
		float[] chickens = null;
		// On and Look are evaluated when the game reads the line, so the click uses what the last
		// frame drew and Look sees the sound sources as they are after both clicks.
		new Start().Here("frames 90", Start.On("button", "Options"), "click 1167 776", "click 1142 776", Start.Look(() => chickens =
			UnityEngine.Object.FindObjectsOfType<UnityEngine.AudioSource>().Where(s => s.name == "One shot audio").Select(s => s.volume).ToArray()));
		// One one-shot source per slider click.
		Assert.Equal(2, chickens.Length);
		// Both sources, including the one started at the higher setting, must match the current
		// effects volume to three decimals.
		Assert.All(chickens, volume => Assert.Equal(MusicManager.Instance.EffectsVolume, volume, 3));
	}

	[Fact]
	public void AResolutionAppliedInTheOptionsIsUsedAtTheNextBoot()
	{
		Start start = new Start();
		// The first "screen" is taken right after choosing 4:3, before any 4:3 size is picked.
		string[] screen = start.Run("frames 90", "@button Options", "@button Resolution", "@toggle [ ] 4:3", "screen",
			"@toggle [ ] 1024x768", "@toggle [x] Fullscreen", "@button Apply");
		// Once 4:3 is chosen, the 1920x1080 size must not be shown as selected.
		Assert.Null(Start.Find(screen, "toggle", "[x] 1920x1080"));
		// Clicking "[x] Fullscreen" turned fullscreen off, so the next boot reports the chosen
		// size as windowed.
		Assert.Contains("resolution 1024x768 windowed", new Start { DataPath = start.DataPath }.Run(Boot));
	}

	[Fact]
	public void ATooLowResolutionShowsTheResolutionMenuInsteadOfTheMainMenu()
	{
		Start start = new Start();
		Directory.CreateDirectory(start.DataPath);
		// The settings file holds typed "Type Key=Value" lines; an 800x600 size forces the
		// low-resolution path at boot.
		File.WriteAllText(Path.Combine(start.DataPath, "settings.txt"), "Int Width=800\nInt Height=600\n");
		string[] screen = start.Run("frames 90", "screen", "@button Resolution", "@toggle [ ] 1280x960", "@button Apply", "frames 90", "screen");
		// Everything printed before "scene Boot" belongs to the first screen, which must carry the
		// warning label.
		int boot = Array.IndexOf(screen, "scene Boot");
		Assert.Contains(screen.Take(boot), l => l.StartsWith("label ") && l.Contains("The screen resolution is too low"));
		// After Apply and 90 more frames, the last screen must end with the new windowed
		// resolution followed by the main menu scene.
		Assert.Equal(new[] { "resolution 1280x960 windowed", "scene MainMenu" }, screen.TakeLast(2));
	}

	[Fact]
	public void EndlessAsksFirstWhenTheTutorialWasNeverPlayedAndStoryGoesToTheDesigner()
	{
		// With a fresh data folder the tutorial was never played, so Endless game opens a dialog
		// before anything starts.
		string[] screen = new Start().Run("frames 90", "@button Endless game", "screen", "@button Cancel", "frames 1", "screen",
			"@button Endless game", "@button Start", "frames 60", "screen");
		string[] dialog = screen.Take(Array.IndexOf(screen, "scene MainMenu")).ToArray();
		Assert.NotNull(Start.Find(dialog, "button", "Cancel"));
		// Skips the dialog screen and its "scene MainMenu" line, leaving the second screen, taken
		// after Cancel.
		string[] closed = screen.Skip(dialog.Length + 1).TakeWhile(l => l != "scene MainMenu").ToArray();
		Assert.Null(Start.Find(closed, "button", "Cancel"));
		Assert.Equal("scene CharacterDesigner", screen.Last());

		Assert.Equal("scene CharacterDesigner", new Start().Run("frames 90", "@button Story", "frames 60", "screen").Last());
	}

	[Fact]
	public void CreditsShowTheirTextsAndReturnToTheMainMenu()
	{
		// The second screen comes 3900 frames later, by which time the credits have run out.
		string[] screen = new Start().Run("frames 90", "@button Credits", "frames 90", "screen", "frames 3900", "screen");
		int credits = Array.IndexOf(screen, "scene Credits");
		// The credit texts are checked in the first screen, the one that closes with "scene
		// Credits".
		Assert.Contains(screen.Take(credits), l => l.StartsWith("text3d ") && l.EndsWith(" Credits"));
		Assert.Equal("scene MainMenu", screen.Last());
	}

	[Fact]
	public void ExitEndsTheStart()
	{
		Start start = new Start();
		string[] screen = start.Run("frames 90", "@button Exit", "screen");
		Assert.Equal(0, start.ExitCode);
		// The screen read for the "@button Exit" click is not added to the output, so an empty
		// result means the later "screen" line printed nothing.
		Assert.Empty(screen);
	}

	// the PellaRa build is another build of the game: it is built apart and started as a program
	[Fact]
	public void ThePellaRaBuildShowsItsSplashOnceAndAClickFadesItOut()
	{
		// The repository root, five folders above the test binaries.
		string root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
		string copy = Path.Combine(Path.GetTempPath(), "pellara-" + Guid.NewGuid().ToString("N"));
		// Only these three folders are copied, leaving out bin and obj, so the build in the copy
		// starts without any earlier build output.
		foreach(string folder in new[] { "src", "stubs", "Player" })
			foreach(string file in Directory.GetFiles(Path.Combine(root, folder), "*", SearchOption.AllDirectories)
				.Where(f => !f.Contains("/bin/") && !f.Contains("/obj/")))
			{
				string target = Path.Combine(copy, Path.GetRelativePath(root, file));
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(file, target);
			}
		// The MSBuild property PellaRa=true selects this build; a non-zero exit code fails the
		// test.
		Assert.Equal(0, Program("build " + Path.Combine(copy, "Player") + " -p:PellaRa=true", "", copy).code);

		string[] lines = { "frames 90", "screen", "frames 100", "screen" };
		string run = "run --no-build --project " + Path.Combine(copy, "Player");
		string[] shown = Program(run, string.Join("\n", lines), copy).output;
		// The splash texture must be drawn somewhere before the main menu's scene line and never
		// after it.
		Assert.Contains(shown.Take(Array.IndexOf(shown, "scene MainMenu")), l => l.StartsWith("texture ") && l.EndsWith(" Splash1920"));
		Assert.DoesNotContain(shown.Skip(Array.IndexOf(shown, "scene MainMenu") + 1), l => l.EndsWith(" Splash1920"));

		// A click at frame 10 must remove the splash from both the early screen and the late one.
		string[] clicked = Program(run, "frames 10\nclick 100 100\nframes 40\nscreen\nframes 300\nscreen", copy).output;
		Assert.DoesNotContain(clicked, l => l.EndsWith(" Splash1920"));
	}

	/// <summary>
	/// Runs dotnet with the given arguments in the given folder, feeds the input through stdin, and
	/// returns the exit code with the non-empty output lines.
	/// </summary>
	private static (int code, string[] output) Program(string arguments, string input, string folder)
	{
		ProcessStartInfo info = new ProcessStartInfo("dotnet", arguments) { RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = folder };
		// The program's data folder sits inside the copy, away from any other run.
		info.Environment["UNITY_PERSISTENT_DATA_PATH"] = Path.Combine(folder, "data");
		using Process process = System.Diagnostics.Process.Start(info);
		// "quit" is appended, and stdin is closed, so the program ends once the test's lines are
		// used up.
		process.StandardInput.Write(input + "\nquit\n");
		process.StandardInput.Close();
		// Standard output is read to its end before WaitForExit, so a full output pipe cannot
		// stall the child while the test waits on it.
		string output = process.StandardOutput.ReadToEnd();
		process.WaitForExit();
		return (process.ExitCode, output.Split('\n', StringSplitOptions.RemoveEmptyEntries));
	}
}
