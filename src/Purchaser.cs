/*
 * Runs the coin store screen on top of one static PurchaserListener. On Start it checks the
 * network, shows a loading overlay, subscribes to the listener's events and starts initialization.
 * Once the store is ready it fills in the localized prices. A purchase is validated first, and the
 * store request is only sent after the overlay has faded in. A success credits the coins,
 * refreshes the balance and saves. A failure hides the overlay and shows an alert unless the user
 * cancelled. OnDestroy removes the subscriptions.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Purchasing;

public class Purchaser : MonoBehaviour
{
    /// <summary>
    /// Static so that it outlives this screen and PreLoad can start initialization before any
    /// Purchaser exists.
    /// </summary>
    private static PurchaserListener Listener;
    public StoreMoneyController storeController;
    public CanvasGroup OverlayLoading;

    public static void PreLoad()
    {
        if (Listener == null)
        {
            Listener = new PurchaserListener();
            Listener.Initialize();
        }
    }

    void Start()
    {
        if (Listener == null)
        {
            // Created without initializing; Initialize is only called below when the network is
            // reachable.
            Listener = new PurchaserListener();
        }

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            InterfaceControllerManager.Instance.alertController.initNotification(LanguageManager.Get("INTERNET_NOT_AVAILABLE"), null, null);
        }
        else
        {
            ShowLoader();

            Listener.OnInitialize += UpdateProductValues;

            Listener.OnProcessPurchase += GivePlayerMoney;
            Listener.OnProcessPurchaseFailed += HandlePurchaseFail;
            Listener.OnInitializeFailure += InitializeFailed;

            // Initialize returns true only when the store is already ready. OnInitialize will not
            // fire again in that case, so the prices are filled in here; otherwise they arrive
            // through the event.
            if (Listener.Initialize())
            {
                UpdateProductValues();
            }

            storeController = GetComponent<StoreMoneyController>();
        }
    }

    private void OnDestroy()
    {
        // If Start skipped the subscriptions because there was no network, removing handlers that
        // were never added has no effect.
        Listener.OnInitialize -= UpdateProductValues;
        Listener.OnProcessPurchase -= GivePlayerMoney;
        Listener.OnProcessPurchaseFailed -= HandlePurchaseFail;
        Listener.OnInitializeFailure -= InitializeFailed;
    }

    private void InitializeFailed(InitializationFailureReason error)
    {
        InterfaceControllerManager.Instance.alertController.initAlertWindow(LanguageManager.Get("PAYMENT_ERROR"), LanguageManager.Get("GUEST_CONFIRMATION"), null, null);
        HideLoader();
    }

    private void UpdateProductValues()
    {
        // Without an initialized listener there is no product list to read.
        if (!Listener.IsInitialized)
        {
            return;
        }

        HideLoader();
        foreach (var product in Listener.m_StoreController.products.all)
        {
            storeController.SetProductValue(product.definition.id, product.metadata.localizedPriceString);
        }
    }

    private void GivePlayerMoney(ItemStore currentItem, string transactionID)
    {
        NotificationController.Instance.AddNotification("PURCHASE_" + currentItem.ID, LanguageManager.Get("NOTIFICATION_PURCHASECOIN", currentItem.Amount), Notification.TypeOf.alert, true);

        GameController.Instance.buyMoreMoney(currentItem);
        storeController.UpdateMoneyValue();
        GameController.Instance.Save();

        HideLoader();
    }
    private void HandlePurchaseFail(ItemStore currentItem, PurchaseFailureReason failureReason)
    {
        HideLoader();
        // A cancel by the user hides the loader silently; every other reason shows the payment
        // error alert.
        if (failureReason != PurchaseFailureReason.UserCancelled)
        {
            InterfaceControllerManager.Instance.alertController.initAlertWindow(LanguageManager.Get("PAYMENT_ERROR"), LanguageManager.Get("GUEST_CONFIRMATION"), null, null);
        }
    }

    public void BuyConsumable(ItemStore item)
    {
        if (Listener.ValidadeProduct(item))
        {
            // The store request is sent only once the overlay has finished fading in, so the
            // screen is covered during the purchase.
            ShowLoader(this._callProductPurchase);
        }
    }

    private void ShowLoader(TweenCallback callback = null)
    {
        OverlayLoading.gameObject.SetActive(true);
        OverlayLoading.alpha = 0;

        var t = OverlayLoading.DOFade(1, 0.5f).SetEase(Ease.OutExpo).SetAutoKill();
        if (callback != null)
        {
            t.OnComplete(callback);
        }
    }

    private void HideLoader()
    {
        OverlayLoading.DOFade(0, 0.5f).SetEase(Ease.OutExpo).SetAutoKill().OnComplete(() => { OverlayLoading.gameObject.SetActive(false); });
    }

    private void _callProductPurchase()
    {
        if (!Listener.PerformBuy())
        {
        }
    }
}
