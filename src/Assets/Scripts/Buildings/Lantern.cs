/*
 * Switches the lantern objects to NightTexture and turns Light on while day-cycle progress is
 * strictly between 0.61 and 0.95, and back to DayTexture with Light off otherwise.
 */
using UnityEngine;


public class Lantern : MonoBehaviour
{
	public Material DayTexture;
	public Material NightTexture;
	public Light Light;
	
	public GameObject[] Laterns;
	
	private bool IsNight = false;

	// Update is called once per frame
	void Update()
	{
		// if night
		if (Control.GetDaycycle().GetProgress() > 0.61f && Control.GetDaycycle().GetProgress() < 0.95f)
		{
			// IsNight limits the material swap to the frame where the range is entered or left.
			if (!IsNight)
			{
				SwitchToNight();
			}	
		}
		else
		{
			if (IsNight)
			{
				SwitchToDay();
			}
		}
	}
	
	private void SwitchToNight()
	{
		IsNight = true;
		
		foreach (GameObject lantern in Laterns)
		{
			lantern.renderer.material = NightTexture;
		}
		
		Light.enabled = true;
	}
	
	private void SwitchToDay()
	{
		IsNight = false;
		
		foreach (GameObject lantern in Laterns)
		{
			lantern.renderer.material = DayTexture;
		}
		
		Light.enabled = false;
	}
}
