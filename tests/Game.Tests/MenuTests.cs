using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

// The boot scene, the main menu and its options, credits and exit, run through the start.
public class MenuTests
{
	private static readonly string[] Boot = { "frames 90", "screen" };

	[Fact]
	public void BootShowsTheMainMenu()
	{
		string[] screen = new Start().Run(Boot);
		foreach(string button in new[] { "Story", "Endless game", "Load game", "Options", "Credits", "Exit" })
			Assert.NotNull(Start.Find(screen, "button", button));
		Assert.Null(Start.Find(screen, "button", "Resume"));
		Assert.Contains("scene MainMenu", screen);
	}

	[Fact]
	public void OptionsChangeTheGameAndTheLanguageSurvivesARestart()
	{
		Start start = new Start();
		string[] menu = start.Run(Boot);
		string[] options = start.Run(Boot.Concat(new[] { Start.Click(menu, "button", "Options"), "screen" }).ToArray());
		string[] screen = start.Run(Boot.Concat(new[] { Start.Click(menu, "button", "Options"),
			Start.Click(options, "toggle", "[x] Tutorial hints"), Start.Click(options, "toggle", "[ ] Peaceful mode (no zombies)"),
			Start.Click(options, "button", "Language"), "screen" }).ToArray());
		Assert.NotNull(Start.Find(screen, "toggle", "[ ] Tutorial hints"));
		Assert.NotNull(Start.Find(screen, "toggle", "[x] Peaceful mode (no zombies)"));

		screen = start.Run(Boot.Concat(new[] { Start.Click(menu, "button", "Options"), Start.Click(options, "button", "Language"),
			Start.Click(screen, "button", "DE"), "screen" }).ToArray());
		Assert.NotNull(Start.Find(screen, "button", "Sprache"));
		Assert.NotNull(Start.Find(new Start { DataPath = start.DataPath }.Run(Boot), "button", "Geschichte"));
	}

	[Fact]
	public void AResolutionAppliedInTheOptionsIsUsedAtTheNextBoot()
	{
		Start start = new Start();
		string[] menu = start.Run(Boot);
		string[] options = start.Run(Boot.Concat(new[] { Start.Click(menu, "button", "Options"), "screen" }).ToArray());
		string[] toOptions = { Start.Click(menu, "button", "Options"), Start.Click(options, "button", "Resolution") };
		string[] resolutions = start.Run(Boot.Concat(toOptions).Concat(new[] { "screen" }).ToArray());
		string[] fourThree = start.Run(Boot.Concat(toOptions).Concat(new[] { Start.Click(resolutions, "toggle", "[ ] 4:3"), "screen" }).ToArray());
		Assert.Null(Start.Find(fourThree, "toggle", "[x] 1920x1080"));
		start.Run(Boot.Concat(toOptions).Concat(new[] { Start.Click(resolutions, "toggle", "[ ] 4:3"),
			Start.Click(fourThree, "toggle", "[ ] 1024x768"), Start.Click(fourThree, "toggle", "[x] Fullscreen"),
			Start.Click(fourThree, "button", "Apply") }).ToArray());

		Assert.Contains("resolution 1024x768 windowed", new Start { DataPath = start.DataPath }.Run(Boot));
	}

	[Fact]
	public void ATooLowResolutionShowsTheResolutionMenuInsteadOfTheMainMenu()
	{
		Start start = new Start();
		Directory.CreateDirectory(start.DataPath);
		File.WriteAllText(Path.Combine(start.DataPath, "settings.txt"), "Int Width=800\nInt Height=600\n");
		string[] screen = start.Run(Boot);
		Assert.Contains("scene Boot", screen);
		Assert.Contains(screen, l => l.StartsWith("label ") && l.Contains("The screen resolution is too low"));
		string[] resolutions = start.Run(Boot.Concat(new[] { Start.Click(screen, "button", "Resolution"), "screen" }).ToArray());
		screen = start.Run(Boot.Concat(new[] { Start.Click(screen, "button", "Resolution"),
			Start.Click(resolutions, "toggle", "[ ] 1280x960"), Start.Click(resolutions, "button", "Apply"), "frames 90", "screen" }).ToArray());
		Assert.Contains("scene MainMenu", screen);
		Assert.Contains("resolution 1280x960 windowed", screen);
	}

