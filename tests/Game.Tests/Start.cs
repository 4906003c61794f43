using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

// Runs the start (Player) as its own program on input lines, as a player would, with its own save folder.
public class Start
{
	public string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
	public int ExitCode;

	public string[] Run(params string[] lines)
	{
		ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + typeof(Driver).Assembly.Location + "\"")
		{
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
			WorkingDirectory = AppContext.BaseDirectory
		};
		info.Environment["UNITY_PERSISTENT_DATA_PATH"] = DataPath;
		using Process process = Process.Start(info);
		process.StandardInput.Write(string.Join("\n", lines) + "\nquit\n");
		process.StandardInput.Close();
		var error = process.StandardError.ReadToEndAsync();
		string output = process.StandardOutput.ReadToEnd();
		process.WaitForExit();
		ExitCode = process.ExitCode;
		Errors = error.Result;
		return output.Split('\n', StringSplitOptions.RemoveEmptyEntries);
	}

	public string Errors;

	public string Settings => File.ReadAllText(Path.Combine(DataPath, "settings.txt"));

	public static string Find(string[] screen, string kind, string text)
	{
		return screen.LastOrDefault(l => l.StartsWith(kind + " ") && l.EndsWith(" " + text));
	}

	// "click X Y" at the centre of the element last printed with that kind and text
	public static string Click(string[] screen, string kind, string text)
	{
		string line = Find(screen, kind, text);
		Assert.True(line != null, kind + " '" + text + "' is not on the screen:\n" + string.Join("\n", screen));
		int[] rect = line.Split(' ')[1].Split(',').Select(int.Parse).ToArray();
		return "click " + (rect[0] + rect[2] / 2) + " " + (rect[1] + rect[3] / 2);
	}
}
