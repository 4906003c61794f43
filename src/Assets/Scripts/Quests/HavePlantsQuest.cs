/*
 * Quest condition met when the scene holds at least Amount objects tagged Plant whose
 * NormalPlantData matches PlantType, optionally counting only fully grown ones; the description
 * shows that count against Amount.
 */
using UnityEngine;

public class HavePlantsQuest: BaseQuest
{
    string Description;

	bool FullGrown;

	PlantType PlantType;

	int Amount;

	int Counter;

	public HavePlantsQuest(string description, PlantType plantType, int amount, bool fullGrown, bool cacheResult)
        :base(cacheResult)
    {
		Description = description;
		PlantType = plantType;
		Amount = amount;
		FullGrown = fullGrown;
    }

    protected override bool GetIsConditionMet()
    {
		GameObject[] objects = GameObject.FindGameObjectsWithTag("Plant");

		// Reset on every check so plants removed since the last check stop counting.
		Counter = 0;

		foreach (GameObject plantObject in objects)
		{
			NormalPlantData plant = plantObject.GetComponent<NormalPlantData>();

			if (plant != null && plant.Type == PlantType)
			{
				if (FullGrown)
				{
					NormalPlant live = plantObject.GetComponent<NormalPlant>();

					if (live.IsFullyGrown())
					{
						Counter++;
					}
				}
				else
				{
					Counter++;
				}
			}
		}

        return (Counter >= Amount);
    }

    public override string GetDescription()
    {
		return Language.Get(Description) + " (" + Counter + "/" + Amount + ")";
    }
}
