/*
 * Turns the object once per day around the vertical axis, shifted by ProgressOffset, and sets its
 * tilt from a curve over the day.
 */
using UnityEngine;

public class DaylightRotator : MonoBehaviour
{
	public float ProgressOffset;
	public AnimationCurve Angle;

	// Update is called once per frame
	void Update ()
	{
		UpdateRotation();
		UpdateAngle();
	}

	public void UpdateRotation()
	{
		// Example: offset 0.25 at progress 0.9 wraps to 0.15, which gives 54 degrees.
		transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, 360f * Mathf.Repeat(Control.GetDaycycle().GetProgress() + ProgressOffset, 1f), transform.rotation.eulerAngles.z);
	}

	public void UpdateAngle()
	{
		Vector3 angle = transform.localRotation.eulerAngles;
		angle.x = Angle.Evaluate(Control.GetDaycycle().GetProgress());
		transform.localRotation = Quaternion.Euler(angle);
	}
}
