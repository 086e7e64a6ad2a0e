/*
 * Serializable catalog of ingredients and recipes, with lookup caches built from the two lists.
 * Initialize, or the first lookup that finds a cache null, builds dictionaries by ingredient name
 * and recipe ID plus one ingredient list per category. Later lookups read only those caches, so
 * changes to Ingredients or Recipes after that point are not seen until the caches are rebuilt.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PizzaConfiguration
{
	public List<Ingredient> Ingredients;
	public List<Recipe> Recipes;	

	/// <summary>
	/// These caches are not serialized, so they start null on a deserialized instance and the
	/// lookup methods build them on demand.
	/// </summary>
	[System.NonSerialized]
	private Dictionary<string, Ingredient> ingredientsMap;

	[System.NonSerialized]
	private Dictionary<string, Recipe> recipeMap;

	[System.NonSerialized]
	private List<Ingredient> vegetables;

	[System.NonSerialized]
	private List<Ingredient> meats;

	[System.NonSerialized]
	private List<Ingredient> others;

	/// <summary>
	/// These properties never build the caches, so they return null until Initialize or a lookup
	/// method has run.
	/// </summary>
	public List<Ingredient> Vegetables { get { return vegetables; } }
	public List<Ingredient> Meats { get { return meats; } }
	public List<Ingredient> Others { get { return others; } }

	public void Initialize()
	{
		InitializeControlLists();
	}

	/// <summary>
	/// Rebuilds every cache from scratch. Dictionary.Add throws on a duplicate ingredient name or
	/// recipe ID, and a null Ingredients or Recipes list also throws.
	/// </summary>
	private void InitializeControlLists()
	{
		ingredientsMap = new Dictionary<string, Ingredient>(Ingredients.Count);

		meats = new List<Ingredient>();
		vegetables = new List<Ingredient>();
		others = new List<Ingredient>();

		foreach(Ingredient ingredient in Ingredients)
		{
			ingredientsMap.Add(ingredient.Name, ingredient);

			// An ingredient whose category is not one of these three stays in the name map but
			// goes into no category list.
			switch(ingredient.Category)
			{
				case Ingredient.IngrCategory.Vegetable: vegetables.Add(ingredient); break;
				case Ingredient.IngrCategory.Meat: meats.Add(ingredient); break;
				case Ingredient.IngrCategory.Other: others.Add(ingredient); break;
			}
		}

		recipeMap = new Dictionary<string, Recipe>(Recipes.Count);

		foreach(Recipe recipe in Recipes)
		{
			recipeMap.Add(recipe.ID, recipe);
		}
	}

	/// <summary>
	/// An unknown name logs an error and returns null; a null name makes ContainsKey throw.
	/// </summary>
	public Ingredient FindIngredient(string ingredientName)
	{
		if(ingredientsMap == null)
		{
			InitializeControlLists();
		}

		if(ingredientsMap.ContainsKey(ingredientName))
		{
			return ingredientsMap[ingredientName];
		}

		Debug.LogError("Ingredient not found: '" + ingredientName + "'");
		return null;
	}

	/// <summary>
	/// Same contract as FindIngredient, keyed by recipe ID.
	/// </summary>
	public Recipe FindRecipe(string recipeName)
	{
		if(recipeMap == null)
		{
			InitializeControlLists();
		}

		if(recipeMap.ContainsKey(recipeName))
		{
			return recipeMap[recipeName];
		}

		Debug.LogError("Recipe not found: " + recipeName);
		return null;
	}

	public List<Ingredient> GetIngredientsFrom(Ingredient.IngrCategory category)
	{
		switch(category)
		{
			case Ingredient.IngrCategory.Vegetable: 
				if(vegetables == null) 
				{
					InitializeControlLists();
				}
				return vegetables; 
			case Ingredient.IngrCategory.Meat: 
				if(meats == null) 
				{
					InitializeControlLists();
				}
				return meats; 
			case Ingredient.IngrCategory.Other: 
				if(others == null) 
				{
					InitializeControlLists();
				}
				return others; 
		}

		// A category value outside the three cases falls back to the vegetables list.
		if(vegetables == null) 
		{
			InitializeControlLists();
		}
		return vegetables;
	}
}
