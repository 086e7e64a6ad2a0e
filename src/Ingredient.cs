/*
 * Serializable data for one pizza ingredient: category, four display sprites, price, cost per use
 * and a required level, plus a runtime availability flag.
 */
using UnityEngine;
using System;

[System.Serializable]
public class Ingredient
{
    public enum IngrCategory
    {
        Vegetable,
        Meat,
        Other,
        Uncategorized
    }

    public bool IsAvaiable { get; set; }
    public string Name;
    public IngrCategory Category;
    public Sprite RecipeIcon;
    public Sprite MenuIcon;
    public Sprite PizzaImage;
    public Sprite PizzaImageThumbnail;
    public int Price;
    public int CostPerUse;
    public int RequestNivel;
    public bool isAnimated = false;


}
