/*
 * A cookable dish with its cooking time, open to the player once the inventory holds at least one
 * of the ingredient paired with its type.
 */
using System;

[Serializable]
public class Dish
{
    public float CookingTime;
    public DishData Data;

    public bool IsAvailableToPlayer()
    {
        ItemType dishIngredient = ItemType.None;
        // Each dish type maps to one ingredient, and Pasta and BakedCorn both map to Corn. A type
        // that is not listed keeps ItemType.None, so availability then depends on how many None
        // items the inventory holds.
        switch (Data.ItemType)
        {
            case ItemType.Cake: dishIngredient = ItemType.Sunflower; break;
            case ItemType.Soup: dishIngredient = ItemType.Chilli; break;
            case ItemType.Wrap: dishIngredient = ItemType.Carrot; break;
            case ItemType.Burger: dishIngredient = ItemType.Potato; break;
            case ItemType.Sandwich: dishIngredient = ItemType.Snapdragon; break;
            case ItemType.Pasta: dishIngredient = ItemType.Corn; break;
            case ItemType.Pie: dishIngredient = ItemType.Wheat; break;
            case ItemType.AppleDish: dishIngredient = ItemType.Apple; break;
            case ItemType.Sushi: dishIngredient = ItemType.Mango; break;
            case ItemType.SweetPotatoDish: dishIngredient = ItemType.SweetPotato; break;
            case ItemType.BakedCorn: dishIngredient = ItemType.Corn; break;
        }
        return (Control.GetPlayer().GetInventory().GetAmount(dishIngredient) > 0);
    }
}
