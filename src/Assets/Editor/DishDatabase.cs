/*
 * Serializable dish definitions are kept in a list on a ScriptableObject asset. Each dish pairs
 * ingredient states with pot prefabs and holds star-time values.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class DishState
{
    public ItemType Ingredient;
    public GameObject PotPrefab;
}

[System.Serializable]
public class DishData
{
    public string Name;
    public ItemType ItemType;

    public DishState[] States;
    public GameObject EmptyPotPrefab;

	public float TimeNeededFor3Stars;
	public float TimeNeededFor2Stars;
	
	public float CookingTime3Stars;
	public float CookingTime2Stars;
	public float CookingTime1Stars;
}

public class DishDatabase : ScriptableObject
{
    /// <summary>
    /// Starts as an empty list, so a new asset has no dishes rather than a null list.
    /// </summary>
    public List<DishData> Dishes = new List<DishData>();
}
