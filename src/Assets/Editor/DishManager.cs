using UnityEngine;
using System.Collections.Generic;

// The component on "Dish Manager": holds the dish database, the progress database and what the player
// has learned about every dish (Dish.CookingTime: -1 = not learned yet, otherwise the oven time earned in the cooking game).
public class DishManager : Serializable
{
	public DishDatabase Database;
	public DishProgressDatabase ProgressDatabase;

	// drinks a customer can order; the drink percentages of the progress database follow this order
	public ItemType[] Drinks = new ItemType[] { ItemType.AppleJuice, ItemType.GrapeJuice, ItemType.Milk };

	private const float NotLearnedCookingTime = -1f;

	private List<Dish> dishes;

	/// <summary>
	/// Built once on first access, with one Dish per DishData in database order. Progress
	/// percentages are indexed by this order. Without a database the list stays empty and is not
	/// rebuilt.
	/// </summary>
	public List<Dish> Dishes
	{
		get
		{
			if (dishes == null)
			{
				CreateDishes();
			}
			return dishes;
		}
	}

	private void CreateDishes()
	{
		dishes = new List<Dish>();
		if (Database == null)
		{
			Debug.LogError("Dish Manager has no dish database");
			return;
		}

		foreach (DishData data in Database.Dishes)
		{
			Dish dish = new Dish();
			dish.Data = data;
			dish.CookingTime = NotLearnedCookingTime;
			dishes.Add(dish);
		}
	}

	public List<Dish> GetDishes()
	{
		return Dishes;
	}

	public Dish GetDish(ItemType type)
	{
		return Dishes.Find(delegate(Dish dish) { return dish.Data.ItemType == type; });
	}

	public DishData GetDishData(ItemType type)
	{
		Dish dish = GetDish(type);
		if (dish == null)
		{
			return null;
		}
		return dish.Data;
	}

	// learned in the cooking game and the player knows the unlocking ingredient
	public bool IsDishAvailable(ItemType type)
	{
		Dish dish = GetDish(type);
		// Only a positive CookingTime counts as learned. The -1 default and 0 do not.
		return dish != null && dish.CookingTime > 0f && dish.IsAvailableToPlayer();
	}

	public DishData GetRandomAvailableDishForMinion()
	{
		// With nothing available, any dish may be chosen. Null is returned only for an empty
		// database.
		List<Dish> candidates = Dishes.FindAll(delegate(Dish dish) { return IsDishAvailable(dish.Data.ItemType); });
		if (candidates.Count == 0)
		{
			candidates = Dishes;
		}
		if (candidates.Count == 0)
		{
			return null;
		}
		return candidates[Random.Range(0, candidates.Count)].Data;
	}

	// a dish picked with the weights the progress database gives for the dishes accepted so far
	public DishData GetRandomAvailableDishFromProgress()
	{
		float[] weights = GetDishWeightsFromProgress();
		if (weights == null)
		{
			return GetRandomAvailableDishForMinion();
		}

		int index = PickWeightedIndex(weights);
		if (index < 0)
		{
			return GetRandomAvailableDishForMinion();
		}
		// The weights array has Dishes.Count entries, so index is a valid Dishes index.
		return Dishes[index].Data;
	}

	public ItemType GetRandomAvailableDrinkFromProgress()
	{
		if (ProgressDatabase == null)
		{
			return ItemType.None;
		}

		float[] percentages = GetPercentages(ProgressDatabase.DrinkKeyframes);
		if (percentages == null)
		{
			return ItemType.None;
		}

		float[] weights = new float[Drinks.Length];
		// Extra percentages are ignored, and drinks without a percentage get weight 0.
		for (int i = 0; i < weights.Length && i < percentages.Length; i++)
		{
			weights[i] = percentages[i];
		}

		int index = PickWeightedIndex(weights);
		if (index < 0)
		{
			return ItemType.None;
		}
		return Drinks[index];
	}

	// the value of the most expensive dish customers may currently order
	public float GetMostExpensiveAvailableDishValue()
	{
		float[] weights = GetDishWeightsFromProgress();
		float maximum = 0f;
		for (int i = 0; i < Dishes.Count; i++)
		{
			// With progress weights, availability means a positive weight. Without them, it means
			// the dish is learned.
			bool isAvailable = weights != null ? weights[i] > 0f : IsDishAvailable(Dishes[i].Data.ItemType);
			if (isAvailable)
			{
				maximum = Mathf.Max(maximum, Control.GetItemManager().GetValue(Dishes[i].Data.ItemType));
			}
		}
		return maximum;
	}