	[Fact]
	public void EndlessAsksFirstWhenTheTutorialWasNeverPlayedAndStoryGoesToTheDesigner()
	{
		Start start = new Start();
		string[] menu = start.Run(Boot);
		string[] dialog = start.Run(Boot.Concat(new[] { Start.Click(menu, "button", "Endless game"), "screen" }).ToArray());
		Assert.Contains("scene MainMenu", dialog);
		string[] screen = start.Run(Boot.Concat(new[] { Start.Click(menu, "button", "Endless game"), Start.Click(dialog, "button", "Cancel"), "frames 1", "screen" }).ToArray());
		Assert.Null(Start.Find(screen, "button", "Cancel"));
		Assert.Contains("scene MainMenu", screen);

		screen = start.Run(Boot.Concat(new[] { Start.Click(menu, "button", "Endless game"), Start.Click(dialog, "button", "Start"), "frames 60", "screen" }).ToArray());
		Assert.Contains("scene CharacterDesigner", screen);

		screen = start.Run(Boot.Concat(new[] { Start.Click(menu, "button", "Story"), "frames 60", "screen" }).ToArray());
		Assert.Contains("scene CharacterDesigner", screen);
	}

	[Fact]
	public void CreditsShowTheirTextsAndReturnToTheMainMenu()
	{
		Start start = new Start();
		string[] menu = start.Run(Boot);
		string[] screen = start.Run(Boot.Concat(new[] { Start.Click(menu, "button", "Credits"), "frames 90", "screen", "frames 3900", "screen" }).ToArray());
		int credits = Array.IndexOf(screen, "scene Credits");
		Assert.Contains(screen.Take(credits), l => l.StartsWith("text3d ") && l.EndsWith(" Credits"));
		Assert.Equal("scene MainMenu", screen.Last());
	}

	[Fact]
	public void ExitEndsTheStart()
	{
		Start start = new Start();
		string[] menu = start.Run(Boot);
		string[] screen = start.Run(Boot.Concat(new[] { Start.Click(menu, "button", "Exit"), "screen" }).ToArray());
		Assert.Equal(0, start.ExitCode);
		Assert.DoesNotContain("scene MainMenu", screen.Skip(menu.Length));
	}

	// the PellaRa build is another build of the game: it is built apart and started as a program
	[Fact]
	public void ThePellaRaBuildShowsItsSplashOnceAndAClickFadesItOut()
	{
		string root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
		string copy = Path.Combine(Path.GetTempPath(), "pellara-" + Guid.NewGuid().ToString("N"));
		foreach(string folder in new[] { "src", "stubs", "Player" })
			foreach(string file in Directory.GetFiles(Path.Combine(root, folder), "*", SearchOption.AllDirectories)
				.Where(f => !f.Contains("/bin/") && !f.Contains("/obj/")))
			{
				string target = Path.Combine(copy, Path.GetRelativePath(root, file));
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(file, target);
			}
		Assert.Equal(0, Program("build " + Path.Combine(copy, "Player") + " -p:PellaRa=true", "", copy).code);

		string[] lines = { "frames 90", "screen", "frames 100", "screen" };
		string run = "run --no-build --project " + Path.Combine(copy, "Player");
		string[] shown = Program(run, string.Join("\n", lines), copy).output;
		Assert.Contains(shown.Take(Array.IndexOf(shown, "scene MainMenu")), l => l.StartsWith("texture ") && l.EndsWith(" Splash1920"));
		Assert.DoesNotContain(shown.Skip(Array.IndexOf(shown, "scene MainMenu") + 1), l => l.EndsWith(" Splash1920"));

		string[] clicked = Program(run, "frames 10\nclick 100 100\nframes 40\nscreen\nframes 300\nscreen", copy).output;
		Assert.DoesNotContain(clicked, l => l.EndsWith(" Splash1920"));
	}

	private static (int code, string[] output) Program(string arguments, string input, string folder)
	{
		ProcessStartInfo info = new ProcessStartInfo("dotnet", arguments) { RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = folder };
		info.Environment["UNITY_PERSISTENT_DATA_PATH"] = Path.Combine(folder, "data");
		using Process process = System.Diagnostics.Process.Start(info);
		process.StandardInput.Write(input + "\nquit\n");
		process.StandardInput.Close();
		string output = process.StandardOutput.ReadToEnd();
		process.WaitForExit();
		return (process.ExitCode, output.Split('\n', StringSplitOptions.RemoveEmptyEntries));
	}
}
