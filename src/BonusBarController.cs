/*
 * Turns a draining combo meter into an XP multiplier shown on a UI bar and label. CountCombo
 * raises the private float meter by a fixed step, Update drains it each frame and redraws the bar,
 * and Zero empties it on a miss. Reaching the configured maximum starts a timed bonus during which
 * draining pauses. Every write through the private value property refreshes the label, and
 * ShowBonusCount plays a tweened "+N" popup; Start must run first, since it reads the
 * configuration and derives the step sizes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BonusBarController : MonoBehaviour {

	public Image BonusBar;
	private float _value;
	private int reachedValue = 0; // comboIndex
	public Color FireParticleNormalColor; // Color of the fire particle when the combo is NOT active.
	public Color FireParticleBonusColor; // Color of the fire particle when the combo IS active.
	public RandomSound BonusMissSounds; // play sound when SM misses ingredient and enters "no combo" state

	/// <summary>
	/// Integer multiplier: the meter plus one, times FactorXP, truncated. Example: meter 1.4 and
	/// factor 2 give 2.4 × 2 = 4.8, shown as 4; an empty meter with factor 1 gives 1.
	/// </summary>
	public int Value { 
		get {return (int) ((_value+1f) * FactorXP);} 
	}
	public float FactorXP { 
		get; 
		private set;
	}
	/// <summary>
	/// Writing here instead of _value keeps BonusValueText in step; Update assigns it every frame
	/// while draining, so the label is rewritten each frame.
	/// </summary>
	private float value{
		get{ return _value; }
		set {	_value = value; 
				UpdateBonusValueText ();
			}
	}
	
	public float InitialFactorXP =1f;
	public float InitialFillValue = 0.1f;
	public float EndFillValue = 1f;
	public bool IsActive = true;

	private int oldValue;
	
	public AudioSource audiosourceExcellent;
	public AudioSource audiosourceCombo;
	public AudioSource audiosourceGotXp;

	private PizzaRushController rushController;

	public GameObject Coin;
		
	private CanvasGroup canvas;
	
	private GameConfiguration conf;
	
	private bool IsBonusActive;
	private bool IsHotBonusPowerUpActive;
	
	private float _time;

	private int bonus;
	
	private bool isToCountCombo;

	private float diffFillValue;
	private float IncreasePerIngredient;

	public Text BonusValueText;

	private Tween shakeTween;

	public GameObject TargetBonus;

	public Vector3 BonusCountStartPosition;
	public CanvasGroup BonusCountEffect;
	public ParticleSystem BonusCountEmitter;
	private Vector3 initialBonusCountEffectScale = new Vector3(0.3f, 0.3f, 0.3f);

	public Color BonusValue1x;
	public Color BonusValue2x;
	public Color BonusValue3x;
	public Color BonusValue4x;

	void Awake() {
		canvas = GetComponent<CanvasGroup> ();
		isToCountCombo = true;
	}
	
	// Use this for initialization
	void Start () {
		GamePlayController gameInstance = GamePlayController.Instance;
		gameInstance.onGameEnd += SelfHide;
		gameInstance.onGamePause += SelfDeactivate;
		gameInstance.onGameResume += SelfActivate;

		// Left null outside pizza rush, which makes CountCombo skip the power-up gift.
		rushController = gameInstance.isPizzaRush ? gameInstance.RushController : null;

		conf = GameController.Instance.Configuration;
		
		diffFillValue = EndFillValue - InitialFillValue;

		// One meter step per counted ingredient. Example: 4 divisions and a maximum of 3 give 1/8
		// = 0.125, so 24 ingredients fill an empty meter to 3.
		IncreasePerIngredient = 1f/(conf.BonusDivisions + conf.BonusMaxValue + 1);

		BonusCountStartPosition = BonusCountEffect.transform.localPosition;
		ResetBonusCount();
		ResetFactorXP();
	}

	void SelfDeactivate(){
		IsActive = false;
	}

	void SelfHide(){
		GetComponent<CanvasGroup>().DOFade(0, 1).SetDelay(0.4f).OnComplete (SelfDeactivate);
		BonusCountEmitter.Stop ();
	}

	void SelfActivate(){
		IsActive = true;
	}

	void Update () {
		// Nothing here runs during the hot-bonus power-up, so the meter stays pinned at its
		// maximum until DisableHotBonus.
		if (IsActive && !IsHotBonusPowerUpActive) {
			if (IsBonusActive) {
				// During a bonus the meter neither drains nor redraws; when the BonusDuration
				// timer runs out the animation resets and the meter empties at once.
				_time-=Time.deltaTime;
				if (_time <= 0) {
					DisableBonus ();
					IsBonusActive = false;
					value = 0;
				}
			} else {
				// Drains one step every BonusDecreaseSpeed seconds, clamped at zero.
				value = Mathf.Max(value - IncreasePerIngredient/conf.BonusDecreaseSpeed*Time.deltaTime, 0);
				// Maps 0..BonusMaxValue onto InitialFillValue..EndFillValue; with the defaults 0.1
				// and 1, an empty meter shows 0.1 and a full one 1.0.
				BonusBar.fillAmount = diffFillValue * value/conf.BonusMaxValue + InitialFillValue;
			}
		}
	}

	private void AnimateMessage(){
		GamePlayController.Instance.FeedBackMessage.AnimateMessage(Random.Range(0, 3));
	}
	
	public void HideBonus(){
		// Stops CountCombo from raising the meter, and the zero alpha also makes ShowBonusCount
		// skip its popup.
		isToCountCombo = false;
		canvas.alpha = 0;
	}

	public void EnableHotBonus(){
		IsHotBonusPowerUpActive = true;
		IsBonusActive = false;
		value = conf.BonusMaxValue;
		AnimateBonus ();
		UpdateBonusValueText();
	}

	public void DisableBonus(){
		GetComponent<Animator>().Play("Default");
	}

	
	public void DisableHotBonus(){
		DisableBonus();
		value = 0;
		IsHotBonusPowerUpActive = false;
		UpdateBonusValueText();
	}

	
	public void AnimateBonus(){
		_time = conf.BonusDuration;
		IsBonusActive = true;
		if(audiosourceExcellent) {
			audiosourceExcellent.Play();
		}
		GetComponent<Animator>().Play("AnimaHotBonus");
	}

	public void AnimateLoop(){
		GetComponent<Animator>().Play("AnimaHotBonusLoop");
	}
	
	
	
	public void CountCombo(){
		// Captured before the increment so the integer multiplier can be compared afterwards.
		oldValue = Value;
		if (isToCountCombo) {
			value = Mathf.Min(value+IncreasePerIngredient, conf.BonusMaxValue);
			// A shake starts only when the previous one has finished, so rapid ingredients don't
			// stack scale shakes.
			bool startsNewSwing = shakeTween == null || !shakeTween.IsActive();

			if (startsNewSwing) {
				shakeTween = transform.DOShakeScale (0.35f, 0.5f, 10, 90, true).SetAutoKill ();
			}

			
			if (oldValue < Value) {
				if (startsNewSwing) {
					BonusValueText.transform.DOShakeScale (1f, 0.5f, 8, 90, true);
				}

				// reachedValue is a high-water mark: the combo sound plays once per new multiplier
				// level until Zero clears it.
				if (reachedValue < Value) {
					reachedValue = Value;
					audiosourceCombo.Play ();
				}


			}
			
			
			// Triggers the timed bonus once per fill; the IsBonusActive check stops it restarting
			// while a bonus already runs.
			if (value >= conf.BonusMaxValue && !IsBonusActive && gameObject.activeSelf) {
				if(rushController != null){
					rushController.GeneratePowerUpGift();
				}
				AnimateMessage();
				AnimateBonus();
			}
		}
	}
	
	
	
	public void ShowBonusCount(Recipe pizza){
		if (canvas.alpha > 0) {
			bonus = pizza.ScoreXp * Value;
			if (bonus > 0) {
				BonusCountEmitter.Play ();
				BonusCountEffect.GetComponent <Text> ().text = "+" + bonus.ToString ();
				BonusCountEffect.alpha = 0;
				BonusCountEffect.transform.localScale = initialBonusCountEffectScale;
				BonusCountEffect.transform.localPosition =  BonusCountStartPosition; 

				// Timeline: 0.4 s pause, 0.2 s fade-in with grow and move, 0.2 s hold, then 0.3 s
				// flight to TargetBonus while fading out, about 1.1 s before ResetBonusCount.
				Sequence xpSequence = DOTween.Sequence ();
				xpSequence.AppendInterval (0.4f);
				xpSequence.Append (BonusCountEffect.DOFade (1, 0.1f).SetEase (Ease.OutQuad).OnStart(audiosourceGotXp.Play));
				xpSequence.Join (BonusCountEffect.transform.DOScale (Vector3.one, 0.2f));
				xpSequence.Join (BonusCountEffect.transform.DOLocalMove (new Vector3 (300, -340, 0), 0.2f).SetEase (Ease.OutQuad));
				xpSequence.AppendInterval (0.2f);
				xpSequence.Append (BonusCountEffect.transform.DOMove (TargetBonus.transform.position, 0.3f).SetEase (Ease.OutQuad));
				xpSequence.Join (BonusCountEffect.transform.DOScale (new Vector3 (1, 1, 1), 0.3f));
				xpSequence.Join (BonusCountEffect.DOFade (0, 0.3f));
				xpSequence.OnComplete (ResetBonusCount);

			}
		}
	}
	
	void ResetBonusCount(){
		// With a boosted factor the fire particles keep playing; they stop only once the factor is
		// back to its initial value.
		if (FactorXP == InitialFactorXP) {
			BonusCountEmitter.Stop();
		}

		BonusCountEffect.alpha = 0;
		BonusCountEffect.transform.localScale = initialBonusCountEffectScale;
		BonusCountEffect.transform.localPosition = BonusCountStartPosition; 
	}
	
	public void Zero(){
		// A miss is ignored while either bonus runs.
		if (!IsHotBonusPowerUpActive && !IsBonusActive) {
			value = 0;
			BonusMissSounds.PlaySound();
			reachedValue = 0; // comboIndex goes back to 0

		}
	}

	public void SetBonusFactor(float factorXP){
		FactorXP = factorXP;
		UpdateBonusValueText();
		var main = BonusCountEmitter.main;
		main.startColor = (ParticleSystem.MinMaxGradient)FireParticleBonusColor;
		BonusCountEmitter.Play ();
	}

	public void ResetFactorXP(){
		FactorXP = InitialFactorXP;
		BonusCountEmitter.Stop ();
		var main = BonusCountEmitter.main;
		main.startColor = (ParticleSystem.MinMaxGradient)FireParticleNormalColor; // Change back to normal color
		UpdateBonusValueText();
	}

	private void UpdateBonusValueText(){
		BonusValueText.text = Value + "X";

		// Colour follows the meter's whole part, not the displayed multiplier; a whole part of 4
		// or more keeps the last colour set.
		switch ((int)_value) {
		case 0:
			BonusValueText.color = BonusValue1x; 
			break;
		case 1:
			BonusValueText.color = BonusValue2x;  
			break;
		case 2:
			BonusValueText.color = BonusValue3x; 
			break;
		case 3:
			BonusValueText.color = BonusValue4x; 
			break;
		}

	}

}
