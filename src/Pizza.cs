using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sequencia de Pizzas com intervalo 'Duration' entre si.
/// </summary>
[Serializable]
public class PizzaStream
{
    private List<Recipe> recipes;
    /// <summary>Tempo que a pizza ficará visivel [segundos]</summary>
    public float Duration;
    public PizzaStream(int capacity)
    {
        recipes = new List<Recipe>(capacity);
    }

    public List<Recipe> Recipes { get { return recipes; } }

    private int difficulty = 0;
    public int GetDifficulty(GameConfiguration gameConfiguration)
    {
        if (difficulty == 0)
        {
            foreach (var recipe in Recipes)
            {
                difficulty += recipe.GetDifficulty(gameConfiguration);
            }
        }
        return difficulty;
    }
    /// <summary>
    /// Adicionar uma pizza no stream.
    /// </summary>
    /// <param name="recipe">Pizza a ser adicionada.</param>
    public void Add(Recipe recipe)
    {
        recipes.Add(recipe);
    }

    public override string ToString()
    {
        if (recipes.Count == 0)
            return "{}";
        var result = "{" + recipes[0];
        for (var idx = 1; idx < recipes.Count; ++idx)
            result += "," + recipes[idx];
        result += "}";
        return result;
    }
}


/// <summary>
/// Configuração da sequencia de pizza para poder gerar as PizzaStreams com base numa configuração inicial mas pseudo-aleatoria.
/// </summary>
[Serializable]
public class PizzaStreamConfiguration
{
    /// <summary>Tipo de pizza stream</summary>
    public enum PizzaStreamType
    {
        Random,     // Pick a random recipe from the list limited by the values (duration, number of pizzas and dificult)
        Specific,   // Use a especif recipe from the list
    }

    public PizzaStreamType StreamType;                  // Stream Type
    public float Duration = 1;                          // time to display
    /// <summary>Nome do ingrediente que deve estar na recipe. Caso seja vazia, não efetuar pesquisa de ingredientes</summary>
    public string RequiredIngredientName = string.Empty;
    public IntRange NumberOfPizzaRange;                 // Number of pizzas in stream

    /// <summary>Nome da recipe asset embute na pizza. Caso random = true, isso não é usando. Caso false, quando menor que 0, todas são aleatorias.</summary>
    public string RecipeName;
    /// <summary>Valor da pizza para quando isRandom = false, Gera pizzas com a mesma recipe.</summary>
    public int NumberOfPizza = 1;
    /// <summary>Range de valores de pizza que seram gerados.</summary>
    public IntRange PizzaDifficultyRange;

    /// <summary>
    /// Configura os valores basicos de geração.
    /// </summary>
    /// <param name="duration">Duração que a pizza ficará exibida.</param>
    /// <param name="numberOfPizzaRange">Range de numero de pizzas.</param>
    /// <param name="streamType">Tipo de stream.</param>
    public void SetConfiguration(float duration, IntRange numberOfPizzaRange, PizzaStreamType streamType)
    {
        Duration = duration;
        NumberOfPizzaRange = numberOfPizzaRange;
        StreamType = streamType;
    }

    /// <summary>
    /// Gera uma stream
    /// </summary>
    /// <param name="gameConfiguration">GameConfiguration que contêm as recipes que podem ser geradas.</param>
    /// <param name="avaiableRecipes">Receitas disponíveis para o personagem.</param>
    /// <returns></returns>
    public PizzaStream GeneratePizzaStream(GameConfiguration gameConfiguration, List<Recipe> avaiableRecipes)
    {
        PizzaStream pizzaStream;
        switch (StreamType)
        {
            case PizzaStreamType.Random: pizzaStream = GenerateRandomPizzaStream(gameConfiguration, avaiableRecipes); break;
            case PizzaStreamType.Specific: pizzaStream = GenerateSpecificPizzaStream(gameConfiguration, avaiableRecipes); break;
            // Every new stream type needs a case here, or generation throws.
            default: throw new UnityException("PizzaStreamType not handled: " + StreamType);
        }

        // The configured Duration is copied as is; rush streams randomize it instead.
        pizzaStream.Duration = Duration;
        return pizzaStream;
    }

    public PizzaStream GenerateRushPizzaStream(GameConfiguration gameConfiguration, List<Recipe> avaiableRecipes, List<Recipe> newRecipes)
    {
        int amount = NumberOfPizzaRange.GetRandomValue();
          

        // The int Range gives 0..9, so <= 3 is 4 of 10 values: a 40% chance of drawing from new
        // recipes when any exist.
        int percent = UnityEngine.Random.Range(0, 10);

        PizzaStream pizzaStream = new PizzaStream(amount);
        List<Recipe> recipePool;

        if (percent <= 3 && newRecipes.Count > 0)
        {
            recipePool = newRecipes;
        }
        else
        {
            recipePool = avaiableRecipes;
        }

        // Recipes may repeat. recipePool must not be empty, since Range(0, 0) returns 0 and indexing an
        // empty list throws.
        for (var idx = 0; idx < amount; ++idx)
            pizzaStream.Add(recipePool[UnityEngine.Random.Range(0, recipePool.Count)]);

        // The duration is drawn from Duration/1.5 to Duration×2, e.g. Duration 6 gives 4 to 12 s.
        pizzaStream.Duration = UnityEngine.Random.Range(Duration / 1.5f, Duration * 2);


        return pizzaStream;
    }

