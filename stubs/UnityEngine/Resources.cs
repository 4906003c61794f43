// Stand-in for the Unity engine (not Unity's code): Resources.Load (prefabs the host registers, text files shipped with the game, blank placeholders) and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		string m_Text;
		byte[] m_Bytes;

		public TextAsset() : this("")
		{
		}

		public TextAsset(string text)
		{
			m_Text = text ?? "";
			m_Bytes = Encoding.UTF8.GetBytes(m_Text);
		}

		internal TextAsset(byte[] bytes)
		{
			m_Bytes = bytes;
			m_Text = Encoding.UTF8.GetString(bytes);
			if (m_Text.Length > 0 && m_Text[0] == '\uFEFF')
				m_Text = m_Text.Substring(1);
		}

		public string text
		{
			get { return m_Text; }
		}

		public override string ToString()
		{
			return m_Text;
		}
	}

	public static class Resources
	{
		/// <summary>
		/// Only these four extensions are looked for when loading text. Unity imports more file
		/// types as TextAsset, such as .csv, .html and .yaml.
		/// </summary>
		static readonly string[] s_TextExtensions = { ".txt", ".xml", ".bytes", ".json" };

		internal static readonly Dictionary<string, Func<Object>> s_Factories = new Dictionary<string, Func<Object>>();
		internal static readonly List<KeyValuePair<string, Type>> s_TypePrefixes = new List<KeyValuePair<string, Type>>();
		static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();
		static readonly Dictionary<string, Object> s_Placeholders = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null)
				return null;
			Type type = systemTypeInstance ?? typeof(Object);
			string key = Normalize(path);

			string registered = FindRegistered(key);
			if (registered != null)
			{
				Object obj = LoadRegistered(registered);
				if (!Object.IsAlive(obj))
					return null;
				if (type.IsInstanceOfType(obj))
					return obj;
				GameObject go = obj as GameObject;
				if ((object)go != null && typeof(Component).IsAssignableFrom(type))
					return go.GetComponent(type);
				return null;
			}

			if (type == typeof(Object) || type == typeof(TextAsset))
			{
				TextAsset text = LoadText(key);
				if ((object)text != null)
					return text;
			}

			// Here a typed request with no registered object and no text file still gets a cached
			// blank object, of the longest matching prefix type when that fits, else of the
			// requested type. Only an untyped request with no prefix match, or a type that cannot
			// be built, gives null. Unity returns null for any path that holds no asset.
			Type prefixType = FindPrefixType(key);
			if (type == typeof(Object))
				return prefixType == null ? null : Placeholder(key, prefixType);
			if (prefixType != null && type.IsAssignableFrom(prefixType))
				return Placeholder(key, prefixType);
			return Placeholder(key, type);
		}

		static string Normalize(string path)
		{
			return path.Replace('\\', '/').Trim('/');
		}

		static string FindRegistered(string key)
		{
			if (s_Factories.ContainsKey(key))
				return key;
			// A registered path is also found when the request carries a file extension, which is
			// then dropped. Unity expects paths without extensions and gives null for one that has
			// an extension.
			string noExt = Path.ChangeExtension(key, null);
			if (noExt != key && s_Factories.ContainsKey(noExt))
				return noExt;
			return null;
		}

		// The factory runs once, in prefab scope: what it makes is a template, outside any scene.
		static Object LoadRegistered(string key)
		{
			Object obj;
			if (s_Loaded.TryGetValue(key, out obj) && Object.IsAlive(obj))
				return obj;
			Engine.s_PrefabScope++;
			try
			{
				obj = s_Factories[key]();
			}
			catch (Exception e)
			{
				Engine.ReportException("resource " + key, e);
				obj = null;
			}
			finally
			{
				Engine.s_PrefabScope--;
			}
			s_Loaded[key] = obj;
			return obj;
		}

		static TextAsset LoadText(string key)
		{
			Object cached;
			if (s_Loaded.TryGetValue("text:" + key, out cached) && Object.IsAlive(cached))
				return (TextAsset)cached;
			string basePath = Path.Combine(AppContext.BaseDirectory, "Resources", key);
			foreach (string ext in s_TextExtensions)
			{
				string file = basePath + ext;
				if (!File.Exists(file))
					continue;
				TextAsset asset = new TextAsset(File.ReadAllBytes(file));
				asset.name = LastPart(key);
				s_Loaded["text:" + key] = asset;
				return asset;
			}
			return null;
		}

		static Type FindPrefixType(string key)
		{
			Type best = null;
			int bestLength = -1;
			foreach (KeyValuePair<string, Type> p in s_TypePrefixes)
			{
				if (key.StartsWith(p.Key, StringComparison.Ordinal) && p.Key.Length > bestLength)
				{
					best = p.Value;
					bestLength = p.Key.Length;
				}
			}
			return best;
		}

		static string LastPart(string key)
		{
			int slash = key.LastIndexOf('/');
			return slash < 0 ? key : key.Substring(slash + 1);
		}

		// A cached blank object of the type, named after the path's last part.
		static Object Placeholder(string key, Type type)
		{
			if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract)
				return null;
			string cacheKey = type.FullName + ":" + key;
			Object obj;
			if (s_Placeholders.TryGetValue(cacheKey, out obj) && Object.IsAlive(obj))
				return obj;
			string name = LastPart(key);
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				Engine.s_PrefabScope++;
				try
				{
					GameObject go = new GameObject(name);
					obj = type == typeof(GameObject) ? (Object)go : go.AddComponent(type);
				}
				finally
				{
					Engine.s_PrefabScope--;
				}
			}
			else if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				obj = ScriptableObject.CreateInstance(type);
				obj.name = name;
			}
			else
			{
				obj = CreateBlank(type);
				if ((object)obj == null)
					return null;
				obj.name = name;
			}
			s_Placeholders[cacheKey] = obj;
			return obj;
		}

		// Uses the parameterless constructor, else the one with the fewest parameters (numbers 1, other values default).
		internal static Object CreateBlank(Type type)
		{
			ConstructorInfo best = null;
			foreach (ConstructorInfo c in type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (best == null || c.GetParameters().Length < best.GetParameters().Length)
					best = c;
			if (best == null)
				return null;
			ParameterInfo[] ps = best.GetParameters();
			object[] args = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++)
			{
				Type pt = ps[i].ParameterType;
				if (pt == typeof(int) || pt == typeof(float) || pt == typeof(double) || pt == typeof(long))
					args[i] = Convert.ChangeType(1, pt);
				else if (pt == typeof(string))
					args[i] = "";
				else if (pt.IsValueType)
					args[i] = Activator.CreateInstance(pt);
				else
					args[i] = null;
			}
			try
			{
				return (Object)best.Invoke(args);
			}
			catch (TargetInvocationException e)
			{
				Engine.ReportException("placeholder " + type.Name, e.InnerException ?? e);
				return null;
			}
		}

		internal static void ResetAll()
		{
			s_Factories.Clear();
			s_TypePrefixes.Clear();
			s_Loaded.Clear();
			s_Placeholders.Clear();
		}
	}
}
