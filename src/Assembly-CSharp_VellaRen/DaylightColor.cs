/*
 * Tints the attached light each frame by blending between keyed colors by the day position, with
 * Timings as ascending key points that match Colors index for index.
 */
using UnityEngine;

public class DaylightColor : MonoBehaviour
{
	public Color[] Colors;
	public float[] Timings;

	Light Light;

	// Update is called once per frame
	void Update ()
	{
		UpdateColor();
	}
	
	public void UpdateColor()
	{
		if (Light == null)
			Light = GetComponent<Light>();
		float factor = 0f;
		for (int i = 0; i < Timings.Length; i++)
		{
			if (Timings[i] > Control.GetDaycycle().GetProgress())
			{
				// Example: timings 0 and 0.5 with progress 0.25 give factor 0.5 between colors 0
				// and 1.
				factor = (Control.GetDaycycle().GetProgress() - Timings[i - 1]) / (Timings[i] - Timings[i - 1]);
				Light.color = Color.Lerp(Colors[i-1], Colors[i], factor);
				return;
			}
		}
		//After last check:
		factor = (Control.GetDaycycle().GetProgress() - Timings[Timings.Length - 1]) / (1f - Timings[Timings.Length - 1]);
		Light.color = Color.Lerp(Colors[Colors.Length - 1], Colors[0], factor);
	}
}