	// one weight per entry of Dishes, null when the progress database has nothing for now
	private float[] GetDishWeightsFromProgress()
	{
		if (ProgressDatabase == null)
		{
			return null;
		}

		float[] percentages = GetPercentages(ProgressDatabase.Keyframes);
		if (percentages == null)
		{
			return null;
		}

		float[] weights = new float[Dishes.Count];
		bool hasWeight = false;
		for (int i = 0; i < weights.Length && i < percentages.Length; i++)
		{
			// Negative percentages count as 0. All-zero weights return null so callers fall back
			// to learned dishes.
			weights[i] = Mathf.Max(0f, percentages[i]);
			hasWeight |= weights[i] > 0f;
		}
		return hasWeight ? weights : null;
	}

	private float[] GetPercentages(List<DishProgressKeyframe> keyframes)
	{
		if (keyframes == null || keyframes.Count == 0)
		{
			return null;
		}
		// Up to and including the first keyframe, its percentages are used unchanged.
		if (GameState.DishesAccepted <= keyframes[0].NumberOfDishesCooked)
		{
			return keyframes[0].Percentages;
		}
		return ProgressDatabase.GetPercentages(GameState.DishesAccepted, ref keyframes);
	}

	private static int PickWeightedIndex(float[] weights)
	{
		float total = 0f;
		foreach (float weight in weights)
		{
			total += Mathf.Max(0f, weight);
		}
		if (total <= 0f)
		{
			return -1;
		}

		// The pick can equal the total, so the loop may finish without returning. The last
		// positive weight is then taken. With weights {0, 2, 3}: a pick of 1.5 gives index 1, and
		// 4 gives index 2.
		float pick = Random.Range(0f, total);
		for (int i = 0; i < weights.Length; i++)
		{
			float weight = Mathf.Max(0f, weights[i]);
			if (weight <= 0f)
			{
				continue;
			}
			if (pick < weight)
			{
				return i;
			}
			pick -= weight;
		}

		for (int i = weights.Length - 1; i >= 0; i--)
		{
			if (weights[i] > 0f)
			{
				return i;
			}
		}
		return -1;
	}

	// the cooking game leaves the dish and the oven time earned in the settings and reloads the autosave
	private void ApplyCookingGameResult()
	{
		if (!Settings.HasKey("CookingGameDish"))
		{
			return;
		}

		if (Settings.HasKey("CookingGameTime"))
		{
			Dish dish = GetDish((ItemType)Settings.GetInt("CookingGameDish", 0));
			float cookingTime = Settings.GetFloat("CookingGameTime", 0f);
			// Keeps the shortest time: an existing 12 with a new 9 becomes 9, while a new 15 is
			// ignored. Non-positive results are dropped.
			if (dish != null && cookingTime > 0f && (dish.CookingTime <= 0f || cookingTime < dish.CookingTime))
			{
				dish.CookingTime = cookingTime;
			}
			// Both keys are removed so a result is applied only once. The dish key is removed even
			// when no time was stored.
			Settings.DeleteKey("CookingGameTime");
		}
		Settings.DeleteKey("CookingGameDish");
	}

	#region serialization

	public override string GetSerializationName()
	{
		return "DishManager";
	}

	public override int GetSerializationVersion()
	{
		return 1;
	}

	protected override void OnSerialize(SerializerBaseWriter writer)
	{
		writer.Write("Count", Dishes.Count);
		foreach (Dish dish in Dishes)
		{
			writer.Write("DishType", dish.Data.ItemType);
			writer.Write("CookingTime", dish.CookingTime);
		}
	}

	protected override void OnDeserialize(SerializerBaseReader reader, int id, int version)
	{
		if (version >= 1)
		{
			// Saved as a count followed by type/time pairs. Unknown types are skipped, and dishes
			// missing from the save keep -1.
			int count = reader.ReadInt("Count");
			for (int i = 0; i < count; i++)
			{
				ItemType type = reader.ReadItem("DishType");
				float cookingTime = reader.ReadFloat("CookingTime");
				Dish dish = GetDish(type);
				if (dish != null)
				{
					dish.CookingTime = cookingTime;
				}
			}
		}
	}

	public override bool IsMainSerializable()
	{
		return true;
	}

	public override void OnDeserializationComplete()
	{
		// Runs after the saved times are loaded, so they cannot overwrite a fresh cooking-game
		// result.
		ApplyCookingGameResult();
	}

	#endregion
}
