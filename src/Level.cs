/*
 * ScriptableObject describing a level as a list of pizza stream configurations plus timer, extra
 * time, cockroach range and continue-on-lose settings. Its properties, GetDifficultyTotal and
 * GetAveragePressure estimate length, pizza count and difficulty from the configurations alone.
 * Initialize turns each configuration into a concrete PizzaStream, and GetDifficulty and ToString
 * read those generated streams, so Initialize must run first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
///  Abstração das pizzas que o jogador recebe em uma fase.
/// </summary>
public class Level : ScriptableObject
{
    public List<PizzaStreamConfiguration> StreamConfiguration;
	public bool ShowTimer = true;                               // display timer
	public float ExtraTime;                                    // extra time for next level, if needed
    /// <summary>Numero de baratas por fase</summary>
    public IntRange Cockroach;
    /// <summary>Depois que o player perde dá ao player a opção de continuar a fase</summary>
    public bool ContinueOnLose;
    /// <summary>Stream que serão servidos.</summary>
    public List<PizzaStream> pizzaStreams { get; private set; }

    /// Duração total da fase.
    public float TotalDuration
    {
        get
        {
            float duration = 0;
            // A null list gives 0; otherwise, for example, streams of 10 and 20 with ExtraTime 5
            // give 35.
            if (StreamConfiguration == null) return duration;

            foreach (var pizzaStream in StreamConfiguration)
            {
                duration += pizzaStream.Duration;
            }
            duration += ExtraTime;

            return duration;
        }
    }

    /// <summary>
    /// Numero total de pizzas a serem preparadas na fase atual. [Refer->PizzaStream.PizzasRequired]
    /// </summary>
    public int PizzaCount
    {
        get
        {
            if (StreamConfiguration == null) return 0;

            int pizzaCounter = 0;
            foreach (var config in StreamConfiguration)
            {
                switch (config.StreamType)
                {
                    case PizzaStreamConfiguration.PizzaStreamType.Random:
                        // Random streams add the range's integer average, while Specific ones add
                        // NumberOfPizza exactly.
                        pizzaCounter += config.NumberOfPizzaRange.Average;
                        break;
                    case PizzaStreamConfiguration.PizzaStreamType.Specific:
                        pizzaCounter += config.NumberOfPizza;
                        break;
                }
            }

            return pizzaCounter;
        }
    }

    /// <summary>
    /// Cache for GetDifficulty, where 0 means not yet computed.
    /// </summary>
    private int difficulty = 0;

	public int GetDifficultyTotal(GameConfiguration gameConfiguration)
	{
		int totalDifficulty = 0;
		// StreamConfiguration must not be null here, as there is no null check like the properties
		// have.
		foreach (PizzaStreamConfiguration conf in StreamConfiguration)
		{
			totalDifficulty += conf.GetTotalDifficulty(gameConfiguration);
		}

		return totalDifficulty;
	}

	public float GetAveragePressure(GameConfiguration gameConfiguration)
	{
		float totalPressure = 0;
		foreach (PizzaStreamConfiguration conf in StreamConfiguration)
		{
			totalPressure += conf.GetPressure(gameConfiguration);
		}

		// An empty list divides 0 by 0, which in float arithmetic gives NaN.
		return totalPressure / StreamConfiguration.Count;
	}

    public int GetDifficulty(GameConfiguration gameConfiguration)
    {
        // The sum over the generated streams is computed once and reused; a level whose streams
        // total 0 is summed again on each call.
        if (difficulty == 0)
        {
            foreach (var stream in pizzaStreams)
            {
                difficulty += stream.GetDifficulty(gameConfiguration);
            }
        }
        return difficulty;
    }

    public override string ToString()
    {
        if (pizzaStreams.Count == 0)
            return "[]";
        // Two streams give "[s0,s1]", each written by PizzaStream.ToString as braces around its
        // recipes.
        var result = "[" + pizzaStreams[0];
        for (var idx = 1; idx < pizzaStreams.Count; ++idx)
            result += "," + pizzaStreams[idx];
        result += "]";
        return result;
    }

    public void Initialize(GameConfiguration gameConfiguration, List<Recipe> avaiableRecipes)
    {
        // Builds one stream per configuration in the same order, replacing any earlier list;
        // random configurations draw new recipes on each call.
        pizzaStreams = new List<PizzaStream>(StreamConfiguration.Count);
        for (var idx = 0; idx < StreamConfiguration.Count; ++idx)
        {
            pizzaStreams.Add(StreamConfiguration[idx].GeneratePizzaStream(gameConfiguration, avaiableRecipes));
        }
    }

}
