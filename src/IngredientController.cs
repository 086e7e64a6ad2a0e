/*
 * Drives the ingredient picker: it fills a row of slots with the ingredients of the selected
 * category, tints the background per category and highlights the ingredient the recipe asks for
 * next. Category changes go through ChangeCategory, reached both from the game-ready event and
 * from SwitchCategory, which acts only on a real change and then fires onSwitchCategory.
 * SetLightIngredients creates a shining material and turns highlighting on; SelectIngredient then
 * reports the requested ingredient and, while lights is set, moves the highlight to its slot,
 * switching category first if needed. Sauce and cheese sit in their own fixed slots outside the
 * category row.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Rendering;

public class IngredientController : MonoBehaviour
{
	public List<IngredientSlot> Slots;
	public Ingredient.IngrCategory SelectedCategory { get; private set; }

	private List<Ingredient> currentIngridients;
	public Action onSwitchCategory;
	public Action<Ingredient> OnChangeRequestIngredient;
	public Action<bool> OnLightIngredientEnabled;
	public bool lights = false;
	public RecipeDisplayController recipe;
	public CanvasGroup OtherIngredientsGroup;
	public Image Background;
	public Color ColorAbaVegetables;
	public Color ColorAbaMeat;
	public Color ColorAbaOthers;
	public GameObject CheeseMoonGlow;


	public IngredientSlot Sauce;
	public IngredientSlot Cheese;


	private GameConfiguration conf;

	private void Awake()
	{
		SelectedCategory = Ingredient.IngrCategory.Vegetable;
		conf = GameController.Instance.Configuration;
	}

	private Tween lightTween;
	private Material lightMaterial;

	void OnDestroy ()
	{
		if (lightTween != null)
			lightTween.Kill ();
	}
	
	/// <summary>
	/// Both end events call this, and each call moves the panel 600 units right and the
	/// other-ingredients group 700 units down from wherever they are now.
	/// </summary>
	void OnEndQueue ()
	{
		RectTransform rt = GetComponent<RectTransform> ();
		Vector2 ap = rt.anchoredPosition;
		ap.x += 600;
		rt.DOAnchorPos (ap, 1.0f).SetDelay (0.2f).SetEase (Ease.InOutCubic);

		rt = OtherIngredientsGroup.GetComponent<RectTransform> ();
		ap = rt.anchoredPosition;
		ap.y -= 700;
		rt.DOAnchorPos (ap, 2.0f);
	}

	private void Start()
	{
		GamePlayController.Instance.onGameControllerIsReady += CallSwitchCategory;
		GamePlayController.Instance.onGameEndQueue += OnEndQueue;
		GamePlayController.Instance.onGameEnd += OnEndQueue;
		Sauce.SetIngredient(conf.Pizzas.FindIngredient("Molho"));
		Cheese.SetIngredient(conf.Pizzas.FindIngredient("Queijo"));
		if(PlayerDataManager.Instance.missionID >= 9)
			CheeseMoonGlow.SetActive(true);
	}

	public Tweener tween = null;

	public void ChangeBackgroundColor(Color color)
	{
		// Stops an unfinished fade so a quick second call starts from the current color instead of
		// two tweens competing.
		if (tween != null)
			if (tween.IsPlaying ())
				tween.Kill ();

		tween = Background.DOColor (color, 0.2f);
	}

	public void SetLightIngredients()
	{
		lightMaterial = Instantiate(GameController.Instance.GameResources.SpriteLightMaterial);
        lightMaterial.SetFloat("_ShineWidth", 1f);
		// The cloned material's shine width ping-pongs between 1 and 0.1 every quarter second
		// until UnSetLightIngredients kills it; cloning leaves the shared resource material
		// untouched.
		lightTween = lightMaterial.DOFloat(0.1f, "_ShineWidth", .25f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
		lights = true;

		var next = recipe.ShowNextIngredient();
		if(next != null)
			SelectIngredient (next);

		if (OnLightIngredientEnabled != null)
			OnLightIngredientEnabled (true);
	}

	public void UnSetLightForCurrentRecipe()
	{
		GamePlayController.Instance.ovenController.SetReadyPizzaOvenState();
		if (!lights)
			return;
		ClearLight();

        GamePlayController.Instance.PlayOvenLinesOverlay();
	}
	public void UnSetLightIngredients()
	{
		lights = false;
		ClearLight();
		// Kill(true) snaps the tween to its end value before stopping it.
		lightTween.Kill(true);

		if (OnLightIngredientEnabled != null)
			OnLightIngredientEnabled (false);
	}

	public void SelectIngredient (Ingredient ingredient)
	{
		if (OnChangeRequestIngredient != null)
			OnChangeRequestIngredient (ingredient);

		if (!lights)
			return;

		ClearLight();

	    // Only sauce and cheese are matched among uncategorized ingredients; any other
	    // uncategorized name gets no highlight.
	    if (ingredient.Category != Ingredient.IngrCategory.Uncategorized)
	    {
	        if (ingredient.Category != SelectedCategory)
	        {
	            // After the switch the slots hold the new category's ingredients, so the loop
	            // below can find the match.
	            SwitchCategory(ingredient.Category);
	            Sauce.UnSetLight();
	            Cheese.UnSetLight();
	        }

	        for (int i = 0; i < Slots.Count; i++)
	        {
	            if (Slots[i].CurrentIngredient == ingredient)
	            {
	                Slots[i].SetLight(lightMaterial);
	                return;
	            }
	        }
	    }
	    else
	    {
	        if (ingredient.Name == conf.SauceIngredientName)
	            Sauce.SetLight(lightMaterial);

	        else if (ingredient.Name == conf.CheeseIngredientName)
	            Cheese.SetLight(lightMaterial);
	    }
	}

	private void ClearLight()
	{
		for(int i=0; i<Slots.Count; i++)
			Slots[i].UnSetLight();
		Sauce.UnSetLight();
		Cheese.UnSetLight();
	}


    public void UpdateCategory()
    {
        ChangeCategory(SelectedCategory);
    }

	public bool SwitchCategory(Ingredient.IngrCategory category)
	{
		if (SelectedCategory == category)
		{
			return false;
		}
		
		ChangeCategory(category);
		// Invoked without a null check, so a listener must be assigned before any call that
		// changes category.
		onSwitchCategory();
		return true;
	}

	private void ChangeCategory (Ingredient.IngrCategory category)
	{
		SelectedCategory = category;
		currentIngridients = conf.Pizzas.GetIngredientsFrom(category);
		for (int i = 0; i < Slots.Count; i++)
		{
			// Example: with 3 ingredients and 5 slots, slots 0 to 2 get them and slots 3 and 4 are
			// cleared; ingredients beyond the slot count are not shown.
			if (i < currentIngridients.Count)
				Slots[i].SetIngredient(currentIngridients[i]);
			else
				Slots[i].ClearIngredient();
		}

		switch (category) 
		{
		case Ingredient.IngrCategory.Vegetable:	
			ChangeBackgroundColor (ColorAbaVegetables);
			break;
		case Ingredient.IngrCategory.Meat:
			ChangeBackgroundColor (ColorAbaMeat);
			break;
		case Ingredient.IngrCategory.Other:
			ChangeBackgroundColor (ColorAbaOthers);
			break;
		}
	}

	private void CallSwitchCategory()
	{
		ChangeCategory(Ingredient.IngrCategory.Vegetable);
	}
}
