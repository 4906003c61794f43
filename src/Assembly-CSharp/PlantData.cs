/*
 * Component that holds a plant kind's settings: prefabs for growing and grown stages, grow times,
 * whether it can be harvested, humidity and fertility loss modifiers, and the tint used when
 * withered. FillValues copies these settings from another instance.
 */
using System;
using UnityEngine;

public class NormalPlantData : MonoBehaviour
{
	public string PlantName;

	public GameObject[] GrowingPlantStates;

	public GameObject[] GrownPlantStates;

	public float InitialGrowTime;

	public float GrowTimeAfterHarvest;

	public PlantType Type;

	public bool CanBeHarvested;

	public float HumidityLossModifier;

	public float FertilityLossModifier;

	public Color WitheredColor;

	public NormalPlantData()
	{
		// The default withered tint is an opaque grey.
		this.WitheredColor = new Color(0.5882353f, 0.5882353f, 0.5882353f, 1f);
	}

	/// <summary>
	/// Copies every setting except PlantName. The two state arrays are shared by reference, not
	/// cloned.
	/// </summary>
	public void FillValues(NormalPlantData other)
	{
		this.GrowingPlantStates = other.GrowingPlantStates;
		this.GrownPlantStates = other.GrownPlantStates;
		this.InitialGrowTime = other.InitialGrowTime;
		this.GrowTimeAfterHarvest = other.GrowTimeAfterHarvest;
		this.CanBeHarvested = other.CanBeHarvested;
		this.Type = other.Type;
		this.HumidityLossModifier = other.HumidityLossModifier;
		this.FertilityLossModifier = other.FertilityLossModifier;
		this.WitheredColor = other.WitheredColor;
	}
}
