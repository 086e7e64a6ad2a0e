/*
 * Runs the night's countdown on AbstractSpriteTimer and turns the remaining time into a bonus. In
 * pizza rush StartTheNight always starts it afresh with fillIn off; otherwise only levels with
 * ShowTimer start it, also scheduling the hurry-up effect. Reaching the end calls NightTimeout,
 * while EndNight stops it and awards the bonus or ends bonus handling.
 */
using UnityEngine;

using DG.Tweening;
using UnityEngine.UI;

public class NightTimer : AbstractSpriteTimer {
	
	public Sprite FroozenBase;
	public Sprite FroozenProgress;

	public Sprite NormalBase;
	public Sprite NormalProgress;

	public NightTimerBonusAnimation BonusAnimation;
	float leftTime;

	public int secondsToHurryUp;
	public HurryUpController HurryUpEffect;

	public void SetFroozenState(){
		GetComponent<Image>().sprite = FroozenBase;
		gameObject.transform.Find("Progress").GetComponent<Image>().sprite = FroozenProgress;
	}

	public void SetNormalState(){
		GetComponent<Image>().sprite = NormalBase;
		gameObject.transform.Find("Progress").GetComponent<Image>().sprite = NormalProgress;
	}

	public void StartTheNight(float duration){

		if (GamePlayController.Instance.isPizzaRush) {
			this.Duration = duration;
			this.fillIn = false;
			this.Reset();
			this.IsPlaying = true;
		}
		else {
		
			if (GamePlayController.Instance.currentLevel.ShowTimer) {
				this.Duration = duration;
				this.IsPlaying = true;
				ReportOnTimeLeft(24f, this.PlayHurryUpEffect);
			}
		}

	}

	public void EndNight(){
		HurryUpEffect.NotifyStopByTimer();

		// Drops a pending hurry-up call if the night ends first.
		CancelInvoke("PlayHurryUpEffect");
		IsPlaying = false;

		// The unfilled share of the overlay is the fraction of time kept.
		leftTime = 1 - SpriteOverlay.fillAmount;

		if (GamePlayController.Instance.currentLevel != null && GamePlayController.Instance.currentLevel.ShowTimer)
			SetBonus();
		else GamePlayController.Instance.EndSetBonus();
	}

	private void SetBonus(){
		// Truncated to int; 0.3 left with a maximum of 100 gives 30.
		int bonus = (int)(this.leftTime * GameController.Instance.Configuration.BonusTimeMaxValue);
		BonusAnimation.Animate(bonus);
	}

	protected override void OnTimerStop (){
		GamePlayController.Instance.NightTimeout ();
	}

	public void AddTimeAmountRush(float amount){
		AddTimeAmount(amount);
		BonusAnimation.CountTimeRush();
	}

	public void UpdateDisplayAndAnimate(){
		this.UpdateFill();
		BonusAnimation.UpdateAnimationPosition();
		BonusAnimation.CountTimeRush();
	}

	private void PlayHurryUpEffect(){
		HurryUpEffect.NotifyPlayByTimer();
	}

}
