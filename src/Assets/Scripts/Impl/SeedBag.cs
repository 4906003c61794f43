/*
 * While not held, a seed bag lying on soil is moved to the nearest patch without soil. The first
 * check comes after 4 s, then repeats at a random 4–7 s interval chosen once in Start.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class SeedBag : MonoBehaviour {
	
	
	void Start()
	{
		HandHeld = GetComponent<HandHeldObject>();

		InvokeRepeating("CheckForSoil", 4, UnityEngine.Random.Range(4.0f, 7.0f));

	}
	
	HandHeldObject HandHeld;

	void CheckForSoil()
	{
		if(!HandHeld.IsPickedUp())
		{
			if(Control.GetTerrain().HasSoil(transform.position))
			{
				transform.position = FarmTerrain.FindNearestPatchWithoutSoil(transform.position);
			}
		}
	}
}
