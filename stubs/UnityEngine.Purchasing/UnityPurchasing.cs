// Stand-in for UnityEngine.Purchasing (Unity IAP): a store that answers unpaid. Initialize reports the
// configured products as available, each at UnityPurchasing.Price; InitiatePurchase ends in
// OnPurchaseFailed (PaymentDeclined), and in ProcessPurchase only while a test has set
// UnityPurchasing.StorePays; restoring finds nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// This stub has only NonConsumable, while Unity IAP's ProductType also has Consumable and
    /// Subscription.
    /// </summary>
    public enum ProductType { NonConsumable }

    public enum PurchaseProcessingResult { Complete }

    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, Unknown }

    public enum InitializationFailureReason { PurchasingUnavailable }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Definitions = new List<ProductDefinition>();

        /// <summary>
        /// The module argument is ignored in this stub, while Unity IAP takes the stores it talks
        /// to from that module.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Definitions.Add(new ProductDefinition { id = id, storeSpecificId = id, type = type });
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
    }

    public class ProductCollection
    {
        internal List<Product> All = new List<Product>();

        public Product WithID(string id) { return All.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// Test switch: while true a purchase is paid and ends in ProcessPurchase. Nothing in the game
        /// or the start sets it.
        /// </summary>
        public static bool StorePays;

        /// <summary>
        /// The localised price every product is reported at.
        /// </summary>
        public static string Price = "$1.99";

        /// <summary>
        /// OnInitialized is called before Initialize returns, with every configured product
        /// available at Price. Unity IAP answers later, from the store's own catalogue, and may
        /// call OnInitializeFailed instead.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store { Listener = listener };
            foreach (var definition in builder.Definitions)
                store.products.All.Add(new Product { definition = definition, metadata = new ProductMetadata { localizedPriceString = Price }, availableToPurchase = true });
            listener.OnInitialized(store, store);
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            internal IStoreListener Listener;

            public ProductCollection products { get; } = new ProductCollection();

            public void InitiatePurchase(Product product)
            {
                if (StorePays)
                    Listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                else
                    Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }

            public T GetExtension<T>() where T : IStoreExtension { return (T)(IStoreExtension)this; }

            /// <summary>
            /// Success is reported at once and no ProcessPurchase call comes first. On Apple
            /// stores, Unity IAP replays earlier purchases through ProcessPurchase when it
            /// restores.
            /// </summary>
            public void RestoreTransactions(Action<bool> callback) { callback(true); }
        }
    }
}
