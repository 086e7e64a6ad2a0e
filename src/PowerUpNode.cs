/*
 * Shows one power-up in a shop list and handles buying it. buildNode fills the texts and icon from
 * the PowerUp. DoClick opens the alert controller's power-up popup with this node, and
 * AttemptToBuy is the purchase step that updates the shown count.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerUpNode : MonoBehaviour {

    public Text title;
    public Image icon;
    public Text amount;
    public Text price;
    public Text amountFactor;
    public PowerUp id;
    public GameObject amountDisplay;

    int currentAmount;

    public void buildNode(PowerUp reference, int cAmount)
    {
        id = reference;
        currentAmount = cAmount;

        title.text = LanguageManager.Get("POWERUP_"+id.ID);
        amount.text = currentAmount.ToString();
        // With none owned, the count badge stays hidden until a purchase shows it.
        if(currentAmount == 0){
            amountDisplay.SetActive(false);
        }
        price.text = id.Price.ToString();
        icon.sprite = id.Icon;
        // The factor text applies only to frozen pizza power-ups; other types hide it.
        if(id.PowerType == PowerUp.PowerTypeCategory.FrozenPizza) {
            amountFactor.text = id.FactorPower.ToString();
        }
        else {
            amountFactor.gameObject.SetActive(false);
        }
    }

    public void DoClick(){
        InterfaceControllerManager.Instance.alertController.initPowerupPopUp(id, currentAmount, this);
    }

    /// <summary>
    /// Returns the new owned count after a successful unlock. When GameController refuses the
    /// unlock, it shows the not-enough-money alert and returns -1.
    /// </summary>
    public int AttemptToBuy(){
        if(GameController.Instance.unlockPowerUp(id)){
            currentAmount+=1;
            amountDisplay.SetActive(true);
            amount.GetComponent<Text>().text = currentAmount.ToString();
            NotificationController.Instance.AddNotification("NOTIFICATION_UNLOCKPOWERUP_" + id.ID, LanguageManager.Get("NOTIFICATION_UNLOCKPOWERUP"),Notification.TypeOf.unlockPowerup, true);
            return currentAmount;
        }
        else{
            InterfaceControllerManager.Instance.alertController.initNoMoneyAlert(LanguageManager.Get("ERROR_NOTENOUGHTMONEYPOWERUP"));
            return -1;
        }
    }
}
