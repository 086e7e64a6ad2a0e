/*
 * A drop slot for one chosen power-up: loadPowerUp shows its icon and clear button, plus
 * FactorPower as an amount for FrozenPizza, and remembers the source node; clearing hides all
 * this, returns one unit to that node and hides the parent window's details.
 */
using UnityEngine;
using UnityEngine.UI;

public class DropItem : MonoBehaviour {
	
	public PowerUp _powerup { get; private set; }
	public windowPowerUp _parent;
	public Image image;
	public Text AmountFactor;
	public GameObject button;

	public AudioSource buttonSound;

	public void Start(){
		forcedPowerUpClear();
	}

	private PowerUpNodeSelect _item;
	public void loadPowerUp(PowerUp powerup, PowerUpNodeSelect parent){
		_item = parent;
		image.gameObject.SetActive(true);
		image.sprite = powerup.Icon;
		_powerup = powerup;
		button.gameObject.SetActive(true);

		if (powerup.PowerType == PowerUp.PowerTypeCategory.FrozenPizza) {
			AmountFactor.gameObject.SetActive(true);
			AmountFactor.text = powerup.FactorPower.ToString ();
		} else {
			AmountFactor.gameObject.SetActive(false);
		}
	}

	public void clearPowerUp(){
		if (_powerup == null) return;

		// On level 2 the choice is locked: a notification is raised and the slot keeps its
		// power-up.
		if (PlayerDataManager.Instance.levelID == 2) {
			NotificationController.Instance.AddNotification("NOTIFICATION_TUTORIAL_POWERUP_CANTCHANGE",LanguageManager.Get("NOTIFICATION_TUTORIAL_POWERUP_CANTCHANGE"),Notification.TypeOf.alert,true);
			return;		
		}
		buttonSound.Play();
		AmountFactor.gameObject.SetActive(false);
		forcedPowerUpClear();
	}

	private void forcedPowerUpClear(){
		button.SetActive(false);
		image.gameObject.SetActive(false);
		// This is null at Start, so the initial clear gives nothing back.
		if(_item!=null)
			_item.refreshAmount(1);
		_powerup = null;
		_item = null;

		AmountFactor.gameObject.SetActive(false);

		_parent.hideDetails();
	}
}
