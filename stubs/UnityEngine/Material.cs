// Stand-in for the Unity engine (not Unity's code): Material and Shader. They hold the values set on them and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Shader.Find hands out one shared Shader per name from a static table. A Material keeps
	/// per-property dictionaries, which its copy constructor duplicates, and its renderQueue falls
	/// back to its shader's.
	/// </summary>
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		static readonly Dictionary<string, float> s_GlobalFloats = new Dictionary<string, float>();

		/// <summary>
		/// Every shader gets 2000 here, whatever its name. In Unity a shader's renderQueue is
		/// read-only and comes from the shader itself.
		/// </summary>
		public int renderQueue = 2000;

		Shader()
		{
		}

		// Every shader name is known: the same name gives the same Shader.
		public static Shader Find(string name)
		{
			if (name == null) return null;
			Shader shader;
			if (!s_Shaders.TryGetValue(name, out shader) || shader == null)
			{
				shader = new Shader();
				shader.name = name;
				s_Shaders[name] = shader;
			}
			return shader;
		}

		public static void SetGlobalFloat(string propertyName, float value)
		{
			s_GlobalFloats[propertyName] = value;
		}
	}

	public class Material : Object
	{
		Shader m_Shader;
		int m_RenderQueue = -1;
		Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
		Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();

		// The renderer that made this copy through Renderer.material (Renderer only copies materials it does not own).
		internal Renderer HostOwner;

		// A blank material (placeholder art): diffuse, white.
		internal Material() : this(Shader.Find("Diffuse"))
		{
			name = "Default-Diffuse";
		}

		public Material(Shader shader)
		{
			m_Shader = shader;
			m_Colors["_Color"] = Color.white;
		}

		public Material(Material source)
		{
			name = source.name;
			m_Shader = source.m_Shader;
			m_RenderQueue = source.m_RenderQueue;
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
			m_Floats = new Dictionary<string, float>(source.m_Floats);
			m_Vectors = new Dictionary<string, Vector4>(source.m_Vectors);
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
			m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
			m_Scales = new Dictionary<string, Vector2>(source.m_Scales);
		}

		public Shader shader
		{
			get { return m_Shader; }
			set { m_Shader = value; }
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Vector2 mainTextureOffset
		{
			get { return GetTextureOffset("_MainTex"); }
			set { SetTextureOffset("_MainTex", value); }
		}

		public Vector2 mainTextureScale
		{
			get { return GetTextureScale("_MainTex"); }
			set { SetTextureScale("_MainTex", value); }
		}

		// -1 until set: then the shader's queue is used.
		public int renderQueue
		{
			get { return m_RenderQueue >= 0 ? m_RenderQueue : (m_Shader != null ? m_Shader.renderQueue : 2000); }
			set { m_RenderQueue = value; }
		}

		public void SetColor(string propertyName, Color color) { m_Colors[propertyName] = color; }

		public Color GetColor(string propertyName)
		{
			Color c;
			return m_Colors.TryGetValue(propertyName, out c) ? c : new Color(0f, 0f, 0f, 0f);
		}

		public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }

		public void SetTexture(string propertyName, Texture texture) { m_Textures[propertyName] = texture; }

		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return m_Textures.TryGetValue(propertyName, out t) ? t : null;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset) { m_Offsets[propertyName] = offset; }

		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 v;
			return m_Offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
		}

		public void SetTextureScale(string propertyName, Vector2 scale) { m_Scales[propertyName] = scale; }

		public Vector2 GetTextureScale(string propertyName)
		{
			Vector2 v;
			return m_Scales.TryGetValue(propertyName, out v) ? v : Vector2.one;
		}
	}
}
