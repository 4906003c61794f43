/*
 * A quest that is met only when every object tagged Plant has soil fertility at or above the
 * threshold, so a scene with no plants counts as met. The description is a key translated through
 * Language.Get.
 */
using UnityEngine;

public class PlantsFertilizedQuest : BaseQuest
{
	private string Description;
	private float Threshold;
	
	public PlantsFertilizedQuest(string description, float threshold, bool cacheResult)
		: base(cacheResult)
	{
		Description = description;
		Threshold = threshold;
	}
	
	protected override bool GetIsConditionMet()
	{
		// plants may not be fully set up while a saved game is being loaded
		if (GameState.IsDeserializing)
		{
			return false;
		}
		
		GameObject[] plants = GameObject.FindGameObjectsWithTag("Plant");
		foreach (GameObject plantGo in plants)
		{
			NormalPlant normalPlant = plantGo.GetComponent<NormalPlant>();
			Soil soil = normalPlant.GetSoil();
			
			// A single plant below the threshold fails the quest, while a fertility equal to it
			// passes.
			if (soil.GetFertility() < Threshold)
			{
				return false;
			}
		}
		return true;
	}
	
	public override string GetDescription()
	{
		return Language.Get(Description);
	}
}
