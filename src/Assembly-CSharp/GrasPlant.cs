/*
 * Grass plant that adds nothing to NormalPlant's behaviour.
 */
using UnityEngine;

public class GrasPlant : NormalPlant
{
	public GrasPlant()
	{
	}
}
