// Stand-in for Unity IAP, the billing service (UnityEngine.Purchasing): products from the ConfigurationBuilder, a store that answers UNPAID.
// UnityPurchasing.Initialize calls the listener's OnInitialized at once (OnInitializeFailed(NoProductsAvailable) when
// the builder has no product). InitiatePurchase ends in listener.OnPurchaseFailed(product, PaymentDeclined), unless a
// test's own call set the store to pay:
//   UnityPurchasing.TestStore.PayNextPurchase = true;   // the next purchase only is paid (then it is false again):
//                                                       // the product gets a transactionID and ProcessPurchase is called
//   UnityPurchasing.TestStore.SetPrice("id", "$0.99");   // localizedPriceString of that product ("" unless set)
//   UnityPurchasing.TestStore.Purchases                  // ids of the products paid, in order
//   UnityPurchasing.TestStore.Reset()                    // unpaid, no prices, no purchases
// Nothing else makes it pay. The store is Apple's on IPhonePlayer/OSXPlayer, Google Play otherwise (storeSpecificId).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule { }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }

    public enum PurchaseFailureReason
    {
        ProductUnavailable, UserCancelled, PaymentDeclined,
    }

    public enum PurchaseProcessingResult { Complete }

    public enum InitializationFailureReason { NoProductsAvailable }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static StandardPurchasingModule s_Instance;
        StandardPurchasingModule() { }
        public static StandardPurchasingModule Instance()
        {
            if (s_Instance == null) s_Instance = new StandardPurchasingModule();
            return s_Instance;
        }
    }

    /// <summary>Store-specific ids of a product: store name to id.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> m_Dic = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores) m_Dic[store] = id;
        }

        internal string ForStore(string store)
        {
            string id;
            return m_Dic.TryGetValue(store, out id) ? id : null;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return m_Dic.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return m_Dic.GetEnumerator(); }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        readonly string m_Id;
        internal ProductMetadata(string productId) { m_Id = productId; }

        /// <summary>The price the test set for the product, or "".</summary>
        public string localizedPriceString { get { return UnityPurchasing.TestStore.PriceOf(m_Id); } }
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata(definition.id);
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        readonly Product[] m_Products;
        internal ProductCollection(Product[] products) { m_Products = products; }

        public Product[] all { get { return m_Products; } }

        public Product WithID(string id)
        {
            foreach (Product p in m_Products)
                if (p.definition.id == id) return p;
            return null;
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> m_Products = new List<ProductDefinition>();

        ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string specific = storeIDs != null ? storeIDs.ForStore(UnityPurchasing.StoreName) : null;
            m_Products.RemoveAll(p => p.id == id);
            m_Products.Add(new ProductDefinition(id, specific ?? id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        internal static string StoreName
        {
            get
            {
                return Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer
                    ? "AppleAppStore" : "GooglePlay";
            }
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.m_Products.Count == 0)
            {
                Debug.Log("UnityIAP: no products available");
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }

            var products = new List<Product>();
            foreach (ProductDefinition d in builder.m_Products) products.Add(new Product(d));
            var store = new Store(listener, new ProductCollection(products.ToArray()));
            listener.OnInitialized(store, store);
        }

        /// <summary>Host side: the test store's settings (see the top of this file).</summary>
        public static class TestStore
        {
            static readonly Dictionary<string, string> s_Prices = new Dictionary<string, string>();
            static int s_Transactions;

            /// <summary>When true, the next purchase is paid (and this goes back to false).</summary>
            public static bool PayNextPurchase;

            /// <summary>Ids of the products paid, in order.</summary>
            public static readonly List<string> Purchases = new List<string>();

            public static void SetPrice(string productId, string localizedPriceString) { s_Prices[productId] = localizedPriceString; }

            internal static string PriceOf(string productId)
            {
                string p;
                return s_Prices.TryGetValue(productId, out p) ? p : "";
            }

            internal static string NextTransactionID() { return "TEST-" + (++s_Transactions); }

            public static void Reset()
            {
                PayNextPurchase = false;
                s_Prices.Clear();
                Purchases.Clear();
            }
        }

        sealed class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener m_Listener;
            readonly ProductCollection m_Products;

            public Store(IStoreListener listener, ProductCollection products)
            {
                m_Listener = listener;
                m_Products = products;
            }

            public ProductCollection products { get { return m_Products; } }

            public void InitiatePurchase(Product product)
            {
                if (product == null)
                {
                    Debug.Log("UnityIAP: trying to purchase null Product");
                    return;
                }
                if (!product.availableToPurchase)
                {
                    m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                if (!TestStore.PayNextPurchase)
                {
                    Debug.Log("UnityIAP: purchase of " + product.definition.id + " declined (unpaid)");
                    m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                TestStore.PayNextPurchase = false;
                product.transactionID = TestStore.NextTransactionID();
                TestStore.Purchases.Add(product.definition.id);
                m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
            }

            public T GetExtension<T>()
            {
                if (this is T) return (T)(object)this;
                return default(T);
            }

            /// <summary>Nothing to restore from this store: calls back false.</summary>
            public void RestoreTransactions(Action<bool> callback)
            {
                callback(false);
            }
        }
    }
}
