/*
 * Builds a recipe from the ingredients placed on a display pizza. Initialize hides the power-up
 * bar, night timer and bonus bar and subscribes to the pizza's ingredient event. Each ingredient
 * that arrives appends its name to Recipe and regenerates its icon, so Recipe and its name list
 * must exist before then, as buildNewRecipe sets up.
 */
using System.Collections.Generic;
using UnityEngine;

public class PizzaEditorController : MonoBehaviour {

	public Recipe Recipe;
	public RecipeDisplayController RecipeController;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void Initialize() {
        GamePlayController.Instance.powerUpController.gameObject.SetActive(false);
        GamePlayController.Instance.nightTimer.gameObject.SetActive(false);
        GamePlayController.Instance.bonusBar.gameObject.SetActive(false);

        RecipeController.Pizza.OnReceiveIngredient += OnPizzaReceiveIngredient;

	}

	void buildNewRecipe() {
		Recipe = new Recipe();
        Recipe.IngredientsName = new List<string>();

	}

	void OnPizzaReceiveIngredient(Ingredient ingredient) {
        Debug.Log("ola");
        // Names are kept in arrival order; the pizza's own duplicate check keeps the same
        // ingredient from being reported twice per pizza.
        Recipe.IngredientsName.Add(ingredient.Name);
        RecipeController.GenerateIconBy(Recipe);
    }
}
