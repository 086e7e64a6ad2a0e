/*
 * ScriptableObject asset holding game-wide tuning values, including ingredient names, bonus
 * timings, starting resources, level, mission, store and ad settings. InitializeXPRequest turns
 * each level's own XP into a running total. GetNivel then looks up a level by its 1-based number.
 * The XPRequest values it returns are cumulative only after InitializeXPRequest has run.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameConfiguration : ScriptableObject
{	
	public string CheeseIngredientName = "Queijo";
	public string SauceIngredientName = "Molho";
	public string ChocolateIngredientName = "Chocolate";
	public string TomatoIngredientName = "Tomate";

	public int BonusMaxValue = 4;
	public float BonusDuration = 15.0f;
	public float BonusDecreaseSpeed = 0.2f;

	public int LevelIDToShowMissions = 2;

	public float factorGameOverScoreWin = 0.5f;

	public PizzaConfiguration Pizzas;

	public List<Improvement> Improvements;
	public List<PowerUp> PowerUps;
	public List<ItemStore> StoreMoneyPackages;

	public List<string> InitialIngredientsName;
	public List<string> InitialPowerUpsIds;
	public List<string> InitialImprovements;

	public List<string> BestBuyPizzeriaImprovements;
	public List<string> BestBuyOvenImprovements;
	public List<Nivel> Niveis;

	public int InitialMoney;
	public int InitialXP;
	public int InitialCookingPoints;

	public float RecipePriceFactor;
	public int DefaultOvenImprovementIndex;
	public float BonusTimeMaxValue;

	public float ChanceToCallPromoVideo = 0.6f;
	public float ChanceToWinCoinsPromoVideo = 0.3f;
	public int AmountOfCoinsPromoVideo = 300;
	public int IncrementOfAmountOfCoinsPerStage = 50;
	public int MissionToStartPromoVideo = 1;
	
	
	public int MinutesToNextAd = 3;

	public string RewardPromoVideoZone = "rewardedVideoZone";

	public List<Mission> Missions;

	public int RequestNivelPizzaRush = 2;
	public int ScoreToHideTutorialPizzaRush = 100;
	public int BonusDivisions = 2;
	public int ScoreOnKillCockroach = 100;

	public IntRange SortablePowerUpsIndex;
	public string FirstOvenToBuy;

	public int LevelRequestOven = 3;
	public int TimeToFixedProfit = 180;
	public int FixedProfitParts = 5;
	public int FixedProfit = 200;
    public int TotalLevelLoadingTexts;
    public float DelayTimeLoading;
	public int AmountOfCoinsLevelUp = 1000;

	/// <summary>
	/// Builds cumulative thresholds. With _XPToNextLevel of 100, 150 and 200, XPRequest becomes
	/// 100, 250 and 450. Each value is recomputed from _XPToNextLevel, so calling this again gives
	/// the same result. An empty Niveis list throws, because Niveis[0] is always read.
	/// </summary>
	public void InitializeXPRequest()
	{
		Nivel previousNivel = Niveis[0];

		previousNivel.XPRequest = previousNivel._XPToNextLevel;

 		for (int i = 1; i < Niveis.Count; i++)
 		{
 			Nivel currenteNivel = Niveis[i];
 			currenteNivel.XPRequest = currenteNivel._XPToNextLevel + previousNivel.XPRequest;
 			previousNivel = currenteNivel;
 		}
	}

	public void GetNivelFromStage(int stage)
	{

	}

	/// <summary>
	/// The level number is 1-based. A number of 0 or below yields a new Nivel with XPRequest 0.
	/// Numbers past the end return the last level with isFinalLevel set. With three levels, nivel 3
	/// returns Niveis[2] unflagged, while nivel 5 returns Niveis[2] flagged as final.
	/// </summary>
	public Nivel GetNivel(int nivel, out bool isFinalLevel)
	{
		nivel--;
		isFinalLevel = false;

		if (nivel < 0)
		{
			Nivel n = new Nivel();
			n.XPRequest = 0;
			return  n;
		}

		if (nivel >= Niveis.Count)
		{
			isFinalLevel = true;
			return Niveis[Niveis.Count-1];
		}
		return  Niveis[nivel];
	}

}
