/*
 * Counts as met when no fertilizer object has been set, or when the Collectable amount on the
 * object set through SetFertilizer is below 9.
 */
using UnityEngine;

public class UseFertilizerQuest : BaseQuest
{
	private string Description;
	private GameObject Fertilizer;
	
	public UseFertilizerQuest(string description, bool cacheResult)
		: base(cacheResult)
	{
		Description = description;
	}
	
	public void SetFertilizer(GameObject fertilizer)
	{
		this.Fertilizer = fertilizer;
	}
	
	protected override bool GetIsConditionMet()
	{
		// An Amount of 8 meets the condition and an Amount of 9 does not.
		return Fertilizer == null || Fertilizer.GetComponent<Collectable>().Amount < 9;
	}
	
	public override string GetDescription()
	{
		return Language.Get(Description);
	}
}
