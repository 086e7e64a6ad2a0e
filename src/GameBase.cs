/*
 * Holds serializable game data. PowerUp builds a localized description whose format arguments
 * depend on its type. Recipe turns its ingredient names into Ingredient objects through the game
 * configuration and caches that list, its total price and a difficulty score. From these it
 * derives a layered icon and profit values. Stage holds unlock data for an expansion.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PowerUp
{
    public enum PowerTypeCategory
    {
        TimeDelay,
        ScoreMoneyBonus,
        ScoreXPBonus,
        ClearQueue,
        FrozenPizza,
        HotBonus,
        LightRecipe,
        InstantBurn
    }
    public string ID;
    public float FactorPower;
    public float TimePower;
    public Sprite SpritePowerUp;
    public PowerTypeCategory PowerType;
    public Sprite Icon;
    public Sprite FullScreenEffect;
    public int Price;

    public string GetAbout()
    {
        // The key is always POWERUP_ABOUT_ plus the enum name; the branches only choose the format
        // arguments. Time and score bonuses pass both numbers, and LightRecipe, HotBonus and
        // InstantBurn pass only TimePower. ClearQueue and FrozenPizza pass only FactorPower.
        if (PowerType == PowerTypeCategory.TimeDelay ||
           PowerType == PowerTypeCategory.ScoreMoneyBonus ||
           PowerType == PowerTypeCategory.ScoreXPBonus)
        {
            return LanguageManager.Get("POWERUP_ABOUT_" + PowerType.ToString(), FactorPower, TimePower);
        }
        else if (PowerType == PowerTypeCategory.LightRecipe ||
                PowerType == PowerTypeCategory.HotBonus ||
                PowerType == PowerTypeCategory.InstantBurn)
        {
            return LanguageManager.Get("POWERUP_ABOUT_" + PowerType.ToString(), TimePower);
        }
        else if (PowerType == PowerTypeCategory.ClearQueue)
        {
            return LanguageManager.Get("POWERUP_ABOUT_" + PowerType.ToString(), FactorPower);
        }
        else if (PowerType == PowerTypeCategory.FrozenPizza)
        {
            return LanguageManager.Get("POWERUP_ABOUT_" + PowerType.ToString(), FactorPower);
        }
        else
        {
            return LanguageManager.Get("POWERUP_ABOUT_" + PowerType.ToString());
        }
    }

    public bool IsHelpfulPowerup()
    {
        // Score money bonus, score XP bonus and HotBonus count as not helpful; every other type
        // does.
        return PowerType != PowerTypeCategory.ScoreMoneyBonus && PowerType != PowerTypeCategory.ScoreXPBonus && PowerType != PowerTypeCategory.HotBonus;
    }
}

[System.Serializable]
public class Recipe
{
    public string ID;
    public List<string> IngredientsName;
    public int ScoreXp;

    /// <summary>
    /// These are runtime caches rebuilt from IngredientsName, so they are not serialized.
    /// </summary>
    [System.NonSerialized]
    private int difficulty;
    [System.NonSerialized]
    private int price;
    [System.NonSerialized]
    private List<Ingredient> ingredients;

    public static string BasePizzaSpritePath = string.Empty;

    public List<Ingredient> Ingredients(GameConfiguration gameConfiguration)
    {
        // The list is rebuilt when nothing is cached yet or when the name count has changed.
        // During the loop, price adds each ingredient's CostPerUse, so ingredients costing 3, 5
        // and 2 give 10.
        if (ingredients == null || ingredients.Count != IngredientsName.Count)
        {
            ingredients = new List<Ingredient>(IngredientsName.Count);
            Ingredient ingredient;
            foreach (var ingredientName in IngredientsName)
            {
                ingredient = gameConfiguration.Pizzas.FindIngredient(ingredientName);
                ingredients.Add(ingredient);
                price += ingredient.CostPerUse;
            }
        }

        return ingredients;
    }

    public override string ToString()
    {
        if (IngredientsName.Count == 0)
        {
            return "[]";
        }
        else
        {
            string result = "[" + ID + ":" + IngredientsName[0];
            for (int i = 1; i < IngredientsName.Count; i++)
            {
                result += "," + IngredientsName[i];
            }

            result += "]";
            return result;
        }
    }

    public int GetDifficulty(GameConfiguration gameConfiguration)
    {
        // Zero means not yet computed. Only a recipe with no ingredients scores zero, so only that
        // case is recomputed on every call.
        if (difficulty == 0)
        {
            difficulty = calculateDifficulty(gameConfiguration);
        }

        return difficulty;
    }

    private int calculateDifficulty(GameConfiguration gameConfiguration)
    {
        List<Ingredient> ingredients = Ingredients(gameConfiguration);
        // An uncategorized ingredient adds 0.5, a repeat of the previous category adds 1, and a
        // change of category adds 2. For example, A, A, B, then uncategorized gives 2 + 1 + 2 +
        // 0.5 = 5.5, which rounds up to 6.
        Ingredient.IngrCategory lastOne = Ingredient.IngrCategory.Uncategorized;
        float weight = 0;
        foreach (var ingredient in ingredients)
        {
            if (ingredient.Category == Ingredient.IngrCategory.Uncategorized)
            {
                weight += 0.5f;
            }
            else if (ingredient.Category == lastOne)
            {
                weight += 1f;
            }
            else
            {
                weight += 2f;
            }

            lastOne = ingredient.Category;
        }

        return Mathf.CeilToInt(weight);
    }

    /// <summary>
    /// Builds an unparented RectTransform with one stretched child Image per ingredient thumbnail.
    /// They are layered in recipe order, so later ingredients draw on top.
    /// </summary>
    public RectTransform CreateIcon()
    {
        var go = new GameObject(ID + "thumb");
        RectTransform thumb = go.AddComponent<RectTransform>();

        GameObject ingredientObject;
        UnityEngine.UI.Image ingredientImage;
        foreach (Ingredient ing in Ingredients(GameController.Instance.Configuration))
        {
            ingredientObject = new GameObject(ing.Name);
            ingredientImage = ingredientObject.AddComponent<UnityEngine.UI.Image>();
            ingredientImage.sprite = ing.PizzaImageThumbnail;
            ingredientImage.rectTransform.SetParent(thumb, false);
            UIUtils.AutoStretch(ingredientImage.rectTransform);
        }

        return thumb;
    }

    public int GetPrice(GameConfiguration gameConfiguration)
    {
        // A zero price fills the ingredient cache, which sums the price as a side effect.
        if (price == 0)
        {
            Ingredients(gameConfiguration);
        }
        return price;
    }

    public int GetProfit(GameConfiguration configuration)
    {
        // Profit is the price times the factor's excess over 1, rounded up. A factor of 1.5 and a
        // price of 10 give 5.
        return Mathf.CeilToInt((configuration.RecipePriceFactor - 1) * GetPrice(configuration));
    }

    public int GetProfitFor(int cost, GameConfiguration configuration)
    {
        // Sale value minus cost, rounded up and floored at 0. With factor 1.5 and price 10, a cost
        // of 12 gives 3 and a cost of 20 gives 0.
        return Mathf.Max(Mathf.CeilToInt(configuration.RecipePriceFactor * GetPrice(configuration) - cost), 0);
    }
}

[System.Serializable]
public class Stage
{
    public string ID;
    public GameObject PizzariaExpansion;

    public int NivelRequest;
    public bool IsAvaiable;
}
