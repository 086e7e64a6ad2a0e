using UnityEngine;
using UnityEngine.UI;

using DG.Tweening; 

/// <summary>
/// A power-up button: runs the power's countdown ring and then empties itself, except frozen-pizza
/// powers, which keep going until their uses run out.
/// </summary>
public class PowerUpSlot : MonoBehaviour {

	public bool IsActive = true;
	public bool IsEmpty = true;

	public Image OnActivateEffect;

	private PowerUp ActivePowerUp; 
	private float timer;
	private bool IsTimerRunning;

	public Image TimerOverlay;
	public Image ImageOverlay;
	public Image ImageBackground;
	public Text AmountText;

	private CanvasGroup canvas;
	private bool wasted;

	private float amount;

	void Awake(){
		
		this.canvas = GetComponent<CanvasGroup>();

		//desabilita o texto de pontos extras no awake
		this.AmountText.gameObject.SetActive(false);
		this.OnActivateEffect.color = new Color(1f,1f,1f,0f);
	}

	private void Start(){
		GamePlayController.Instance.onGameEnd += this.SelfDeactivate;
		GamePlayController.Instance.onGamePause += this.SelfDeactivate;
		GamePlayController.Instance.onGameResume += this.SelfActivate;
	}

	void Update(){

		if (!this.IsActive) {
			return;
		}

		if (this.IsTimerRunning) {
			
			if (timer > 0) {
				timer -= Time.deltaTime;
				///Atualiza o aro vermelho que informa o tempo restante
				TimerOverlay.fillAmount = timer / ActivePowerUp.TimePower;
				ImageOverlay.fillAmount = TimerOverlay.fillAmount;
			} else {
				IsTimerRunning = false;
				timer = 0;
				GamePlayController.Instance.EndPowerUp(ActivePowerUp);
				ImageOverlay.fillAmount = 1f;

				///Para os ingredientes congelados, nao zera no sender de forma proposital
				///Sendo assim, a quantidade deve ser abatida do power-up
				///verifica quantidade, e caso menor ou igual a 0, ja zera o slot para novo PowerUp
				if (ActivePowerUp.PowerType != PowerUp.PowerTypeCategory.FrozenPizza) {
					ClearPowerUp();
				} else {
					// Frozen-pizza powers are decremented on each activation, so the slot remains
					// while uses are left.
					if (amount <= 0)
						ClearPowerUp();
					else
						AmountText.text = amount.ToString() ;
				}
					
				TimerOverlay.enabled = false;
			}
		}
	}

	private void SelfDeactivate(){
		this.IsActive = false;
	}

	private void SelfActivate(){
		this.IsActive = true;
	}

	public void SetPowerUp(PowerUp powerUp){
		this.ActivePowerUp = powerUp;
		this.ImageOverlay.sprite = powerUp.SpritePowerUp;
		this.ImageBackground.sprite = powerUp.SpritePowerUp;

		this.canvas.interactable = true;
		this.canvas.alpha = 1;
		this.IsEmpty = false;
		this.wasted = false;

		switch(powerUp.PowerType){
		case PowerUp.PowerTypeCategory.FrozenPizza: {
			AmountText.gameObject.SetActive (true);
			// For frozen pizza, FactorPower is the number of uses.
			amount = powerUp.FactorPower;
			AmountText.text = amount.ToString ();
			break;
			}
		}
	}

	public void ClearPowerUp(){
		this.ActivePowerUp = null;
		this.canvas.interactable = false;
		this.canvas.alpha = 0;
		this.IsEmpty = true;
		this.wasted = false;
		amount = 0;

		AmountText.gameObject.SetActive (false);
	}

	public void ActivatePowerUp(){

		// Se sinaliza um slot como ativo, EXISTE um poder no slot, e o jogo avisa que ele pode ser usado
		if (this.IsTimerRunning) {
			return;
		}
		if (!this.IsActive) {
			return;
		}
		// The game decides whether the power may be used; wasted tells it whether this slot was
		// already spent once.
		if (!GamePlayController.Instance.UsePowerUp (ActivePowerUp,wasted)) {
			return;
		}

		wasted = true;
		amount--;

		GetComponent<AudioSource> ().Play ();

		//Timing for powerups 
		this.IsTimerRunning = true;
		this.timer = ActivePowerUp.TimePower;
		this.TimerOverlay.enabled = true;

		//anima aro em volta do icone do power up
		OnActivateEffect.sprite = ActivePowerUp.Icon;
		OnActivateEffect.color = Color.white;
		OnActivateEffect.transform.localScale = Vector3.one;
		OnActivateEffect.DOFade (0,1f);
		OnActivateEffect.transform.DOScale (Vector3.one*4,1f);
	}
}
