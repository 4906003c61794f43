/*
 * Serializable keyframes keyed by a dish count, holding either per-entry percentages with a dish,
 * or one number.
 */
using System;
using UnityEngine;

[System.Serializable]
public class DishProgressKeyframe
{
    public int NumberOfDishesCooked = 0;
    public float[] Percentages;
    public ItemType WaitForDish;
}

[System.Serializable]
public class ProgressFloatKeyframe
{
    public int NumberOfDishesCooked = 0;
    public float Number;
}
