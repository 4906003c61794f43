using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Tests that run the start in this process share the engine's static state, and starting programs beside them
// may hang: the tests run one after the other.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the start (Player) as its own program on input lines, as a player would, with its own save folder.
public class Start
{
	/// <summary>
	/// Each Start has its own new folder, so runs share savegames only through an explicitly shared
	/// DataPath.
	/// </summary>
	public string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
	public int ExitCode;

	public string[] Run(params string[] lines)
	{
		return Play(lines);
	}

	// The start as its own program, played as a player would: a line "@kind text" looks at the screen first and
	// clicks the element drawn with that kind and text. The game's callbacks must run without faults.
	public string[] Play(params IEnumerable<string>[] lines)
	{
		ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + typeof(Driver).Assembly.Location + "\"")
		{
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
			WorkingDirectory = AppContext.BaseDirectory
		};
		info.Environment["UNITY_PERSISTENT_DATA_PATH"] = DataPath;
		using Process process = Process.Start(info);
		// Standard error is read all along, so that a full error pipe cannot stall the program.
		var errors = process.StandardError.ReadToEndAsync();
		List<string> output = new List<string>();
		int screens = 0;
		foreach(string line in lines.SelectMany(l => l))
		{
			string send = line;
			if(line.StartsWith("@"))
			{
				// read what was printed so far, then the screen asked for now
				process.StandardInput.WriteLine("screen");
				process.StandardInput.Flush();
				List<string> screen = new List<string>();
				for(int seen = 0; seen <= screens;)
				{
					string printed = process.StandardOutput.ReadLine();
					if(printed == null)
						Assert.Fail("the start ended early:\n" + string.Join("\n", output) + errors.Result);
					if(seen < screens)
						output.Add(printed);
					else
						screen.Add(printed);
					if(printed.StartsWith("scene "))
						seen++;
				}
				// All screens asked for so far have now been read.
				screens = 0;
				string[] words = line.Substring(1).Split(' ', 2);
				// The click, not the "@" line, is sent to the start.
				send = Click(screen.ToArray(), words[0], words[1]);
			}
			else if(line == "screen")
				screens++;
			process.StandardInput.WriteLine(send);
		}
		process.StandardInput.WriteLine("quit");
		process.StandardInput.Close();
		// The rest of the output is read while waiting, since a full output pipe could keep the
		// program from ending.
		var rest = process.StandardOutput.ReadToEndAsync();
		// Five minutes; Kill(true) also ends programs it started.
		if(!process.WaitForExit(300000))
		{
			process.Kill(true);
			Assert.Fail("the start did not end");
		}
		output.AddRange(rest.Result.Split('\n', StringSplitOptions.RemoveEmptyEntries));
		ExitCode = process.ExitCode;
		Errors = errors.Result;
		// Any "Exception in" on standard error fails the test, even if the run itself ended.
		Assert.DoesNotContain("Exception in", Errors);
		return output.ToArray();
	}

	public string File(string name) => Path.Combine(DataPath, "SaveGames", name + ".xml");

	public string Errors;

	// Input lines made when the start reads them: like a player, a line can look at what the game shows now.
	private class LiveLines : TextReader
	{
		private readonly Queue<Func<string>> Lines;

		public LiveLines(IEnumerable<Func<string>> lines)
		{
			Lines = new Queue<Func<string>>(lines);
		}

		public override string ReadLine()
		{
			// Null once the lines run out, as at the end of input.
			return Lines.Count > 0 ? Lines.Dequeue()() : null;
		}
	}

	// runs the start in this process, so that the game can be looked at during and after the run; lines are
	// strings, functions made when read, or lists of them; the game's callbacks must run without faults
	public string[] Here(params object[] lines)
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
		// A fixed seed, and a clock reset below, make runs in this process repeatable.
		UnityEngine.Random.seed = 3;
		// a start is a new program: the game's clock (GameState.Time, which a new game never resets) starts at 0 as in a new process
		foreach(string clock in new[] { "GameTime", "LastEngineTime" })
			typeof(GameState).GetField(clock, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, 0f);
		// a start in its own process begins with the developer mode off (its key chord switches it on and off)
		GameState.DeveloperMode = false;
		StringWriter output = new StringWriter();
		StringWriter errors = new StringWriter();
		TextWriter stderr = Console.Error;
		Console.SetError(errors);
		try
		{
			Driver.Run(new LiveLines(Flatten(lines)), output);
		}
		finally
		{
			// The console's error writer is restored even if the run throws.
			Console.SetError(stderr);
		}
		Assert.DoesNotContain("Exception in", errors.ToString());
		return output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
	}

	private static IEnumerable<Func<string>> Flatten(object line)
	{
		// A string is a list of chars, so it is kept whole as one line.
		if(line is System.Collections.IEnumerable list && !(line is string))
			return list.Cast<object>().SelectMany(Flatten);
		// Any other value is cast to string only when the line is read.
		return new[] { line as Func<string> ?? (() => (string)line) };
	}

	// a click on what the last frame drew
	public static Func<string> On(string kind, string text)
	{
		return () => Click(GUI.HostDrawnLines().Concat(Scenes.VisibleObjects()).ToArray(), kind, text);
	}

	// looks at the game at this point of the run
	public static Func<string> Look(Action look)
	{
		return () => { look(); return "#"; };
	}

	public string Settings => System.IO.File.ReadAllText(Path.Combine(DataPath, "settings.txt"));

	public static string Find(string[] screen, string kind, string text)
	{
		// The last matching line wins. The text is the line's end, after a space, so "" matches a
		// line ending in a space.
		return screen.LastOrDefault(l => l.StartsWith(kind + " ") && l.EndsWith(" " + text));
	}

	// "click X Y" at the centre of the element last printed with that kind and text (an object's line gives its centre)
	public static string Click(string[] screen, string kind, string text)
	{
		string line = Find(screen, kind, text);
		Assert.True(line != null, kind + " '" + text + "' is not on the screen:\n" + string.Join("\n", screen));
		// The second word is "x,y", an object's centre, or "x,y,w,h"; e.g. 100,200,80,30 gives
		// "click 140 215".
		int[] rect = line.Split(' ')[1].Split(',').Select(int.Parse).ToArray();
		return rect.Length == 2 ? "click " + rect[0] + " " + rect[1] : "click " + (rect[0] + rect[2] / 2) + " " + (rect[1] + rect[3] / 2);
	}
}
