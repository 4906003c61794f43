/*
 * Settings are held in one static dictionary of typed entries that is filled from the file on
 * first use, changed in memory by the setters and written back as a whole by Save. Each getter
 * checks the stored type and parses the text with the invariant culture, falling back to the
 * caller's default when the key is missing, has another type or does not parse. Escape and
 * Unescape keep multi-line strings on a single file line and restore them on load.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

/// <summary>
/// The player's settings and the values handed from one scene to the next, kept in
/// settings.txt under Application.persistentDataPath. Like PlayerPrefs: Set* change the
/// values at once, Save (the options menus, GameState.Quit) writes them to the file.
/// One line a value: "Type Key=Value", with \\, \n and \r escaped in the value.
/// </summary>
public static class Settings
{
	private const string FileName = "settings.txt";

	private enum ValueType
	{
		Int,
		Float,
		String,
		Bool
	}

	private class Entry
	{
		public ValueType Type;
		public string Value;

		public Entry(ValueType type, string value)
		{
			Type = type;
			Value = value;
		}
	}

	private static Dictionary<string, Entry> Values;

	private static string GetFilename()
	{
		return Application.persistentDataPath + "/" + FileName;
	}

	// read from the file on first use when nothing has called Load yet (an Awake before the boot scene's Start)
	private static Dictionary<string, Entry> GetValues()
	{
		if(Values == null)
		{
			Load();
		}
		return Values;
	}

	public static void Load()
	{
		// The dictionary is replaced, so any values set but not saved are dropped; with no file it
		// stays empty.
		Values = new Dictionary<string, Entry>();

		string filename = GetFilename();
		if(!File.Exists(filename))
		{
			return;
		}

		foreach(string line in File.ReadAllLines(filename))
		{
			int space = line.IndexOf(' ');
			int equals = line.IndexOf('=');
			// A line needs a type before its first space and a key of at least one character
			// before its first '='. For "Int Volume=5", space is 3 and equals is 10, so the key is
			// "Volume" and the value is "5".
			if(space <= 0 || equals <= space + 1)
			{
				continue;
			}

			ValueType type;
			// The type word must match a ValueType name. When a key appears twice, the later line
			// wins.
			if(!System.Enum.TryParse(line.Substring(0, space), out type))
			{
				Debug.LogWarning("Settings: unknown type in line '" + line + "'");
				continue;
			}

			string key = line.Substring(space + 1, equals - space - 1);
			Values[key] = new Entry(type, Unescape(line.Substring(equals + 1)));
		}
	}

	public static void Save()
	{
		StringBuilder text = new StringBuilder();
		foreach(KeyValuePair<string, Entry> value in GetValues())
		{
			// The type is written by its enum name, which is what Load parses back.
			text.Append(value.Value.Type).Append(' ').Append(value.Key).Append('=').Append(Escape(value.Value.Value)).Append('\n');
		}

		string filename = GetFilename();
		string directory = Path.GetDirectoryName(filename);
		if(!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
		{
			Directory.CreateDirectory(directory);
		}
		File.WriteAllText(filename, text.ToString());
	}

	public static bool HasKey(string key)
	{
		return GetValues().ContainsKey(key);
	}

	public static void DeleteKey(string key)
	{
		GetValues().Remove(key);
	}

	public static int GetInt(string key, int defaultValue)
	{
		Entry entry;
		int value;
		if(GetValues().TryGetValue(key, out entry) && entry.Type == ValueType.Int
			&& int.TryParse(entry.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
		{
			return value;
		}
		return defaultValue;
	}

	public static float GetFloat(string key, float defaultValue)
	{
		Entry entry;
		float value;
		// Int entries are accepted too, so a value stored with SetInt can be read as a float.
		// GetInt does not accept Float entries.
		if(GetValues().TryGetValue(key, out entry) && (entry.Type == ValueType.Float || entry.Type == ValueType.Int)
			&& float.TryParse(entry.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
		{
			return value;
		}
		return defaultValue;
	}

	public static string GetString(string key, string defaultValue)
	{
		Entry entry;
		if(GetValues().TryGetValue(key, out entry) && entry.Type == ValueType.String)
		{
			return entry.Value;
		}
		return defaultValue;
	}

	public static bool GetBool(string key, bool defaultValue)
	{
		Entry entry;
		bool value;
		if(GetValues().TryGetValue(key, out entry) && entry.Type == ValueType.Bool && bool.TryParse(entry.Value, out value))
		{
			return value;
		}
		return defaultValue;
	}

	public static void SetInt(string key, int value)
	{
		GetValues()[key] = new Entry(ValueType.Int, value.ToString(CultureInfo.InvariantCulture));
	}

	public static void SetFloat(string key, float value)
	{
		// The "R" format with the invariant culture lets GetFloat parse back the same float
		// whatever the system locale.
		GetValues()[key] = new Entry(ValueType.Float, value.ToString("R", CultureInfo.InvariantCulture));
	}

	public static void SetString(string key, string value)
	{
		GetValues()[key] = new Entry(ValueType.String, value ?? string.Empty);
	}

	public static void SetBool(string key, bool value)
	{
		// bool.TryParse ignores case, so GetBool reads these back.
		GetValues()[key] = new Entry(ValueType.Bool, value ? "True" : "False");
	}

	private static string Escape(string value)
	{
		return value.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r");
	}

	private static string Unescape(string value)
	{
		StringBuilder result = new StringBuilder(value.Length);
		for(int i = 0; i < value.Length; i++)
		{
			char c = value[i];
			// A backslash takes the next character: "n" and "r" become line breaks and any other
			// character, such as a second backslash, is kept as it is. A lone backslash at the
			// very end is copied unchanged.
			if(c == '\\' && i + 1 < value.Length)
			{
				i++;
				char next = value[i];
				if(next == 'n')
					result.Append('\n');
				else if(next == 'r')
					result.Append('\r');
				else
					result.Append(next);
			}
			else
			{
				result.Append(c);
			}
		}
		return result.ToString();
	}
}
