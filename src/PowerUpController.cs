/*
 * Applies and reverts power-ups during play. PlacePowerUp fills the slot row from
 * GamePlayController.levelPowers, and AddPowerUp appends to that shared list and fills the first
 * empty slot. UsePowerUp shows an optional full-screen effect, refuses a second active power-up of
 * a category already in use (ClearQueue aside), and dispatches to the timer, queue, pizza, closet
 * or bonus bar. EndPowerUp frees the category and reverses the effect. Because activePowerUps is a
 * set of categories, at most one power-up of each tracked category runs at a time.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PowerUpController : MonoBehaviour {

	public List<PowerUpSlot> Slots;
	private List<PowerUp> currentPowerUps;
	public NightTimer nightTimer;
	public QueueController queue;
	public PizzaController pizza;
	public IngredientController closet;
	public BonusBarController bonus;
	/// <summary>
	/// Holds the categories currently in effect; it is filled by UsePowerUp and emptied by
	/// EndPowerUp or by a failed use.
	/// </summary>
	private HashSet<PowerUp.PowerTypeCategory> activePowerUps;
	public Image FullScreenEffectLayer;
	public float HidePosY = -300;

	private void Awake() {
		activePowerUps = new HashSet<PowerUp.PowerTypeCategory>();
	}

	private void Start() {
		GamePlayController.Instance.onGameEnd += OnEndQueue;
	}

	private void OnEndQueue() {
		GetComponent<RectTransform>().DOMoveY(HidePosY, 2);
	}

	public void PlacePowerUp() {
		// The same list as levelPowers, so AddPowerUp changes GamePlayController's list too.
		currentPowerUps = GamePlayController.Instance.levelPowers;
		if (currentPowerUps != null) {
			for (int i = 0; i < Slots.Count; i++) {
				if (i < currentPowerUps.Count) {
					Slots[i].SetPowerUp(currentPowerUps[i]);
				} else {
					Slots[i].ClearPowerUp();
				}
			}
		}
	}

	/// <summary>
	/// When every slot is filled, the power-up is dropped and the list stays unchanged.
	/// PlacePowerUp must run first so that currentPowerUps is set.
	/// </summary>
	public void AddPowerUp(PowerUp powerup) {
		PowerUpSlot freeSlot = GetEmptySlot();
		if (freeSlot != null) {
			currentPowerUps.Add(powerup);
			freeSlot.SetPowerUp(powerup);
		}
	}

	public bool UsePowerUp(PowerUp selectedPower) {
		if (selectedPower.FullScreenEffect != null) {
			FullScreenEffectLayer.sprite = selectedPower.FullScreenEffect;
			FullScreenEffectLayer.gameObject.SetActive(true);
		}

		// ClearQueue is not tracked, so it can be used repeatedly and has no EndPowerUp case.
		if (selectedPower.PowerType != PowerUp.PowerTypeCategory.ClearQueue) {
			if (activePowerUps.Contains(selectedPower.PowerType)) {
				return false;
			}
			else {
				activePowerUps.Add(selectedPower.PowerType);
			}
		}

		switch (selectedPower.PowerType) {
			case PowerUp.PowerTypeCategory.TimeDelay:
				TimeDelay(selectedPower.FactorPower);
				break;
			case PowerUp.PowerTypeCategory.ScoreMoneyBonus:
				// The factor is truncated, so 2.7 becomes a money factor of 2.
				GamePlayController.Instance.FactorMoney = (int)selectedPower.FactorPower;
				break;
			case PowerUp.PowerTypeCategory.ScoreXPBonus:
				GamePlayController.Instance.bonusBar.SetBonusFactor(selectedPower.FactorPower);
				break;
			case PowerUp.PowerTypeCategory.ClearQueue:
				// Returns the queue's result directly, so this path skips the double power-up
				// achievement check.
				return ClearQueue(selectedPower.FactorPower);
			case PowerUp.PowerTypeCategory.FrozenPizza:
				// A failed use removes the category again so that the power-up can be retried.
				if (!FrozenPizza(selectedPower)) {
					activePowerUps.Remove(selectedPower.PowerType);
					return false;
				}
				break;
			case PowerUp.PowerTypeCategory.LightRecipe:
				if (!LightRecipe()) {
					activePowerUps.Remove( selectedPower.PowerType );
					return false;
				}
				break;
			case PowerUp.PowerTypeCategory.HotBonus:
				bonus.EnableHotBonus();
				break;
			case PowerUp.PowerTypeCategory.InstantBurn:
				pizza.EnableInstantBurn();
				break;
		}
		// The achievement fires when exactly two categories are active during a rush.
		if ( GamePlayController.Instance.isPizzaRush && activePowerUps.Count == 2 ) {
			GameController.Instance.Achievements.AddAchievement( "YOUR_ACHIEVEMENT_ID_DOUBLE_POWERUPS" );
		}
		return true;
	}

	/// <summary>
	/// ClearQueue and FrozenPizza have no case here; for every power-up, the category is freed and
	/// any effect layer is hidden.
	/// </summary>
	public void EndPowerUp(PowerUp selectedPower) {
		activePowerUps.Remove(selectedPower.PowerType);
		
		if (selectedPower.FullScreenEffect != null) {
			FullScreenEffectLayer.gameObject.SetActive(false);
		}

		switch (selectedPower.PowerType) {
			case PowerUp.PowerTypeCategory.TimeDelay:
				EndTimeDelay(selectedPower.FactorPower);
				break;
			case PowerUp.PowerTypeCategory.ScoreMoneyBonus:
				GamePlayController.Instance.ResetFactorMoney();
				break;
			case PowerUp.PowerTypeCategory.ScoreXPBonus:
				GamePlayController.Instance.bonusBar.ResetFactorXP();
				break;
			case PowerUp.PowerTypeCategory.LightRecipe:
				closet.UnSetLightIngredients();
				break;
			case PowerUp.PowerTypeCategory.HotBonus:
				bonus.DisableHotBonus();
				break;
			case PowerUp.PowerTypeCategory.InstantBurn:
				pizza.DisableInstantBurn();
                break;
		}
	}

	public void TimeDelay(float factorPower) {
		nightTimer.SetFroozenState();
		nightTimer.SpeedFactor = factorPower;
		GameController.Instance.Mixer.SetUpFroozenEffect(true);
	}

	/// <summary>
	/// Restores the speed through ReleaseOriginalSpeed; factorPower is not read.
	/// </summary>
	public void EndTimeDelay(float factorPower) {
		nightTimer.SetNormalState();
		nightTimer.ReleaseOriginalSpeed();
		GameController.Instance.Mixer.SetUpFroozenEffect(false);
	}

	public bool ClearQueue(float factorPower) {
		return queue.ClearQueue(factorPower);
	}

	/// <summary>
	/// Short-circuit order: there must be a current recipe, the oven's CheckCurrentPizza(false)
	/// must be negative, and only then is the frozen animation attempted; its result decides
	/// success.
	/// </summary>
	public bool FrozenPizza(PowerUp selectedPowerUp) {
		return queue.CurrentRecipe != null && pizza.Oven.CheckCurrentPizza(false) < 0 && pizza.AnimateFrozenPizza();
	}

	private bool LightRecipe(){
		if(queue.CurrentRecipe != null){
			closet.SetLightIngredients();
			return true;
		} else {
			return false;
		}
	}

	private PowerUpSlot GetEmptySlot() {
		foreach (PowerUpSlot slot in Slots) {
			if (slot.IsEmpty) {
				return slot;
			}
		}

		return null;
	}

}
