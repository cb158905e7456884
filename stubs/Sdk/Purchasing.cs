// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that knows the configured products and
// answers unpaid, so every purchase fails as declined. Only a test's own call to
// PayNextPurchaseForTest makes the next one pay.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    /// <summary>
    /// Imitates Unity IAP: Initialize copies the builder's definitions into a new Store, logs their
    /// ids and hands that one Store to the listener as both controller and extension provider.
    /// InitiatePurchase reads the static payNext flag, which every Store shares, and clears it on
    /// the paid path, so one PayNextPurchaseForTest call pays one later purchase.
    /// </summary>
    public interface IPurchasingModule { }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
        public string id { get; }
        public string storeSpecificId => id;
        public ProductType type { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; }
        public ProductDefinition definition { get; }
        public bool availableToPurchase => true;
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule module, params IPurchasingModule[] modules) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        private static bool payNext;

        /// <summary>For a test alone: the store takes the next purchase as paid.</summary>
        public static void PayNextPurchaseForTest() => payNext = true;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener);
            store.products.all.AddRange(builder.definitions.Select(d => new Product(d)));
            Engine.Log("store", "initialized with " + string.Join(", ", builder.definitions.Select(d => d.id)));
            // This stub calls OnInitialized before Initialize returns, while Unity IAP reports
            // initialization later, asynchronously.
            listener.OnInitialized(store, store);
        }

        private sealed class Store : IStoreController, IExtensionProvider
        {
            private readonly IStoreListener listener;
            public Store(IStoreListener listener) { this.listener = listener; }
            public ProductCollection products { get; } = new ProductCollection();

            public void InitiatePurchase(Product product)
            {
                if (payNext)
                {
                    payNext = false;
                    Engine.Log("store", "paid " + product.definition.id);
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                    return;
                }
                Engine.Log("store", "declined " + product.definition.id);
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }

            public T GetExtension<T>() where T : IStoreExtension => default;
        }
    }
}
