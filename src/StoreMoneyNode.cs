/*
 * One entry in the money store. buildNode fills its labels from an ItemStore. Coin packages are
 * then hidden until SetPriceAndActivate supplies a price, while video packages stay visible, with
 * the button enabled only when a rewarded ad is ready. A click either asks the store's purchaser
 * to buy the consumable or shows the ad. The ad callback hands its result to Update, which grants
 * or refuses the reward and refreshes the button.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Advertisements;

public class StoreMoneyNode : MonoBehaviour {


    public Text price;
    public Text amount;
    public Button buttonBnt;
    public Image icon;
    public ItemStore id;
    public Color freeColor;
    private StoreMoneyController store;

    /// <summary>
    /// Set by the ad callback together with callbackResult and consumed by Update; a second result
    /// arriving before the next frame would replace the first.
    /// </summary>
    private bool checkResult = false;
    private ShowResult callbackResult;

    public void buildNode (ItemStore reference, StoreMoneyController store) {
        this.id = reference;
        this.store = store;
        // A price of 0 or less marks the package free, shown with the free label and freeColor.
        // For coin packages, the label set here is replaced when SetPriceAndActivate runs.
        if (this.id.Price > 0)
        {
            if (id.Type == ItemStore.TypeOf.Coin)
                this.price.text = LanguageManager.Get("MENUCOIN_COST", this.id.Price);
            else
                this.price.text = LanguageManager.Get("MENUVIDEO_COST");

        }
        else
        {
            this.price.text = LanguageManager.Get("MENU_FREE");
            this.buttonBnt.image.color = freeColor;
        }
        this.amount.text = LanguageManager.Format("{0:N0}", id.Amount);
        this.icon.sprite = this.id.Icon;
        buttonBnt.interactable = true;

        // Video packages are shown at once; every other type stays inactive until
        // SetPriceAndActivate.
        if(id.Type == ItemStore.TypeOf.Video)
        {
            CheckAndUpdateVideoButtonInteractable();
        }else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Brings interactable in line with whether the reward zone has an ad ready. It is checked only
    /// when the node is built and after each ad result.
    /// </summary>
    private void CheckAndUpdateVideoButtonInteractable()
    {
        if (buttonBnt.interactable)
        {
            if (!Advertisement.IsReady(GameController.Instance.Configuration.RewardPromoVideoZone))
            {
                buttonBnt.interactable = false;
            }
        }else
        {
            if (Advertisement.IsReady(GameController.Instance.Configuration.RewardPromoVideoZone))
            {
                buttonBnt.interactable = true;
            }
        }
    }

    public void DoClick()
    {
        if (id.Type == ItemStore.TypeOf.Coin)
        {
            store.purchaser.BuyConsumable(this.id);

        }
        else
        {
            string zoneId = GameController.Instance.Configuration.RewardPromoVideoZone;
            if (Advertisement.IsReady(zoneId))
            {
                ShowOptions options = new ShowOptions();
                // The callback only records the outcome; the reward and notifications run in
                // Update on a later frame.
                options.resultCallback = results =>
                {
                    checkResult = true;
                    callbackResult = results;
                };
                Advertisement.Show(zoneId, options);
            }
        }
    }

    void Update()
    {
        if (checkResult)
        {
            checkResult = false;
            switch (callbackResult)
            {
                case ShowResult.Failed:
                    NotificationController.Instance.AddNotification("NOTIFICATION_FAIL_VIDEO", LanguageManager.Get("NOTIFICATION_FAIL_VIDEO"), Notification.TypeOf.buyOnStore, true);
                    CheckAndUpdateVideoButtonInteractable();
                    break;
                // A finished ad counts the view, checks the video achievements, posts a notice,
                // adds the package amount to the balance and refreshes the store's label.
                case ShowResult.Finished:
                    PlayerDataManager.Instance.WatchedVideo();
                    GameController.Instance.Achievements.CheckWatchedVideosAchievements();
                    NotificationController.Instance.AddNotification("NOTIFICATION_UNLOCKSTORE_" + this.id.ID, LanguageManager.Get("NOTIFICATION_RECEIVEGOLD", this.id.Amount), Notification.TypeOf.buyOnStore, true);
                    PlayerDataManager.Instance.EarnMoney(this.id.Amount, false);
                    store.UpdateMoneyValue();
                    CheckAndUpdateVideoButtonInteractable();
                    break;
                case ShowResult.Skipped:
                    NotificationController.Instance.AddNotification("NOTIFICATION_VIDEO_NOT_WATCHED" + this.id.ID, LanguageManager.Get("NOTIFICATION_VIDEO_NOT_WATCHED"), Notification.TypeOf.buyOnStore, true);
                    CheckAndUpdateVideoButtonInteractable();
                    break;
            }
        }
    }

    public void SetPriceAndActivate(string priceVal)
    {
        this.price.text = priceVal;
        gameObject.SetActive(true);
    }
}
