// Stand-in for the Unity engine (not Unity's code): PlayerPrefs, kept in <persistentDataPath>/PlayerPrefs.txt (read on first use, written by Save).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
		}

		// One entry a line: type letter (i, f, s), tab, key, tab, value; tabs, newlines and backslashes escaped.
		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values != null)
					return s_Values;
				s_Values = new Dictionary<string, object>();
				string file = FilePath;
				if (!File.Exists(file))
					return s_Values;
				foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
				{
					string[] parts = line.Split('\t');
					if (parts.Length != 3)
						continue;
					string key = Unescape(parts[1]);
					string value = Unescape(parts[2]);
					switch (parts[0])
					{
						case "i":
							int i;
							if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
								s_Values[key] = i;
							break;
						case "f":
							float f;
							if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
								s_Values[key] = f;
							break;
						case "s":
							s_Values[key] = value;
							break;
					}
				}
				return s_Values;
			}
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				}
				else
					sb.Append(c);
			}
			return sb.ToString();
		}

		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in Values)
			{
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string value = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(value)).Append('\n');
			}
			File.WriteAllText(FilePath, sb.ToString(), new UTF8Encoding(false));
		}

		// Forgets what was read, so the next use reads the file again.
		internal static void ResetCache()
		{
			s_Values = null;
		}
	}
}
