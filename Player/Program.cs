// The start: does the host's part of Unity's player. It registers the scenes and prefabs, loads the boot
// scene and runs frames on the device input read from standard input (see README.md).
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		return Driver.Run(Console.In, Console.Out);
	}
}

public static class Driver
{
	public static int Run(TextReader input, TextWriter output)
	{
		Host.Reset();
		Scenes.Register();
		Host.LoadScene(Scenes.Boot);
		Host.Frame();
		string line;
		while(!Host.QuitRequested && (line = input.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if(words.Length == 0 || words[0].StartsWith("#"))
				continue;
			string rest = words.Length > 1 ? words[1] : string.Empty;
			switch(words[0])
			{
				case "frames":
					for(int i = int.Parse(rest); i > 0 && !Host.QuitRequested; i--)
						Host.Frame();
					break;
				case "click":
					Click(rest, 0);
					break;
				case "rclick":
					Click(rest, 1);
					break;
				case "move":
					MoveTo(rest);
					Host.Frame();
					break;
				case "press":
				case "release":
					Input.HostButton(0, words[0] == "press");
					Host.Frame();
					break;
				case "key":
					string[] chord = rest.Split('+');
					for(int i = 0; i < chord.Length; i++)
						Input.HostKey((KeyCode)Enum.Parse(typeof(KeyCode), chord[i], true), i < chord.Length - 1);
					Host.Frame();
					break;
				case "type":
					Input.HostType(rest);
					Host.Frame();
					break;
				case "screen":
					foreach(string drawn in GUI.HostDrawnLines())
						output.WriteLine(drawn);
					foreach(string text in Scenes.VisibleTexts())
						output.WriteLine(text);
					foreach(string thing in Scenes.VisibleObjects())
						output.WriteLine(thing);
					output.WriteLine("resolution " + Screen.width + "x" + Screen.height + (Screen.fullScreen ? " fullscreen" : " windowed"));
					output.WriteLine("scene " + Application.loadedLevelName);
					break;
				case "quit":
					return 0;
				default:
					output.WriteLine("unknown command: " + words[0]);
					break;
			}
			output.Flush();
		}
		return 0;
	}

	private static void MoveTo(string position)
	{
		string[] xy = position.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		Input.HostMove(float.Parse(xy[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(xy[1], System.Globalization.CultureInfo.InvariantCulture));
	}

	// the mouse moves there in one frame, the button goes down in the next and up in the one after; one more
	// frame shows what the click did
	private static void Click(string position, int button)
	{
		MoveTo(position);
		Host.Frame();
		Input.HostButton(button, true);
		Host.Frame();
		Input.HostButton(button, false);
		Host.Frame();
		Host.Frame();
	}
}
