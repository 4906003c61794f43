// Stand-in for the Unity engine (not Unity's code): Texture and Texture2D with a real pixel array (nothing is uploaded or drawn).
using System;

namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		RGB565 = 7,
		DXT1 = 10,
		DXT5 = 12
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1
	}

	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2
	}

	public class Texture : Object
	{
		protected int m_Width;
		protected int m_Height;

		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
		public FilterMode filterMode = FilterMode.Bilinear;
		public int anisoLevel = 1;

		public virtual int width { get { return m_Width; } }

		public virtual int height { get { return m_Height; } }
	}

	public sealed class Texture2D : Texture
	{
		// Size of a blank placeholder texture (art that is not shipped).
		internal const int PlaceholderSize = 64;

		Color[] m_Pixels;
		TextureFormat m_Format;
		bool m_MipChain;

		internal Texture2D() : this(PlaceholderSize, PlaceholderSize)
		{
		}

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			if (width < 0 || height < 0) throw new ArgumentException("Texture2D size must not be negative");
			m_Width = width;
			m_Height = height;
			m_Format = format;
			m_MipChain = mipmap;
			m_Pixels = NewPixels(width, height);
		}

		// A new texture is filled with opaque mid grey.
		static Color[] NewPixels(int width, int height)
		{
			Color[] pixels = new Color[width * height];
			Color grey = new Color(0.804f, 0.804f, 0.804f, 1f);
			for (int i = 0; i < pixels.Length; i++) pixels[i] = grey;
			return pixels;
		}

		public TextureFormat format { get { return m_Format; } }

		public int mipmapCount
		{
			get
			{
				if (!m_MipChain) return 1;
				int count = 1;
				int size = Math.Max(m_Width, m_Height);
				while (size > 1)
				{
					size >>= 1;
					count++;
				}
				return count;
			}
		}

		int Index(int x, int y)
		{
			if (m_Width == 0 || m_Height == 0) return -1;
			if (wrapMode == TextureWrapMode.Clamp)
			{
				x = Mathf.Clamp(x, 0, m_Width - 1);
				y = Mathf.Clamp(y, 0, m_Height - 1);
			}
			else
			{
				x = ((x % m_Width) + m_Width) % m_Width;
				y = ((y % m_Height) + m_Height) % m_Height;
			}
			return y * m_Width + x;
		}

		public Color GetPixel(int x, int y)
		{
			int i = Index(x, y);
			return i < 0 ? Color.clear : m_Pixels[i];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
			m_Pixels[y * m_Width + x] = color;
		}

		public Color GetPixelBilinear(float u, float v)
		{
			float fx = u * m_Width - 0.5f;
			float fy = v * m_Height - 0.5f;
			int x0 = Mathf.FloorToInt(fx);
			int y0 = Mathf.FloorToInt(fy);
			float tx = fx - x0;
			float ty = fy - y0;
			Color bottom = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
			Color top = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
			return Color.Lerp(bottom, top, ty);
		}

		// Rows from the bottom up, like Unity.
		public Color[] GetPixels()
		{
			return (Color[])m_Pixels.Clone();
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > m_Width || y + blockHeight > m_Height)
				throw new ArgumentException("Texture rectangle is out of bounds");
			Color[] block = new Color[blockWidth * blockHeight];
			for (int row = 0; row < blockHeight; row++)
			{
				Array.Copy(m_Pixels, (y + row) * m_Width + x, block, row * blockWidth, blockWidth);
			}
			return block;
		}

		public void SetPixels(Color[] colors)
		{
			SetPixels(0, 0, m_Width, m_Height, colors);
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			if (colors == null || colors.Length < blockWidth * blockHeight)
				throw new ArgumentException("SetPixels: array size does not match the rectangle");
			if (x < 0 || y < 0 || x + blockWidth > m_Width || y + blockHeight > m_Height)
				throw new ArgumentException("Texture rectangle is out of bounds");
			for (int row = 0; row < blockHeight; row++)
			{
				Array.Copy(colors, row * blockWidth, m_Pixels, (y + row) * m_Width + x, blockWidth);
			}
		}

		public Color32[] GetPixels32()
		{
			Color32[] result = new Color32[m_Pixels.Length];
			for (int i = 0; i < m_Pixels.Length; i++) result[i] = m_Pixels[i];
			return result;
		}

		public void SetPixels32(Color32[] colors)
		{
			if (colors == null || colors.Length < m_Pixels.Length)
				throw new ArgumentException("SetPixels32: array size does not match the texture");
			for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = colors[i];
		}

		// Nothing to upload: the pixel array is the texture. Counted so the host can see it was applied.
		internal int HostApplyCount;

		public void Apply()
		{
			Apply(true);
		}

		public void Apply(bool updateMipmaps)
		{
			HostApplyCount++;
		}

		// Like Unity, resizing drops the old pixels.
		public bool Resize(int width, int height)
		{
			return Resize(width, height, m_Format, m_MipChain);
		}

		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
		{
			if (width < 0 || height < 0) return false;
			m_Width = width;
			m_Height = height;
			m_Format = format;
			m_MipChain = hasMipMap;
			m_Pixels = NewPixels(width, height);
			return true;
		}
	}
}
