/*
 * Serializable data for one cooking level: its dish, its fruit count per type and its ordered shot
 * steps.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public class CookingGameLevel
{
	public ItemType Dish = ItemType.CornBread;
	public int NumberOfFruitsPerType = 1;
	public List<CookingGameLevelStep> Steps = new List<CookingGameLevelStep>();
}
