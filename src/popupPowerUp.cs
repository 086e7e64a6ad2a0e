/*
 * Shows a power-up purchase pop-up that stays open across repeated buys. Each confirmForm asks the
 * owning PowerUpNode to buy. A positive quantity updates the count text, plays a sound and flashes
 * the icon, which scales up and fades, and further buys are blocked until that fade finishes. A
 * result of zero or less, or rejectForm, plays the closing tween and destroys the pop-up, and no
 * callback is sent.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class popupPowerUp : MonoBehaviour {

    public UnityEngine.UI.Text Name;
    public UnityEngine.UI.Text Price;
    public UnityEngine.UI.Text Desc;
    public UnityEngine.UI.Text About;
    public UnityEngine.UI.Image Icon;
    public UnityEngine.UI.Image FlashIconOnBuy;
    public Text amountFactor;
    public GameObject window;

    PowerUp id;
    PowerUpNode currentPowerUpNode;
    public AudioSource OnBuyPowerUp;
    Image _image;
    /// <summary>
    /// Cleared for the 0.5 s flash after each successful buy, so taps during the flash are ignored.
    /// </summary>
    bool canBuy = true;

    #region LifeCycle ########################################################
    void Awake()
    {
        gameObject.SetActive(false);
        _image = GetComponent<Image>();
        // The flash image stays fully transparent until a buy happens.
        FlashIconOnBuy.color = new Color(1f,1f,1f,0f);
    }
    #endregion

    #region Public Methods ###################################################
    public void initAlert(PowerUp reference, int amount, PowerUpNode powerUpNode)
    {
        id = reference;
        gameObject.SetActive(true);
        GetComponent<AudioSource>().Play();
        Icon.sprite = id.Icon;
        FlashIconOnBuy.sprite = id.Icon;
        Name.text = LanguageManager.Get("POWERUP_" + id.ID);
        Desc.text = LanguageManager.Get("POPUP_POWERUP_DESC", amount);
        About.text = reference.GetAbout();
        Price.text = id.Price.ToString();
        currentPowerUpNode = powerUpNode;
        // The factor text is shown only for FrozenPizza power-ups.
        if (id.PowerType == PowerUp.PowerTypeCategory.FrozenPizza)
        {
            amountFactor.text = id.FactorPower.ToString();
        }else{
            amountFactor.gameObject.SetActive(false);
        }

        AnimationIn();
        window.transform.DOScale(Vector3.zero, 0.5F).From().SetEase(Ease.OutBack);
        
    }

    public void confirmForm()
    {
        if (!canBuy)
            return;

        // The return value of AttemptToBuy is shown in Desc as the new count, and zero or less
        // closes the pop-up instead.
        int quantity = currentPowerUpNode.AttemptToBuy();
        
        if (quantity >0)
        {
            // Resets the flash to opaque at normal scale before each run, because the previous
            // flash left it transparent at 3x scale.
            FlashIconOnBuy.color = Color.white;
            FlashIconOnBuy.transform.localScale = Vector3.one;
            FlashIconOnBuy.DOFade(0, 0.5f).OnComplete(ReleaseCanBuy);
            FlashIconOnBuy.transform.DOScale(Vector3.one * 3f,0.3f);
            Desc.text = LanguageManager.Get("POPUP_POWERUP_DESC", quantity);
            OnBuyPowerUp.Play();
            canBuy = false;
        }else{
            AnimationOut();
        }
    }

    void ReleaseCanBuy()
    {
        canBuy = true;
    }

    public void rejectForm()
    {
        AnimationOut();
    }
    #endregion

    #region Private Methods ##################################################
    void DestroyAlert()
    {
        if (gameObject)
            Destroy(gameObject);
    }

    void AnimationIn()
    {
        _image.DOFade(0F, 0.3F).From();
    }

    void AnimationOut()
    {
        window.transform.DOScale(Vector3.zero, 0.3F);
        _image.DOFade(0F, 0.5F).OnComplete(DestroyAlert);
    }
    #endregion
}
