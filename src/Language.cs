using UnityEngine;
using System.Collections.Generic;
using System.Text;

public enum LanguageCode
{
	EN,
	DE
}

/// <summary>
/// The texts of the game in the chosen language. Each language is a text asset
/// Resources/Languages/&lt;CODE&gt; with one "KEY=text" a line (\n in the text is a line break;
/// empty lines and lines starting with # are skipped). A key the language lacks is taken
/// from English, and a key no language has is shown as it is.
/// </summary>
public static class Language
{
	private const LanguageCode DefaultLanguage = LanguageCode.EN;

	// assets that exist once per language: name -> Resources folder holding one per language code
	private static readonly Dictionary<string, string> AssetFolders = new Dictionary<string, string>()
	{
		{ "Flag", "UI/Flags/" }
	};

	private static LanguageCode Current = DefaultLanguage;
	private static Dictionary<LanguageCode, Dictionary<string, string>> Texts = new Dictionary<LanguageCode, Dictionary<string, string>>();

	public static string Get(string key)
	{
		if(string.IsNullOrEmpty(key))
		{
			return string.Empty;
		}

		string text;
		if(GetTexts(Current).TryGetValue(key, out text))
		{
			return text;
		}
		if(Current != DefaultLanguage && GetTexts(DefaultLanguage).TryGetValue(key, out text))
		{
			return text;
		}
		return key;
	}

	public static LanguageCode CurrentLanguage()
	{
		return Current;
	}

	public static void SwitchLanguage(LanguageCode code)
	{
		Current = code;
		GetTexts(code);
	}

	// takes a code as written in the settings ("EN", "DE"); an unknown code keeps the current language
	public static void SwitchLanguage(string code)
	{
		LanguageCode languageCode;
		if(!string.IsNullOrEmpty(code) && System.Enum.TryParse(code.Trim(), true, out languageCode) && System.Enum.IsDefined(typeof(LanguageCode), languageCode))
		{
			SwitchLanguage(languageCode);
		}
		else
		{
			Debug.LogWarning("Unknown language '" + code + "', keeping " + Current);
		}
	}

	public static Object GetAsset(string name)
	{
		string folder;
		if(!AssetFolders.TryGetValue(name, out folder))
		{
			Debug.LogWarning("No language asset named '" + name + "'");
			return null;
		}
		return Resources.Load(folder + Current.ToString(), typeof(Texture2D));
	}

	private static Dictionary<string, string> GetTexts(LanguageCode code)
	{
		Dictionary<string, string> texts;
		if(!Texts.TryGetValue(code, out texts))
		{
			texts = Load(code);
			Texts[code] = texts;
		}
		return texts;
	}

	private static Dictionary<string, string> Load(LanguageCode code)
	{
		Dictionary<string, string> texts = new Dictionary<string, string>();

		TextAsset asset = Resources.Load("Languages/" + code.ToString()) as TextAsset;
		if(asset == null)
		{
			Debug.LogError("Language file 'Languages/" + code + "' not found");
			return texts;
		}

		foreach(string rawLine in asset.text.Split('\n'))
		{
			string line = rawLine.TrimEnd('\r');
			if(line.Length == 0 || line[0] == '#')
			{
				continue;
			}

			int equals = line.IndexOf('=');
			if(equals <= 0)
			{
				continue;
			}

			texts[line.Substring(0, equals).Trim()] = Unescape(line.Substring(equals + 1));
		}

		return texts;
	}

	private static string Unescape(string text)
	{
		if(text.IndexOf('\\') < 0)
		{
			return text;
		}

		StringBuilder result = new StringBuilder(text.Length);
		for(int i = 0; i < text.Length; i++)
		{
			if(text[i] == '\\' && i + 1 < text.Length)
			{
				i++;
				if(text[i] == 'n')
					result.Append('\n');
				else
					result.Append(text[i]);
			}
			else
			{
				result.Append(text[i]);
			}
		}
		return result.ToString();
	}
}
