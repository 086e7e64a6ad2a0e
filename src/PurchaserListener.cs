/*
 * Implements Unity IAP's IStoreListener. It registers every configured coin package with a price
 * above zero as a consumable, reports whether the store is ready, and passes store callbacks to
 * the public Action fields. A purchase goes through ValidadeProduct, which stores the pending item
 * and product, then PerformBuy, which starts it. The pending state is cleared in ProcessPurchase
 * or OnPurchaseFailed.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class PurchaserListener : IStoreListener
{
    public Action OnInitialize = null;
    public Action<InitializationFailureReason> OnInitializeFailure = null;
    public Action<ItemStore, string> OnProcessPurchase = null;
    public Action<ItemStore, PurchaseFailureReason> OnProcessPurchaseFailed = null;

    /// <summary>
    /// Set in OnInitialized and cleared in OnInitializeFailed; IsInitialized requires both values.
    /// </summary>
    public IStoreController m_StoreController { get; private set; }
    public IExtensionProvider m_StoreExtensionProvider { get; private set; }

    public bool IsInitialized
    {
        get
        {
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }
    }

    /// <summary>
    /// Busy means ValidadeProduct has accepted an item that has not yet been purchased or failed.
    /// </summary>
    public bool IsBusy
    {
        get
        {
            return currentItem != null;
        }
    }

    private ItemStore currentItem;
    private Product productToBuy;

    /// <summary>
    /// Returns true only when the store is already initialized. Otherwise it starts asynchronous
    /// initialization and returns false, and the result arrives through OnInitialized or
    /// OnInitializeFailed.
    /// </summary>
    public bool Initialize()
    {
        if (IsInitialized)
        {
            return true;
        }

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (var item in GameController.Instance.Configuration.StoreMoneyPackages)
        {
            // Packages with a price of zero or less are not registered, so ValidadeProduct cannot
            // find them.
            if (item.Price > 0)
            {
                // The same product ID is mapped for both the Apple and Google stores.
                builder.AddProduct(item.IDConsumable, ProductType.Consumable, new IDs
                {
                    { item.IDConsumable, "AppleAppStore" },
                    { item.IDConsumable, "GooglePlay" },
                });
            }
        }

        UnityPurchasing.Initialize(this, builder);

        return false;
    }

    public bool ValidadeProduct(ItemStore item)
    {
        try
        {
            if (IsInitialized)
            {
                productToBuy = m_StoreController.products.WithID(item.IDConsumable);

                if (productToBuy != null && productToBuy.availableToPurchase)
                {
                    currentItem = item;
                    return true;
                }
                else
                {
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            else
            {
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }

            // Every failed validation clears the pending item and product, so PerformBuy will
            // refuse.
            productToBuy = null;
            currentItem = null;

            return false;
        }
        catch (Exception e)
        {
            Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
            currentItem = null;
            productToBuy = null;

            return false;
        }
    }

    public bool PerformBuy()
    {
        // Buying needs a ready store, a pending item and a resolved product.
        if (IsInitialized && IsBusy && productToBuy != null)
        {
            Debug.Log(string.Format("Purchasing product asychronously: '{0}'", productToBuy.definition.id));
            m_StoreController.InitiatePurchase(productToBuy);

            return true;
        }

        return false;
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        if (this.OnInitialize != null)
        {
            OnInitialize();
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason: " + error);

        m_StoreController = null;
        m_StoreExtensionProvider = null;

        if (this.OnInitializeFailure != null)
        {
            OnInitializeFailure(error);
        }
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Debug.Log(string.Format("ProcessPurchase: Product: '{0}', Type: {1}", args.purchasedProduct.definition.id, args.purchasedProduct.definition.type));

        // When there is no pending item or the IDs differ, the item is looked up by product ID in
        // the configuration. Find returns null if nothing matches, and the handler then receives
        // null.
        if (currentItem == null || !string.Equals(args.purchasedProduct.definition.id, currentItem.IDConsumable, StringComparison.Ordinal))
        {
            currentItem = GameController.Instance.Configuration.StoreMoneyPackages.Find((item) => { return item.IDConsumable == args.purchasedProduct.definition.id; });
        }

        if ((this.OnProcessPurchase != null))
        {
            OnProcessPurchase(currentItem, args.purchasedProduct.transactionID);
        }

        currentItem = null;
        productToBuy = null;

        // Complete tells Unity IAP the consumable has been delivered, so it is not delivered
        // again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason.ToString()));

        if (OnProcessPurchaseFailed != null)
        {
            // The item can be null if no validation came before this failure.
            OnProcessPurchaseFailed(currentItem, failureReason);
        }

        currentItem = null;
        productToBuy = null;
    }

    public void RestorePurchases()
    {
        if (!IsInitialized)
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Restoring only runs on iPhone and macOS players, through IAppleExtensions. Its result is
        // only logged.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions(result =>
            {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }
}
