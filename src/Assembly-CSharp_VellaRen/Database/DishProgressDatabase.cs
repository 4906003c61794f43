/*
 * Serves keyframed difficulty curves indexed by how many dishes have been cooked: which dish to
 * wait for, customer and zombie counts, and per-index percentage arrays. The count getters all
 * route through GetNumber, which walks a list in stored order and interpolates linearly between
 * the two keyframes around the count. Before the curve starts it holds the first value, and after
 * it ends it holds the last. GetPercentages does the same element by element on float arrays. Both
 * keep the walking previous keyframe in a member field that is reset at the start of each call,
 * and both expect each list sorted by ascending NumberOfDishesCooked.
 */
using System.Collections.Generic;
using UnityEngine;

public class DishProgressDatabase : ScriptableObject
{
	public List<DishProgressKeyframe> Keyframes = new List<DishProgressKeyframe>();
	public List<ProgressFloatKeyframe> CustomerKeyframes = new List<ProgressFloatKeyframe>();
	public List<ProgressFloatKeyframe> ZombieKeyframes = new List<ProgressFloatKeyframe>();
	public List<ProgressFloatKeyframe> Zombie2Keyframes = new List<ProgressFloatKeyframe>();
	public List<ProgressFloatKeyframe> Zombie3Keyframes = new List<ProgressFloatKeyframe>();
	public List<DishProgressKeyframe> DrinkKeyframes = new List<DishProgressKeyframe>();

	private DishProgressKeyframe previousKeyframe;
	private ProgressFloatKeyframe previousFloatKeyframe;

	/// <summary>
	/// Only exact matches count: a count that falls between keyframes gets ItemType.None, not the
	/// dish of the nearer keyframe.
	/// </summary>
	public ItemType GetWaitForDish(int numberOfDishesCooked)
	{
		foreach (var keyframe in this.Keyframes) {
			if (keyframe.NumberOfDishesCooked == numberOfDishesCooked) {
				return keyframe.WaitForDish;
			}
		}
		return ItemType.None;
	}

	public float GetNumberOfCustomers(int numberOfDishesCooked)
	{
		return GetNumber(numberOfDishesCooked, ref CustomerKeyframes);
	}

	public float GetNumberOfZombies(int numberOfDishesCooked)
	{
		return GetNumber(numberOfDishesCooked, ref ZombieKeyframes);
	}

	public float GetNumberOfZombies2(int numberOfDishesCooked)
	{
		return GetNumber(numberOfDishesCooked, ref Zombie2Keyframes);
	}

	public float GetNumberOfZombies3(int numberOfDishesCooked)
	{
		return GetNumber(numberOfDishesCooked, ref Zombie3Keyframes);
	}

	/// <summary>
	/// Example with keyframes (0 dishes, 2) and (10 dishes, 6): a count of 10 is an exact match and
	/// returns 6. A count of 5 gives t = 5/10 = 0.5 and returns 4. A count of 15 passes both
	/// keyframes and returns the last value, 6. An empty list returns 0.
	/// </summary>
	public float GetNumber(int numberOfDishesCooked, ref List<ProgressFloatKeyframe> list)
	{
		this.previousFloatKeyframe = null;
		foreach (var keyframe in list) {
			if (keyframe.NumberOfDishesCooked == numberOfDishesCooked || previousFloatKeyframe == null && keyframe.NumberOfDishesCooked > numberOfDishesCooked) {
				return keyframe.Number;
			}
			else if (keyframe.NumberOfDishesCooked > numberOfDishesCooked) {
				//Set values to the previous keyframe values and lerp to the current keyframe.
				float value = previousFloatKeyframe.Number;

				float t = 1f * (numberOfDishesCooked - previousFloatKeyframe.NumberOfDishesCooked) / (keyframe.NumberOfDishesCooked - previousFloatKeyframe.NumberOfDishesCooked);
				value = Mathf.Lerp(value, keyframe.Number, t);
				return value;
			}
			this.previousFloatKeyframe = keyframe;
		}
		return previousFloatKeyframe != null ? previousFloatKeyframe.Number : 0f;
	}

	public float[] GetPercentages(int numberOfDishesCooked, ref List<DishProgressKeyframe> list)
	{
		this.previousKeyframe = null;
		foreach (var keyframe in list) {
			if (keyframe.NumberOfDishesCooked == numberOfDishesCooked || previousKeyframe == null && keyframe.NumberOfDishesCooked > numberOfDishesCooked) {
				return keyframe.Percentages;
			}
			else if (keyframe.NumberOfDishesCooked > numberOfDishesCooked) {
				//Set values to the previous keyframe values and lerp to the current keyframe.
				float[] values = (float[])previousKeyframe.Percentages.Clone();

				float t = 1f * (numberOfDishesCooked - previousKeyframe.NumberOfDishesCooked) / (keyframe.NumberOfDishesCooked - previousKeyframe.NumberOfDishesCooked);
				// The clone above keeps Lerp from overwriting the stored keyframe's array. Exact
				// matches and the two ends of the curve return the stored array itself. The next
				// keyframe's array must be at least as long as the previous one's.
				for (int i = 0; i < values.Length; i++) {
					values[i] = Mathf.Lerp(values[i], keyframe.Percentages[i], t);
				}
				return values;
			}
			this.previousKeyframe = keyframe;
		}
		return previousKeyframe != null ? previousKeyframe.Percentages : null;
	}
}
