// Stand-in for the Unity engine (not Unity's code): Texture and Texture2D with a real pixel array (nothing is uploaded or drawn).
using System;

namespace UnityEngine
{
	public enum TextureFormat
	{
		ARGB32 = 5
	}

	public class Texture : Object
	{
		protected int m_Width;
		protected int m_Height;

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

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
			m_Pixels[y * m_Width + x] = color;
		}

		// Rows from the bottom up, like Unity.
		public Color[] GetPixels()
		{
			return (Color[])m_Pixels.Clone();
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
	}
}
