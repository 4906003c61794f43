using UnityEngine;

// What grows on a soil. The order matches the seeds: a plant's seed (and harvest) is ItemType 2100 + (int)PlantType.
public enum PlantType
{
	Corn,
	Tomato,
	Wheat,
	Carrot,
	SugarBeet,
	Potato,
	Grape,
	Pumpkin,
	Gras,
	Salad
}
