using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class LevelRush
{
    public string ID;
    /// <summary>
    /// Tempo total da rush para adicionalos ao timer
    /// </summary>
    public float SpeedFactor = 1;
    /// <summary>
    /// Tempo Ganho com acertos do Scorer.
    /// </summary>
    public int AmountTimeToAdd;
    /// <summary>
    /// Tempo de novas entregas
    /// </summary>
    public float Interval;
    /// <summary>
    /// Quantidade de ingredientes que estarão disponíveis na rush
    /// </summary>
    public List<string> UnlockIngredients;
    /// <summary>
    /// Total de pizzas que deverá ser solicitado pela rush
    /// </summary>
    public int TotalRecipes;
    /// <summary>
    /// Cockroachs por rush.
    /// </summary>
    public int CockRoachs;
    // Streams que serão servidos
    public List<PizzaStream> Streams { get; private set; }

    private int amount;

    public List<PizzaStream> GenerateStreams(List<Recipe> AvaiableRecipes, List<Recipe> NewRecipes, GameConfiguration configuration, bool isTutorial = false)
    {
        // A single configuration is shared by every stream: each asks for exactly one pizza (range
        // 1..1), with Interval as the base duration.
        PizzaStreamConfiguration config = new PizzaStreamConfiguration();
        var pizzaRanger = new IntRange();
        pizzaRanger.Max = 1; pizzaRanger.Min = 1;
        config.SetConfiguration(Interval, pizzaRanger, PizzaStreamConfiguration.PizzaStreamType.Random);

        Streams = new List<PizzaStream>();
        amount = 0;

        // Tutorial streams come first with a fixed 15 s each. They do not add to amount, so they
        // are extra to TotalRecipes.
        if (isTutorial)
        {
            GenerateTutorialStream("Tomate", configuration);
            GenerateTutorialStream("Bacon", configuration);
        }

        // Streams are added until their recipes reach at least TotalRecipes. Zero or less adds
        // none.
        while (amount < TotalRecipes)
        {
            PizzaStream stream = config.GenerateRushPizzaStream(configuration, AvaiableRecipes, NewRecipes);
            Streams.Add(stream);

            amount += stream.Recipes.Count;
        }

        return Streams;
    }


    void GenerateTutorialStream(string recipeName, GameConfiguration configuration)
    {
        PizzaStream stream = new PizzaStream(1);
        var recipe = configuration.Pizzas.FindRecipe(recipeName);
        stream.Add(recipe);
        stream.Duration = 15;
        Streams.Add(stream);
    }
}