    private PizzaStream GenerateRandomPizzaStream(GameConfiguration gameConfiguration, List<Recipe> avaiableRecipes)
    {
        int pizzaAmount = NumberOfPizzaRange.GetRandomValue();

        var pizzaStream = new PizzaStream(pizzaAmount);

        var possibleRecipes = FindPossibleRandomPizza(RequiredIngredientName, PizzaDifficultyRange, gameConfiguration, avaiableRecipes);
        // The fallback order is: match both difficulty range and ingredient, then any recipe with
        // difficulty up to Max, then every available recipe.
        if (possibleRecipes.Count == 0)
        {
            possibleRecipes = avaiableRecipes.FindAll(
                (recipe) =>
                {
                    return recipe.GetDifficulty(gameConfiguration) <= PizzaDifficultyRange.Max;
                });

            if (possibleRecipes.Count == 0)
                possibleRecipes = avaiableRecipes;
        }

        for (var idx = 0; idx < pizzaAmount; ++idx)
            pizzaStream.Add(possibleRecipes[UnityEngine.Random.Range(0, possibleRecipes.Count)]);

        return pizzaStream;
    }

    public static List<Recipe> FindPossibleRandomPizza(string requiredIngredientName, IntRange difficultyRange, GameConfiguration gameConfiguration, List<Recipe> avaiableRecipes)
    {
        // An ingredient name the configuration does not know is blanked, so only the difficulty
        // range filters.
        if (requiredIngredientName != string.Empty)
        {
            if (gameConfiguration.Pizzas.FindIngredient(requiredIngredientName) == null)
                requiredIngredientName = string.Empty;
        }

        return avaiableRecipes.FindAll(
                    (recipe) =>
                    {
                        return difficultyRange.IsInside(recipe.GetDifficulty(gameConfiguration)) &&
                            (requiredIngredientName == string.Empty || recipe.IngredientsName.Contains(requiredIngredientName));
                    });
    }

    private PizzaStream GenerateSpecificPizzaStream(GameConfiguration gameConfiguration, List<Recipe> avaiableRecipes)
    {
        // RecipeName must exist in gameConfiguration.Pizzas even when the player lacks it, since
        // its difficulty picks a same-difficulty substitute. With none, any available recipe is
        // used.
        Recipe recipe = avaiableRecipes.Find((r) => { return r.ID == this.RecipeName; });
        if (recipe == null)
        {
            var targetDifficulty = gameConfiguration.Pizzas.FindRecipe(RecipeName).GetDifficulty(gameConfiguration);
            var compatible = avaiableRecipes.FindAll((r) => { return r.GetDifficulty(gameConfiguration) == targetDifficulty; });
            if (compatible == null || compatible.Count == 0)
            {
                Debug.Log("No similar recipe, getting a random one.");
                recipe = avaiableRecipes[UnityEngine.Random.Range(0, avaiableRecipes.Count)];
            }
            else
            {
                recipe = compatible[UnityEngine.Random.Range(0, compatible.Count)];
            }
        }

        // The stream holds NumberOfPizza copies of one recipe; zero or less gives an empty stream.
        var pizzaStream = new PizzaStream(NumberOfPizza);
        for (var idx = 0; idx < NumberOfPizza; ++idx)
            pizzaStream.Add(recipe);
        return pizzaStream;
    }

	public int GetTotalDifficulty(GameConfiguration conf)
	{
		switch (StreamType)
		{
		case PizzaStreamType.Random:
			{
				// This is an estimate from averages, e.g. 3 pizzas × difficulty 5 = 15.
				return this.NumberOfPizzaRange.Average * this.PizzaDifficultyRange.Average;
			}

		case PizzaStreamType.Specific:
			{
				return this.NumberOfPizza * conf.Pizzas.FindRecipe(this.RecipeName).GetDifficulty(conf);
			}

		}

		return 0;
	}

	public int GetAverageDifficulty(GameConfiguration conf)
	{
		switch (StreamType)
		{
		case PizzaStreamType.Random:
			{
				return this.PizzaDifficultyRange.Average;
			}
			
		case PizzaStreamType.Specific:
			{
				return conf.Pizzas.FindRecipe(this.RecipeName).GetDifficulty(conf);
			}
			
		}
		
		return 0;
	}

	public float GetPressure(GameConfiguration configuration)
	{
		// Random streams use the integer Average of their range.
		int totalPizza = StreamType == PizzaStreamType.Random ? NumberOfPizzaRange.Average : NumberOfPizza;
		int averageDifficuly = GetAverageDifficulty(configuration);

		// Weights are 60% for pizza count, scaled by 8, and 40% for difficulty, scaled by 15.
		// Example: 4 pizzas at difficulty 6 gives 0.5×0.6 + 0.4×0.4 = 0.46.
		return totalPizza / 8.0f * 0.6f + averageDifficuly / 15.0f * 0.4f;
	}
}
