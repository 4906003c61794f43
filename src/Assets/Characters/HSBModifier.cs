/*
 * UpdateTexture finds the renderer on this object or a child, keeps its first main texture, runs
 * every pixel through ShiftColor and assigns the result as a new texture. ShiftColor converts each
 * color to HSV, applies the three offsets and converts back. Changed fields take effect only when
 * UpdateTexture runs again.
 */
using UnityEngine;

// Recolors the main texture of its renderer by a hue/saturation/brightness shift
// (Hue in degrees -180..180, Saturation and Brightness in percent -100..100).
public class HSBModifier : MonoBehaviour
{
	public int Hue;
	public int Saturation;
	public int Brightness;

	private Texture2D OriginalTexture;
	private Texture2D ShiftedTexture;

	public void UpdateTexture()
	{
		Renderer target = renderer;
		if (target == null)
		{
			target = GetComponentInChildren<Renderer>();
		}
		if (target == null || target.material == null)
		{
			return;
		}
		// Kept from the first call, so every later call shifts the unshifted source instead of
		// compounding shifts.
		if (OriginalTexture == null)
		{
			OriginalTexture = target.material.mainTexture as Texture2D;
		}
		if (OriginalTexture == null)
		{
			return;
		}

		Color[] pixels = OriginalTexture.GetPixels();
		for (int i = 0; i < pixels.Length; i++)
		{
			pixels[i] = ShiftColor(pixels[i]);
		}
		Texture2D texture = new Texture2D(OriginalTexture.width, OriginalTexture.height);
		texture.SetPixels(pixels);
		texture.Apply();
		if (ShiftedTexture != null)
		{
			// Only the texture this component made is destroyed, never the original one.
			Destroy(ShiftedTexture);
		}
		ShiftedTexture = texture;
		target.material.mainTexture = texture;
	}

	private Color ShiftColor(Color color)
	{
		float max = Mathf.Max(color.r, Mathf.Max(color.g, color.b));
		float min = Mathf.Min(color.r, Mathf.Min(color.g, color.b));
		float delta = max - min;

		float hue = 0f;
		if (delta > 0f)
		{
			if (max == color.r)
				hue = (color.g - color.b) / delta;
			else if (max == color.g)
				hue = 2f + (color.b - color.r) / delta;
			else
				hue = 4f + (color.r - color.g) / delta;
			hue *= 60f;
		}
		float saturation = max > 0f ? delta / max : 0f;
		float value = max;

		// Hue wraps around: 350 shifted by 20 becomes 10.
		hue = Mathf.Repeat(hue + Hue, 360f);
		// Saturation and Brightness scale rather than add: Saturation 50 turns 0.4 into 0.6, and
		// -100 gives 0, which is grey.
		saturation = Mathf.Clamp01(saturation * (1f + Saturation / 100f));
		value = Mathf.Clamp01(value * (1f + Brightness / 100f));

		float chroma = value * saturation;
		float sector = hue / 60f;
		float x = chroma * (1f - Mathf.Abs(Mathf.Repeat(sector, 2f) - 1f));
		float r = 0f, g = 0f, b = 0f;
		if (sector < 1f) { r = chroma; g = x; }
		else if (sector < 2f) { r = x; g = chroma; }
		else if (sector < 3f) { g = chroma; b = x; }
		else if (sector < 4f) { g = x; b = chroma; }
		else if (sector < 5f) { r = x; b = chroma; }
		else { r = chroma; b = x; }
		float m = value - chroma;
		return new Color(r + m, g + m, b + m, color.a);
	}
}
