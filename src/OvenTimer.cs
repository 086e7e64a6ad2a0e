/*
 * Times one oven's bake: StartTimer marks it busy with the recipe, cost and oven, and when the
 * timer stops it frees itself, notifies the oven and flies a finished-pizza icon toward the oven's
 * coin. The icon's sequence is built once, paused, and replayed each bake; ResetDonePizza rewinds
 * it back to the timer's spot.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class OvenTimer : AbstractSpriteTimer {

	private Recipe cookingPizza;
	private int cost;
	private OvenController oven;

	private Image control;

	public Sprite EmptyImage;
	public RectTransform DonePizza;

	private GameObject prefab;

	private AudioSource audiosource;
	private CanvasGroup canvas;

	public Sprite BusyImage;

	public Boolean IsBusy { get; private set; }

	private Sequence DonePizzaAnimation;
	private RectTransform rectTransform;

	void Awake(){
		this.control = this.GetComponent<Image>();
		this.canvas = this.GetComponent<CanvasGroup>();
		this.audiosource = this.GetComponent<AudioSource>();
		this.rectTransform = this.GetComponent<RectTransform>();
		this.IsBusy = false;
	}

	private void ResetDonePizza(){
		if (this.DonePizzaAnimation != null){
			this.DonePizzaAnimation.Rewind(true);
		}
		this.DonePizza.gameObject.SetActive(false);
		this.DonePizza.position = this.rectTransform.position;
		this.DonePizza.localScale = new Vector3(0.8f, 0.8f);
	}

	public void StartTimer(float durationInSeconds, Recipe pizza,int cost, OvenController oven){

		// Built only on the first bake, so the coin position passed to DOMove is fixed from the
		// oven given then.
		if (this.DonePizzaAnimation == null) {
			
			//Desativa o bonus da pizza no animation, para não atrapalhar no growPower
			if(GamePlayController.Instance.isPizzaRush)
				this.DonePizza.GetChild(0).gameObject.SetActive(false);
			
			this.DonePizzaAnimation = DOTween.Sequence();
			this.DonePizzaAnimation.Append(this.DonePizza.DOScale(Vector3.zero, 1.2f).SetEase(Ease.InBack) );
			this.DonePizzaAnimation.Join(this.DonePizza.DOMove(oven.Coin.transform.position, 1.1f).SetEase(Ease.InBack));
			// On completion the icon is hidden and returned to the timer at 0.8 scale, ready for
			// the next replay.
			this.DonePizzaAnimation.OnComplete(this.ResetDonePizza);
			this.DonePizzaAnimation.Pause();
		}

		this.canvas.alpha = 1;
		this.canvas.interactable = true;
		this.canvas.blocksRaycasts = true;
		this.control.sprite = this.BusyImage;
		this.cookingPizza = pizza;
		this.Duration = durationInSeconds;
		this.IsPlaying = true;
		this.IsBusy = true;
		this.oven = oven;
		this.cost = cost;
	}

	protected override void OnTimerStop (){
		// Resetting first makes an icon still in flight restart from the oven instead of from
		// where it was.
		this.ResetDonePizza();
		this.Reset();
		this.control.sprite = this.EmptyImage;
		audiosource.Play();
		if (this.oven.OnPizzaReady != null) this.oven.OnPizzaReady();
		this.oven.ReportBakedPizza ();
		PlayDonePizzaAnimation ();
		this.IsBusy = false;
		this.oven.TimerStopped(cookingPizza, cost);
	}

	void PlayDonePizzaAnimation(){
		// In pizza rush the profit label is left as it is.
		if(!GamePlayController.Instance.isPizzaRush)
			this.DonePizza.GetComponentInChildren<Text>().text = this.cookingPizza.GetProfitFor(this.cost,GameController.Instance.Configuration).ToString();
		this.DonePizza.gameObject.SetActive(true);
		this.DonePizzaAnimation.Play();
	}
}
