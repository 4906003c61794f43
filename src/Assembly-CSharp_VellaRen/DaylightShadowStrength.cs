/*
 * Sets the attached light's shadow strength each frame from a curve sampled at the day position,
 * and looks up the light only once.
 */
using UnityEngine;

public class DaylightShadowStrength : MonoBehaviour
{
	public AnimationCurve ShadowStrength;

	Light Light;

	// Update is called once per frame
	void Update ()
	{
		UpdateShadowStrength();
	}

	public void UpdateShadowStrength()
	{
		if (Light == null)
			Light = GetComponent<Light>();
		Light.shadowStrength = ShadowStrength.Evaluate(Control.GetDaycycle().GetProgress());
	}
}
