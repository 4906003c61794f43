using System;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the start (Player) on input lines, as a player would, with its own save folder.
public class Start
{
	public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	public string[] Run(params string[] lines)
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
		StringWriter output = new StringWriter();
		Driver.Run(new StringReader(string.Join("\n", lines) + "\n"), output);
		return output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
	}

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
