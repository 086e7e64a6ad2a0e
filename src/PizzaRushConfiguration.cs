/*
 * ScriptableObject with Pizza Rush settings: power-up pools, starting time, per-ingredient pizza
 * time, levels and ovens.
 */
using UnityEngine;
using System.Collections.Generic;

public class PizzaRushConfiguration : ScriptableObject 
{
	public List<string> AvailablePowerUpsIds;
	public bool GiveOneRandomPowerUp = false;
	public List<string> InitialPowerUpsIds;
	public float InitialTimeDuration;
	public float AmountTimePizzaPerIngredient;
	public List<LevelRush> Levels;
	public List<GameObject> Ovens;
}
