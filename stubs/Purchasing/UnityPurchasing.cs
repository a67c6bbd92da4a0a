// Stand-in for Unity IAP (UnityEngine.Purchasing). No store is reachable here: the store initializes with the
// configured products a frame later and answers every purchase unpaid (OnPurchaseFailed, PaymentDeclined).
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Unity IAP also has NonConsumable and Subscription, and more results and failure reasons than
    /// these enums list.
    /// </summary>
    public enum ProductType { Consumable }

    public enum PurchaseProcessingResult { Complete }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable, PaymentDeclined, Unknown }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IGooglePlayConfiguration
    {
        void SetPublicKey(string key);
    }

    // Store ids are the product ids here.
    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId => id;
    }

    // No store answers here, so the metadata is blank: the id as title, no price text.
    public class ProductMetadata
    {
        public string localizedTitle { get; internal set; }
        public string localizedDescription => string.Empty;
        public string isoCurrencyCode => string.Empty;
        public decimal localizedPrice => 0m;
        public string localizedPriceString => string.Empty;
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        /// <summary>
        /// Always true here; in Unity IAP it depends on whether the store offers the product.
        /// </summary>
        public bool availableToPurchase => true;
        public string receipt { get; internal set; }

        public bool hasReceipt
        {
            get { return !string.IsNullOrEmpty(receipt); }
        }

        public override string ToString()
        {
            return definition.id;
        }
    }

    public class ProductCollection
    {
        public Product[] all { get; internal set; }

        public Product WithStoreSpecificID(string id)
        {
            return Array.Find(all, p => p.definition.storeSpecificId == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder : IGooglePlayConfiguration
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>
        /// Returns the builder itself, so only IGooglePlayConfiguration works; any other T throws
        /// InvalidCastException here.
        /// </summary>
        public T Configure<T>()
        {
            return (T)(object)this;
        }

        public void SetPublicKey(string key)
        {
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition { id = id });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Test-only: a test sets this to make the store answer its purchases paid (ProcessPurchase with a receipt).
        // Nothing else sets it; EngineHost reset clears it.
        public static bool AnswerPaidForTests;

        static UnityPurchasing()
        {
            EngineHost.ResetHooks += () => AnswerPaidForTests = false;
        }

        /// <summary>
        /// Always answers OnInitialized here, even with no products, where Unity IAP reports
        /// OnInitializeFailed with NoProductsAvailable.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Debug.Log("IAP: initializing with " + builder.products.Count + " products");
            Store store = new Store(listener, builder.products);
            PluginLoop.Post(() => listener.OnInitialized(store, store));
        }

        private class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            private readonly IStoreListener listener;
            private int transactions;

            public ProductCollection products { get; private set; }

            public Store(IStoreListener listener, List<ProductDefinition> definitions)
            {
                this.listener = listener;
                products = new ProductCollection
                {
                    all = definitions.ConvertAll(d => new Product { definition = d, metadata = new ProductMetadata { localizedTitle = d.id } }).ToArray()
                };
            }

            public void InitiatePurchase(Product product)
            {
                Debug.Log("IAP: purchase of " + product.definition.id + (AnswerPaidForTests ? " answered paid (test)" : " declined"));
                if (!AnswerPaidForTests)
                {
                    PluginLoop.Post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
                    return;
                }
                product.receipt = "{\"Store\":\"test\",\"TransactionID\":\"test-" + (++transactions) + "\",\"Payload\":\"\"}";
                PluginLoop.Post(() => listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product }));
            }

            public T GetExtension<T>()
            {
                return (T)(object)this;
            }

            /// <summary>
            /// Reports success without restoring anything here; Unity IAP asks the App Store and
            /// replays restored purchases through ProcessPurchase.
            /// </summary>
            public void RestoreTransactions(Action<bool> callback)
            {
                Debug.Log("IAP: restore transactions");
                PluginLoop.Post(() => callback(true));
            }
        }
    }
}
