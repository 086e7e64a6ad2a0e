/*
 * Represents one selectable power-up in the power-up window and tracks how many the player still
 * has to place. Select moves one into a free slot from the parent window and lowers the count
 * through refreshAmount. refreshAmount also sets the node's look: dimmed with the count hidden at
 * zero, fully shown above zero. Full, Active and Desactive apply those looks, and showDetail lets
 * the parent window describe the power-up.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerUpNodeSelect : MonoBehaviour {

    public GameObject title, icon, amount;
    public GameObject amountContainer;
    public Text amountFactor;

    public PowerUp id { get; private set; }

    windowPowerUp _parent;
    int currentAmount;
    float timer;

    public void buildNode(PowerUp reference, int cAmount, windowPowerUp parent, GameObject control)
    {
        this.gameObject.transform.SetParent(control.transform, false);


        id = reference;
        currentAmount = cAmount;
        _parent = parent;

        if (id.PowerType == PowerUp.PowerTypeCategory.FrozenPizza) {
            amountFactor.text = id.FactorPower.ToString();
        }
        else {
            amountFactor.gameObject.SetActive(false);
        }
        title.GetComponent<Text>().text = LanguageManager.Get("POWERUP_"+id.ID);
        amount.GetComponent<Text>().text = currentAmount.ToString();
        icon.GetComponent<Image>().sprite = id.Icon;
    }


    public void refreshAmount(int num)
    {
        // A change that would drop the count below zero is ignored, but the text and look are
        // still refreshed.
        if(currentAmount+ num >= 0)
            currentAmount += num;
        
        amount.GetComponent<Text>().text = currentAmount.ToString();

        if (this.gameObject.activeSelf)
        {
            if (currentAmount == 0)
            {
                Full();
            }
            else if (currentAmount > 0)
            {
                Active();
            }
        }
        else
        {
            // An inactive node is re-enabled only once it has stock again; at zero it stays
            // hidden.
            if (currentAmount > 0)
            {
                Active();
            }
        }
    }

    public void Select()
    {
        // Without stock, or when the parent has no free slot, nothing is placed, but the details
        // are still shown.
        if(currentAmount > 0) {
            DropItem item = _parent.getAvaiableSlot();
            if(item != null) {
                item.loadPowerUp(id, this);
                refreshAmount(-1);
            }
        }

        _parent.showDetails(id);
    }

    public void Full()
    {
        this.GetComponent<CanvasGroup>().alpha = .5f;
        amountContainer.SetActive(false);
    }
    public void Desactive()
    {
        this.gameObject.SetActive(false);
    }
    public void Active()
    {
        this.gameObject.SetActive(true);
        if (currentAmount == 0)
        {
            // Gives the same dimmed look that Full sets.
            this.GetComponent<CanvasGroup>().alpha = .5f;
            amountContainer.SetActive(false);
        }else
        {
            amountContainer.SetActive(true);
            this.GetComponent<CanvasGroup>().alpha = 1;
        }
    }
    public void showDetail()
    {
        _parent.showDetails(id);
    }

    void OnDestroy() {
    }
}
